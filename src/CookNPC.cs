/*
 * Adds nothing to ItemInteractive, so all its behaviour comes from the base class.
 */
namespace LostInBardo
{
	using UnityEngine;
	public class CookNPC : ItemInteractive
	{
	}
}
