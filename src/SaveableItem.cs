/*
 * Saves and restores one object's look: sprite alpha as a bool, sprite and UI image colors as hex
 * strings, the animator's current state on layer 0, and whether to disable its animator on load.
 * Awake fetches only the components the flags ask for, so a flag switched on after Awake finds no
 * component and is skipped. OnLoad reads back the keys OnSave wrote.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace LostInBardo
{
	public class SaveableItem : Saveable
	{
		#region Public Variables

		[SerializeField]
		private 		bool				_disableAnimatorOnLoad;
		[SerializeField]
		private 		bool				_restoreColor;
		[SerializeField]
		private 		bool				_restoreAnimatorState;
		[SerializeField]
		private 		bool				_restoreAlpha;
		private 		SpriteRenderer		_spriteRenderer;
		private 		Image				_image;
		private			Animator			_animator;

		#endregion

		void Awake ()
		{
			if (_restoreColor || _restoreAlpha)
			{
				_spriteRenderer = GetComponent<SpriteRenderer> ();
			}

			if (_restoreColor)
			{
				_image = GetComponent<Image> ();
			}

			if (_restoreAnimatorState || _disableAnimatorOnLoad)
			{
				_animator = GetComponent<Animator> ();
			}
		}

		public override SaveValues OnSave ()
		{
			var save = new SaveValues (gameObject.name);

			if (_restoreAlpha && _spriteRenderer != null)
			{
				// Alpha is reduced to visible or not: any alpha above zero restores as 1, and zero
				// restores as 0.
				save.AddBool("SpriteRenderer", _spriteRenderer.color.a > 0); 
			}

			if (_restoreColor)
			{
				if (_spriteRenderer != null)
				{
					save.AddString ("SpriteRenderer", ColorToString (_spriteRenderer.color));
				}

				if (_image != null)
				{
					save.AddString ("Image", ColorToString (_image.color));
				}
			}

			if (_restoreAnimatorState && _animator != null)
			{
				save.AddInt ("Animator", _animator.GetCurrentAnimatorStateInfo (0).fullPathHash);
			}

			// Always written, so every save made here has a non-null Bools map for OnLoad to read.
			save.AddBool ("_disableAnimatorOnLoad", _disableAnimatorOnLoad);

			return save;
		}

		public override void OnLoad (SaveValues values)
		{
			// The saved value overrides the serialized flag, and a missing key reads as false.
			_disableAnimatorOnLoad = values.Bools.ContainsKey ("_disableAnimatorOnLoad") && values.Bools["_disableAnimatorOnLoad"];
			if (_disableAnimatorOnLoad && _animator != null)
			{
				_animator.enabled = false;
			}

			if (_restoreAlpha && _spriteRenderer != null)
			{
				if (values.Bools.ContainsKey ("SpriteRenderer"))
				{
					Color color = _spriteRenderer.color;
					_spriteRenderer.color = new Color (color.r, color.g, color.b, values.Bools["SpriteRenderer"] ? 1 : 0);
				}
			}

			if (_restoreColor)
			{
				if (_spriteRenderer != null)
				{
					string color;
					values.Strings.TryGetValue ("SpriteRenderer", out color);
					if (!string.IsNullOrEmpty (color))
					{
						_spriteRenderer.color = StringToColor (color);
					}
				}

				if (_image != null)
				{
					string color;
					values.Strings.TryGetValue ("Image", out color);
					if (!string.IsNullOrEmpty (color))
					{
						_image.color = StringToColor (color);
					}
				}
			}

			if (_restoreAnimatorState && _animator != null)
			{
				int hash;
				values.Integers.TryGetValue ("Animator", out hash);
				// A normalized time of 1 jumps to the end of the saved state rather than replaying
				// it.
				_animator.Play (hash, 0, 1);
			}
		}

		private string ColorToString (Color color)
		{
			// Each channel is clamped to 0–1 and truncated, so 0.5 gives 127.5, stored as 127 or
			// "7F"; reading it back yields 127/255, about 0.498.
			byte r = (byte)(Mathf.Clamp01 (color.r) * 255f);
			byte g = (byte)(Mathf.Clamp01 (color.g) * 255f);
			byte b = (byte)(Mathf.Clamp01 (color.b) * 255f);
			byte a = (byte)(Mathf.Clamp01 (color.a) * 255f);

			// The format is "#RRGGBBAA", nine characters, which StringToColor reads in
			// two-character pairs from index 1.
			return string.Format ("#{0:X2}{1:X2}{2:X2}{3:X2}", r, g, b, a);
		}

		private Color StringToColor (string color)
		{
			if (!string.IsNullOrEmpty (color))
			{
				byte r = byte.Parse (color.Substring (1, 2), NumberStyles.HexNumber);
				byte g = byte.Parse (color.Substring (3, 2), NumberStyles.HexNumber);
				byte b = byte.Parse (color.Substring (5, 2), NumberStyles.HexNumber);
				byte a = byte.Parse (color.Substring (7, 2), NumberStyles.HexNumber);

				return new Color (r / 255f, g / 255f, b / 255f, a / 255f);
			}
			return Color.clear;
		}
	}
}
