/*
 * Per-player state: gold, money, reputation, the chosen fraction, arena identity and receipts,
 * plus live entity views counted by type. Every change made through its methods raises OnUpdate,
 * except a rejected Inc. The fraction alias is persisted through PlayerPrefs and restored by Load.
 * SetupArena needs the game data, so that receipts can be linked to dictionary entries.
 */
namespace Scripts.Common.Data
{
	using UnityEngine;
	using System;
	using System.Collections.Generic;
	using global::Core.Game.Network.Arena;
	using global::Core.Game.Network.Arena.Handlers;
	using global::Core.Game.Network.Common;
	using Scenes.Battle;
	using Scenes.Battle.Views;
	using Scripts.Common.Helpers;

	public class PlayerData : MonoBehaviour, IPlayerData
	{
		const string CURRENT_FRACTION_TOKEN = "CURRENT_FRACTION";

		/// <summary>
		/// Starts with an empty handler, so raising the event with no subscribers does not throw.
		/// </summary>
		public event Action OnUpdate = () => {
		};

		[SerializeField]
		int gold;
		[SerializeField]
		int money;
		[SerializeField]
		int reputation;
		[SerializeField]
		string curFractionAlias;

		[SerializeField]
		long arenaMeID;
		[SerializeField]
		bool inverseForMe;
		[SerializeField]
		PlayerProfileInfo[] arenaPlayers;
		[SerializeField]
		ReceiptInstance[] meReceiptInstances;

		/// <summary>
		/// Entity views grouped by TypeId. GetEntityCount counts from these lists, and lists are
		/// kept even when they become empty.
		/// </summary>
		Dictionary<long, List<IEntityView>> entitiesCounter = new Dictionary<long, List<IEntityView>>();

		public int Gold {
			get {
				return this.gold;
			}
		}

		public int Money {
			get {
				return this.money;
			}
		}

		public int Reputation {
			get {
				return this.reputation;
			}
		}

		public string CurrentFractionAlias {
			get {
				return this.curFractionAlias;
			}
			// Saves the alias so that Load can restore it, then notifies subscribers.
			set {
				this.curFractionAlias = value;
				PlayerPrefs.SetString(CURRENT_FRACTION_TOKEN, this.curFractionAlias);
				this.OnUpdate();
			}
		}

		public long ArenaMeID {
			get {
				return this.arenaMeID;
			}
		}

		public bool InverseForMe {
			get {
				return this.inverseForMe;
			}
		}

		public ReceiptInstance FindReceiptInstance(long receiptDictId)
		{
			return Array.Find<ReceiptInstance>(this.meReceiptInstances, (ReceiptInstance r) => r.typeId == receiptDictId);
		}

		/// <summary>
		/// Example: three views of one type, one of them still BuildingNow, give 2, or 3 when
		/// withBuilding is true. An unknown type gives 0.
		/// </summary>
		public long GetEntityCount(long typeId, bool withBuilding = false)
		{
			if (typeId == Constants.ENTITY_TYPE_ID_RESOURCE_MONEY) {
				return this.Money;
			}

			if (!this.entitiesCounter.ContainsKey(typeId)) {
				return 0;
			}

			var objs = this.entitiesCounter[typeId];

			int cnt = 0; 
			foreach (var b in objs) {
				if (!b.BuildingNow || withBuilding) {
					cnt++;
				}
			}

			return cnt;
		}

		/// <summary>
		/// Returns the view's TypeId, or 0 for null. A view added twice is counted twice.
		/// </summary>
		public long AddEntity(IEntityView ent)
		{
			if (ent == null) {
				return 0;
			}

			if (!this.entitiesCounter.ContainsKey(ent.TypeId)) {
				this.entitiesCounter[ent.TypeId] = new List<IEntityView>();
			}

			this.entitiesCounter[ent.TypeId].Add(ent);

			return ent.TypeId;
		}

		/// <summary>
		/// Returns how many views of that type remain, or 0 for null or an unknown type. The Remove
		/// call removes only one occurrence.
		/// </summary>
		public long RemoveEntity(IEntityView ent)
		{
			if (ent == null) {
				return 0;
			}

			if (!this.entitiesCounter.ContainsKey(ent.TypeId)) {
				return 0;
			}

			this.entitiesCounter[ent.TypeId].Remove(ent);

			return this.entitiesCounter[ent.TypeId].Count;
		}

		static Action di;

		/// <summary>
		/// inverseForMe is true when the player is the first profile. Receipts are then taken from
		/// profile 0, and otherwise from profile 1. Each receipt is then linked to its dictionary
		/// receipt, which is null when none matches.
		/// </summary>
		public void SetupArena(string sessionId, global::Core.Game.Network.Arena.Handlers.GetArenaInfoResponsePayload payload, IGameData gameData)
		{
			this.arenaMeID = payload.selfPlayerId;
			this.arenaPlayers = payload.arenaPlayerProfiles.ToArray();
			this.inverseForMe = this.arenaMeID == this.arenaPlayers[0].playerId;
			this.meReceiptInstances = this.inverseForMe ? this.arenaPlayers[0].receipts.ToArray() : this.arenaPlayers[1].receipts.ToArray();

			for (int i = 0; i < this.meReceiptInstances.Length; i++) {
				var r = gameData.FindReceipt(this.meReceiptInstances[i].typeId);
				this.meReceiptInstances[i].dictReceiptInfo = r;
			}
		}

		/// <summary>
		/// OnUpdate fires even when no alias was saved.
		/// </summary>
		public void Load()
		{
			if (PlayerPrefs.HasKey(CURRENT_FRACTION_TOKEN)) {
				this.curFractionAlias = PlayerPrefs.GetString(CURRENT_FRACTION_TOKEN);
			}

			this.OnUpdate();
		}

		/// <summary>
		/// A change that would drop a value below zero is refused: the value is unchanged, OnUpdate
		/// does not fire, and the method returns false. For example, gold 5 with value -7 gives
		/// false. Other resources return true without any change.
		/// </summary>
		public bool Inc(PlayerResources res, int value)
		{
			switch (res) {
				case PlayerResources.Gold:
					if (this.gold + value < 0) {
						return false;
					}
					this.gold += value;
					break;
				case PlayerResources.Money:
					if (this.money + value < 0) {
						return false;
					}
					this.money += value;
					break;
			}

			this.OnUpdate();

			return true;
		}

		//Обновление информации о деньгах
		public void UpdateArenaTickInfos(long timestamp, ITickData tickData)
		{
			foreach (var v in tickData.TickInfos) {
				if (v.playerId != this.ArenaMeID) {
					continue;
				}

				this.money = v.resourceQuantity;
			}

			this.OnUpdate();
		}
	}
}
