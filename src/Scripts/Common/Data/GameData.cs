/*
 * Holds the item dictionary and the player's inventory, both built from server payloads.
 * SetupMainDictionary creates one ItemData component per item, each on its own child object,
 * grouped under a child named after the item's type. SetupInventory must run afterwards, because
 * it links each inventory entry to its dictionary item through FindItem. The lookups do linear
 * scans over the item list.
 */
namespace Scripts.Common.Data
{
	using System.Collections.Generic;
	using UnityEngine;
	using global::Core.Game.Network.Meta.Handlers;
	using Helpers;
	using Scripts.Core.Game.Network.Dto;

	public class GameData : MonoBehaviour, IGameData
	{
		[SerializeField]
		List<ItemData> items;
		[SerializeField]
		List<InventoryItem> invItems;

		/// <summary>
		/// Copies the list into a new array on every call, so changing the returned array leaves
		/// the dictionary untouched.
		/// </summary>
		public ItemData[] Items {
			get {
				return this.items.ToArray();
			}
		}

		public InventoryItem[] InventoryItems { get; }

		/// <summary>
		/// Returns null when no inventory entry has the type id. Depends on SetupInventory having
		/// run first.
		/// </summary>
		public InventoryItem FindInventoryItem(long typeId)
		{
			return invItems.Find(it => it.typeId == typeId);
		}

		/// <summary>
		/// Considers only items whose Type is RECEIPT and returns the first one whose Id matches,
		/// or null.
		/// </summary>
		public ItemData FindReceipt(long r)
		{
			foreach (var i in this.items) {
				if (i.Type != Constants.CONDITION_TYPE_RECEIPT) {
					continue;
				}

				if (i.Id == r) {
					return i;
				}
			}

			return null;
		}

		/// <summary>
		/// Non-numeric text returns null. For example, "42" searches for id 42, while "abc" returns
		/// null at once.
		/// </summary>
		public ItemData FindItem(string id)
		{
			long idL = 0;
			if (long.TryParse(id, out idL)) {
				return this.FindItem(idL);
			}

			return null;
		}

		public ItemData FindItem(long id)
		{
			return this.items.Find(it => it.Id == id);
		}

		public ItemData FindItem(string condType, string dtoType)
		{
			ItemData it = null;
			foreach (var i in this.items) {
				if (i.Type != condType) {
					continue;
				}

				// Returns the first item of the type whose condition matches; an item without a
				// condition is skipped.
				if (i.Condition != null && i.Condition.FindByType(dtoType)) {
					it = i;
					break;
				}
			}

			return it;
		}

		/// <summary>
		/// An inventory typeId that has no dictionary item leaves that entry's itemDataLink null.
		/// </summary>
		public void SetupInventory(GetPlayerProfileResponsePayload payloadData)
		{
			this.invItems = new List<InventoryItem>();
			for (int i = 0; i < payloadData.inventory.Count; i++) {
				var it = new InventoryItem(payloadData.inventory[i]);
				it.itemDataLink = this.FindItem(it.typeId);

				this.invItems.Add(it);
			}
		}

		public void SetupMainDictionary(GetSetupDataResponsePayload payloadData)
		{
			this.items = new List<ItemData>();
			for (int i = 0; i < payloadData.items.Count; i++) {
				this.items.Add(this.AddItem(payloadData.items[i]));
			}
		}

		ItemData AddItem(ItemDto inItem)
		{
			var res = default(ItemData);
			var root = this.transform;
			root = this.CreateTypeRoot(inItem, root);

			var item = CommonHelper.InstantiateNew(root, string.Empty);
			res = item.AddComponent<ItemData>();
			res.Setup(inItem);

			return res;
		}

		/// <summary>
		/// Reuses an existing child with the type's name, so all items of one type share one
		/// parent. A new parent is created only for the first item of each type.
		/// </summary>
		Transform CreateTypeRoot(ItemDto item, Transform root)
		{
			var rn = item.type;
			var res = root.Find(rn);
			if (res == null) {
				var rootTypeObj = CommonHelper.InstantiateNew(root, string.Empty);
				rootTypeObj.name = rn;
				res = rootTypeObj.transform;
			}

			return res;
		}
	}
}
