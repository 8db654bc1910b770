namespace LostInBardo
{
	/// <summary>
	/// What InventoryData.ManipulateInventory does: play the hide or show animation, or empty
	/// every cell.
	/// </summary>
	public enum InventoryAction
	{
		Hide,
		Show,
		Clear,
	}
}
