/*
 * Applies the configured InventoryAction to the inventory data when the event starts, and labels
 * the timeline with "Inventory " followed by that action.
 */
using UnityEngine;

namespace LostInBardo
{
	public class InventoryControl : EventAction
	{
		private const string Inventory = "Inventory ";

		[SerializeField]
		private InventoryAction _inventoryAction;

		protected override string TimelineDescription
		{
			get { return Inventory + _inventoryAction; }
		}

		protected override void OnStart (float startTime)
		{
			GameManager.InventoryData.ManipulateInventory (_inventoryAction);
		}
	}
}
