using System;

namespace LostInBardo
{
	/// <summary>
	/// The two items an item is combined from, in either order. A struct, so an item with no
	/// recipe still has Parents, with both fields null.
	/// </summary>
	[Serializable]
	public struct RecieptParents
	{
		public ItemInteractive Mother;
		public ItemInteractive Father;
	}
}
