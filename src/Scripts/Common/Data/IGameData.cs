namespace Scripts.Common.Data
{
	using global::Core.Game.Network.Meta.Handlers;

	/// <summary>
	/// The server's item dictionary and the player's inventory.
	/// </summary>
	public interface IGameData
	{
		ItemData[] Items { get; }
		InventoryItem FindInventoryItem(long typeId);
		ItemData FindReceipt(long r);
		ItemData FindItem(string id);
		ItemData FindItem(long id);
		void SetupInventory(GetPlayerProfileResponsePayload payloadData);
		void SetupMainDictionary(GetSetupDataResponsePayload payloadData);
	}
}
