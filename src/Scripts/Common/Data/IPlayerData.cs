namespace Scripts.Common.Data
{
	using System;
	using global::Core.Game.Network.Arena.Handlers;
	using Scenes.Battle;
	using Scenes.Battle.Views;

	/// <summary>
	/// The local player: money, chosen faction, arena side and receipts, and the live entities by type.
	/// </summary>
	public interface IPlayerData
	{
		event Action OnUpdate;
		int Money { get; }
		string CurrentFractionAlias { get; set; }
		long ArenaMeID { get; }
		bool InverseForMe { get; }
		ReceiptInstance FindReceiptInstance(long receiptDictId);
		long GetEntityCount(long typeId, bool withBuilding = false);
		long AddEntity(IEntityView ent);
		long RemoveEntity(IEntityView ent);
		void SetupArena(string sessionId, GetArenaInfoResponsePayload payload, IGameData gameData);
		void Load();
		void UpdateArenaTickInfos(long timestamp, ITickData tickData);
	}
}
