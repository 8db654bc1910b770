/*
 * Fills the attached Text with the localised string for Key on Start; Localise can be called again
 * to refresh it.
 */
namespace LostInBardo
{
	using System;
	using UnityEngine;
	using UnityEngine.UI;


	[RequireComponent(typeof(Text))]
	public class LocalisableText : MonoBehaviour
	{
		public String Key;
		Text _text;


		public void Localise()
		{
			this._text = GetComponent<Text>();
			this._text.text = Localisation.GetString(Key);
		}

		private void Start()
		{
			this.Localise();
		}
	}
}
