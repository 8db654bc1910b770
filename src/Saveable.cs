/*
 * Base for components that write their state into SaveValues and read it back from it.
 */
using UnityEngine;

namespace LostInBardo
{
	public abstract class Saveable  : MonoBehaviour
	{
		public abstract SaveValues OnSave ();
		public abstract void OnLoad (SaveValues values);
	}
}
