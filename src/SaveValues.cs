/*
 * Stores one saved object's state: its name, enabled flag, transform values, and three optional
 * keyed maps of ints, bools and strings. The maps stay null until an Add method first writes to
 * them, and the copy constructor keeps a null map null, so readers must check before use.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LostInBardo
{
	public class SaveValues
	{
		public string						Name;
		/// <summary>
		/// Defaults to true, so a SaveValues built from a name alone counts as enabled.
		/// </summary>
		public bool							Enabled = true;
		public Vector3						Position;
		public Quaternion					Rotation;
		public Vector3						Scale;
		public Dictionary<string, int>		Integers;
		public Dictionary<string, bool>		Bools;
		public Dictionary<string, string>	Strings;

		public SaveValues (SaveValues saveValues)
		{
			Name = saveValues.Name;
			Enabled = saveValues.Enabled;
			Position = saveValues.Position;
			Rotation = saveValues.Rotation;
			Scale = saveValues.Scale;

			// Each non-null map becomes a new dictionary with the same entries.
			if (saveValues.Integers != null)
			{
				Integers = new Dictionary<string, int>(saveValues.Integers);
			}

			if (saveValues.Bools != null)
			{
				Bools = new Dictionary<string, bool>(saveValues.Bools);
			}

			if (saveValues.Strings != null)
			{
				Strings = new Dictionary<string, string>(saveValues.Strings);
			}
		}

		public SaveValues (string name)
		{
			Name = name;
		}

		public void AddBool (string name, bool value)
		{
			if (Bools == null)
			{
				Bools = new Dictionary<string, bool> ();
			}

			// Adds a new key or overwrites an existing one, so a repeated name keeps the last
			// value; AddInt and AddString follow the same rule.
			if (!Bools.ContainsKey (name))
			{
				Bools.Add (name, value);
			}
			else
			{
				Bools[name] = value;
			}
		}

		public void AddInt (string name, int value)
		{
			if (Integers == null)
			{
				Integers = new Dictionary<string, int> ();
			}

			if (!Integers.ContainsKey (name))
			{
				Integers.Add (name, value);
			}
			else
			{
				Integers[name] = value;
			}
		}

		public void AddString (string name, string value)
		{
			if (Strings == null)
			{
				Strings = new Dictionary<string, string> ();
			}

			if (!Strings.ContainsKey (name))
			{
				Strings.Add (name, value);
			}
			else
			{
				Strings[name] = value;
			}
		}
	}
}
