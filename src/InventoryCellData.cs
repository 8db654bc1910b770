namespace LostInBardo
{
	/// <summary>
	/// One saved inventory cell: its 0-based index into the cell list, the item id and the count.
	/// A count of 0 loads as one item.
	/// </summary>
	public class InventoryCellData
	{
		public int		Cell;
		public string	Item;
		public int		Count;
	}
}
