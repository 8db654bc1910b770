namespace LostInBardo
{
	/// <summary>
	/// One member per recipe class: StandardReceipt, IngredientsSameReceipt and
	/// IngredientsCountReceipt.
	/// </summary>
	public enum ReceiptTypes
	{
		Standard,
		IngredientsSame,
		IngredientsCount,
	}
}
