/*
 * Holds named groups of semicolon-separated localisation keys and returns their localised strings:
 * all at once, cycling in order, or at random. _boxIds and _keys are parallel lists, so the entry
 * at a box id's index in _boxIds is that box's key list in _keys. Cycling positions are kept per
 * box id in _enumerators for the component's lifetime.
 */
namespace LostInBardo
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

	public class BoxWithStrings : MonoBehaviour
	{
		[SerializeField]
		private List<String> _boxIds = new List<String>() { "SaySomethingAboutItem" };

		[SerializeField]
		private List<string> _keys = new List<string>();

		private readonly Dictionary<string, int> _enumerators;


		public BoxWithStrings()

		{
			this._enumerators = new Dictionary<string, int>();
		}

		public IEnumerable<String> GetAllKeys(String boxId)
		{
			if (this._boxIds.Contains(boxId)) {
				var keys = new List<String>();
				// Each split key is localised in order, so "a;b" gives the strings for a and then
				// b.
				foreach (var key in this._keys[this._boxIds.IndexOf(boxId)].Split(';')) {
					keys.Add(Localisation.GetString(key));
				}
				return keys;
			}
			return new String[] { };
		}

		public String GetNextString(String boxId)
		{
			if (!this._boxIds.Contains(boxId)) {
				return string.Empty;
			}

			if (!this._enumerators.ContainsKey(boxId)) {
				this._enumerators[boxId] = 0;
			}

			var keys = this._keys[this._boxIds.IndexOf(boxId)].Split(';');
			// Reads at the stored position and then advances it; with "a;b;c", calls return a, b,
			// c, and the reset below brings back a.
			var key = keys[this._enumerators[boxId]++];
			if (this._enumerators[boxId] >= keys.Length) {
				this._enumerators[boxId] = 0;
			}

			return Localisation.GetString(key);
		}

		public string GetNextString()
		{
			return GetNextString(_boxIds.First());
		}

		public String GetRandomString(String boxId)
		{
			if (!this._boxIds.Contains(boxId)) {
				return string.Empty;
			}
			if (!this._enumerators.ContainsKey(boxId)) {
				this._enumerators[boxId] = 0;
			}

			var keys = this._keys[this._boxIds.IndexOf(boxId)].Split(';');
			// Integer Random.Range excludes the maximum, so the index falls between 0 and
			// Length-1.
			var index = UnityEngine.Random.Range(0, keys.Length);
			var key = keys[Mathf.Clamp(index, 0, keys.Length - 1)];

			return Localisation.GetString(key);
		}

		public String GetRandomString()
		{
			return GetRandomString(_boxIds.First());
		}
	}
}
