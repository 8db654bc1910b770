using System.Collections.Generic;

namespace LostInBardo
{
    public partial class InventoryData
    {
        /// <summary>
        /// Empties every cell, then puts each saved item back into its saved cell without
        /// animation. Cell is a 0-based index into the cell list; pages are added until it exists.
        /// Ids not found in Items (empty cells are saved with an empty id) are skipped, and a count
        /// of 0 loads as one item.
        /// </summary>
        public void LoadInventory(IEnumerable<InventoryCellData> cells)
        {
            foreach (InventoryCell cell in _inventory)
                cell.RemoveItem(true);

            foreach (InventoryCellData cellData in cells)
            {
                if (string.IsNullOrEmpty(cellData.Item) || cellData.Cell < 0)
                    continue;

                ItemInteractive item = Items.Find(it => it != null && it.Item_Id == cellData.Item);
                if (item == null)
                    continue;

                // Each page adds _visibleCellsCount cells; with none per page no cell can be made.
                while (_inventory.Count <= cellData.Cell && _visibleCellsCount > 0)
                    AddGroup();
                if (cellData.Cell >= _inventory.Count)
                    continue;

                _inventory[cellData.Cell].AddItem(item, cellData.Count > 0 ? cellData.Count : 1, false);
            }

            // Shows the inventory again on the current page only.
            StartCoroutine(InventoryReset());
        }
    }
}
