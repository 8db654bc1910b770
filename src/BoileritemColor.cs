using System;
using UnityEngine;

namespace LostInBardo
{
	/// <summary>
	/// The colour the soup takes when this item is dropped into the boiler without completing a
	/// recipe.
	/// </summary>
	[Serializable]
	public struct BoileritemColor
	{
		public ItemInteractive Item;
		public Color Color;
	}
}
