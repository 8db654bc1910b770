/*
 * Gives the player the inventory item whose id matches _itemId. With more than one item currently
 * dragged, the item is moved into the inventory and, on success, RemoveItemFromHand is called;
 * otherwise one of it is put in the player's hand.
 */
using UnityEngine;

namespace LostInBardo
{
	public class GiveItemEvent : EventAction
	{
		#region Public Variables
		
		[SerializeField]
		private string _itemId;
		
		#endregion

		private string[] _items;
		private string[] _itemsNames;

		protected override string TimelineDescription
		{
			get
			{
				return "Give " + _itemId;
			}
		}

		protected override void OnStart (float startTime)
		{
			ItemInteractive itemToAdd = GameManager.InventoryData.Items.Find (it => it.Item_Id == _itemId);

			if (GameManager.InterfaceManager.CurrentlyDraggedCount > 1)
			{
				if (GameManager.InterfaceManager.MoveToInventory (itemToAdd) == PutToInventoryResult.Success)
				{
					GameManager.InterfaceManager.RemoveItemFromHand (false);
				}
			}
			else
			{
				GameManager.InterfaceManager.AddItemInHand (itemToAdd, 1);
			}
		}
	}
}
