/*
 * Inventory entry built by copying id, typeId and value from a server instance. GameData sets
 * itemDataLink afterwards.
 */
namespace Scripts.Common.Data
{
	using System;
	using Scripts.Core.Game.Network.Dto;

	[Serializable]
	public class InventoryItem : ItemInstanceDto
	{
		public ItemData itemDataLink;

		public InventoryItem(ItemInstanceDto it)
		{
			id = it.id;
			typeId = it.typeId;
			value = it.value;
		}
	}
}
