/*
 * Shows an inventory scroll arrow with default, hover and pressed sprites, and scrolls the
 * inventory when clicked. All mouse events are ignored while the interface reports an event in
 * progress.
 */
namespace LostInBardo
{
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// The OnMouse callbacks need a collider to fire.
	/// </summary>
	[RequireComponent(typeof(Collider2D))]
	public class InventoryArrow : MonoBehaviour
	{
		[SerializeField] private Sprite _defaultImage;
		[SerializeField] private Sprite _highLightImage;
		[SerializeField] private Sprite _pressedImage;

		[SerializeField] private bool _rightArrow;


		private Image _image;
		private bool _mouseOver;


		private void Awake()
		{
			this._image = GetComponent<Image>();
		}

		private void OnMouseEnter()
		{
			if (GameManager.InterfaceManager.EventInProgress) {
				return;
			}

			this._mouseOver = true;
			this._image.sprite = this._highLightImage;
		}

		private void OnMouseExit()
		{
			if (GameManager.InterfaceManager.EventInProgress) {
				return;
			}

			this._mouseOver = false;
			this._image.sprite = this._defaultImage;
		}

		private void OnMouseDown()
		{
			if (GameManager.InterfaceManager.EventInProgress) {
				return;
			}

			this._image.sprite = this._pressedImage;
			GameManager.InventoryData.ArrowClicked(this._rightArrow);
			GameManager.SoundDispatcher.PlaySound("Inventory_Scroll", null);
		}

		private void OnMouseUp()
		{
			if (GameManager.InterfaceManager.EventInProgress) {
				return;
			}

			// On release, the sprite returns to the highlight only if the pointer is still over
			// the arrow.
			this._image.sprite = (this._mouseOver) ? this._highLightImage : this._defaultImage;
		}
	}
}
