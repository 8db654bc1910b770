namespace LostInBardo
{
	/// <summary>
	/// Outcome of putting an item into the inventory: stored, refused because its cell already
	/// holds TakeMax, or no room.
	/// </summary>
	public enum PutToInventoryResult
	{
		Success,
		ItemMax,
		InventoryFull,
	}
}
