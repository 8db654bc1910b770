/*
 * Manages one inventory slot. It holds a single item type with a stack count, shows the item's
 * sprite and count label, and reacts to mouse hover, clicks and trigger volumes. Awake looks up
 * InventoryData and its InterfaceManager, but the animator, image and rest transform are fetched
 * only in Init, so Init must run before any item or animation call. Items arrive directly through
 * AddItem, or through AddItemToCellAnimated, which flies a temporary image to the cell and then
 * calls AddItem. Clicks are reported to InventoryData by CellNumber, and hovering writes the item
 * name and description into InventoryData's text fields.
 */
namespace LostInBardo
{
  using System.Collections;
  using UnityEngine;
  using UnityEngine.UI;

  public class InventoryCell : MonoBehaviour 
  {
    private RectTransform _cellTransform;
    private Vector2 _position;
    private Vector3 _scale;

    private ItemInteractive _item;

    private int _count;
	public int CellNumber;
	public int CellGroup;

    private InventoryData _inventoryData;
    private InterfaceManager _interfaceManager;
    private Animator _animator;
	private Image _image;

    private Vector3 _originalPosition;
    private AnimationCurve _posAnimCurve;
    private AnimationCurve _scaleAnimCurve;

    private bool _visible = true;

    public Text _itemsCount;

    /// <summary>
    /// Setting null shows the interface manager's empty sprite and clears the DescriptionON
    /// animator bool; a non-null item shows its inventory sprite instead.
    /// </summary>
    public ItemInteractive Item
    {
        get { return _item; }
        private set
        {
            _item = value;
			if (_item)
			{
                SetImage(value.InventoryItemSprite);
				return;
			}

            SetImage(_interfaceManager.EmptySprite);
            _animator.SetBool("DescriptionON", false);
        }
    }

    public string ItemId
    {
        get
        {
            return _item != null ? _item.Item_Id : string.Empty;
        }
    }

    /// <summary>
    /// Counts of one or less leave the label blank, so a lone item shows no number; a count of 3
    /// shows "3".
    /// </summary>
    public int Count
    {
        get
        {
            return _count;
        }

        private set
        {
            _count = value;
            if (_count <= 1)
            {
                _itemsCount.text = string.Empty;
                return;
            }

            _itemsCount.text = _count.ToString();
        }
    }

    public bool AnimationInProgress { get; private set; }
    
    public bool CurrentlyOver { get; private set; }

    public System.Action<int> CellClicked;

    #region Unity methods

    private void Awake()
    {
        _inventoryData = FindObjectOfType<InventoryData>();
        _interfaceManager = _inventoryData.GetComponent<InterfaceManager>();

        _itemsCount = GetComponentInChildren<Text>();

        // Re-runs the setter so the label starts blank for the initial count of 0.
        Count = _count;
    }

    public void Update()
    {
      // A right click while hovering reports the cell just as a left click does in OnMouseDown.
      if (CurrentlyOver && Input.GetMouseButtonDown(1))
      {
        _inventoryData.CellClicked(CellNumber);
      }
    }

    #endregion
    
    public void Init(int cellNumber, int cellGroup, AnimationCurve posAnimCurve, AnimationCurve scaleAnimCurve)
    {
        _posAnimCurve = posAnimCurve;
        _scaleAnimCurve = scaleAnimCurve;

        CellNumber = cellNumber;
        CellGroup = cellGroup;

        _animator = gameObject.GetComponentInChildren<Animator>();
        _image = gameObject.GetComponentInChildren<Image>();

        _cellTransform = _image.transform as RectTransform;

        // The rest position and scale captured here are restored by ResetItemAnimation.
        _position = _cellTransform.anchoredPosition;
        _scale = _cellTransform.localScale;
    }
    
    public void AddItem(ItemInteractive newItem, int newCount = 1, bool animated = true)
    {
      // Emptiness is recorded before Item is replaced, because it decides which animation
      // AnimateNewItem plays.
      bool empty = Item == null;

      // A matching Item_Id stacks: holding 2 and adding 3 gives 5. Any other item replaces the
      // stack with newCount. When the cell already holds an item, newItem must not be null, since
      // its Item_Id is read here.
      Count = Item != null && newItem.Item_Id == Item.Item_Id ? Count + newCount : newCount;
      Item = newItem;

      if (animated)
      {
        AnimateNewItem(empty);
      }
    }

    public void SetActive(bool value)
    {
      // Toggles the parent object, so the whole slot container is hidden or shown.
      transform.parent.gameObject.SetActive(value);
    }
    
    public void AddItemToCellAnimated(ItemInteractive item, Vector3 position, int count = 1)
    {
      StartCoroutine(AddItemAnimatedCoroutine(item, position, count));
    }

    public void RemoveItem(bool removeAll = false)
    {
      // Either flag clears the cell to the empty sprite and a count of 0; otherwise the stack
      // shrinks by one.
      if (removeAll || Count == 1)
      {
          Item = null;
          Count = 0;
      }
      else
      {
            --Count;
      }
    }

    #region Cell animations

    private IEnumerator AddItemAnimatedCoroutine(ItemInteractive item, Vector3 beginning, int count = 1)
    {
      AnimationInProgress = true;
      // Sets the field without the setter, so the cell keeps its old sprite during the flight.
      // When AddItem runs at the end, it sees the same Item_Id, stacks onto the current count and
      // plays the bump rather than the first-arrival animation.
      _item = item;
      
      var target = transform.position;
      
      var startTime = Time.time;
      var journeyLength = Vector3.Distance(beginning, target);
      // The speed is 20000 divided by the distance, so the flight lasts distance squared over
      // 20000: 400 units at speed 50 take 8 seconds, and 200 units at speed 100 take 2.
      var speed = 50f * (400f / journeyLength);
      var endTime = startTime + journeyLength / speed;
      
      var animatedImageObj = new GameObject("animatedImg");
      var animatedImage = animatedImageObj.AddComponent<Image>();
      animatedImage.transform.SetParent(transform);

      // The flying image starts at half the sprite's pixel size.
      var initialHeight = item.InventoryItemSprite.rect.height / 2;
      var initialWidth = item.InventoryItemSprite.rect.width / 2;
      
      animatedImage.rectTransform.sizeDelta = new Vector2(initialWidth, initialHeight);
      animatedImage.rectTransform.localScale = _image.rectTransform.localScale;
      animatedImage.sprite = item.InventoryItemSprite;

      while (Time.time <= endTime)
      {
        var distCovered = (Time.time - startTime) * speed;
        // fracJourney rises from 0 to 1 over the flight. The position curve adds a vertical offset
        // to the straight-line path, and the scale curve adds to a base scale of 1.
        var fracJourney = distCovered / journeyLength;

        var newPos = Vector3.Lerp(beginning, target, fracJourney);
        var newY = _posAnimCurve.Evaluate(fracJourney);
        var newScale = _scaleAnimCurve.Evaluate(fracJourney);

        var position = Vector3.Lerp(beginning, target, fracJourney);
        animatedImage.transform.position = new Vector3(position.x, position.y + newY, position.z);
        animatedImage.transform.localScale = new Vector3(1 + newScale, 1 + newScale, 1);

        yield return new WaitForFixedUpdate();
      }

      // Snaps to the cell before the temporary object is destroyed and the real item appears.
      animatedImage.transform.position = target;

      Destroy(animatedImage.gameObject);
      AddItem(item, count);
      AnimationInProgress = false;

      GameManager.SoundDispatcher.PlaySound("Inventory_NewItem", null);

      AnimateNewItem(false);
    }
    
    private void ShowDescription(bool on)
    {
        // An empty cell leaves the shared description fields untouched.
        if (Item == null)
        {
            return;
        }

        if (on)
        {
            // The name is looked up under the item id, and the description under the id with
            // "_Description" appended.
            string itemName = Localisation.GetString(ItemId);
            string itemDescription = Localisation.GetString(ItemId + "_Description");
            
            _inventoryData.DescriptionItemName.text = itemName;
            _inventoryData.DescriptionText.text = itemDescription;
        }
        else
        {
            _inventoryData.DescriptionItemName.text = string.Empty;
            _inventoryData.DescriptionText.text = string.Empty;
        }
    }

    #endregion

    #region Animation triggers

    public void AnimationDescriptionOn()
    {
      Animate("DescriptionIsOn");
      ShowDescription(true);
    }

    public void AnimationDescriptionOff()
    {
      _animator.SetBool("DescriptionON", false);
      ShowDescription(false);
    }

    public void AnimateUseItem()
    {
      Animate("UseItem");
    }

    public void Animate(string trigger)
    {
      _animator.SetTrigger(trigger);
    }

    #endregion

    #region Trigger events

    private void SetAlpha(float alpha, float duration = 0f)
    {
      _image.CrossFadeAlpha(alpha, duration, true);
      // The mouse handlers check _visible, so a faded-out cell ignores hover and clicks.
      _itemsCount.enabled = _visible = alpha > 0f;
    }

    /// <summary>
    /// Cells fade in while overlapping a collider tagged "InventoryVisibility" and fade out when
    /// they leave it, over the inventory's CellFadeTime.
    /// </summary>
    public void OnTriggerEnter2D(Collider2D other)
    {
      if (other.transform.CompareTag("InventoryVisibility"))
      {
        SetAlpha(1, GameManager.InventoryData.CellFadeTime);
      }
    }

    public void OnTriggerExit2D(Collider2D other)
    {
      if (other.transform.CompareTag("InventoryVisibility"))
      {
        SetAlpha(0, GameManager.InventoryData.CellFadeTime);
      }
    }

    #endregion
    
    #region Mouse events

    private void SetImage(Sprite itemSprite)
    {
        _image.sprite = itemSprite;
    }

    private void OnMouseDown()
    {
      // Each mouse handler bails out while the cell is hidden or the interface manager reports it
      // is busy.
      if (!_visible || GameManager.InterfaceManager.IsBusy)
      {
        return;
      }

      Animate("ItemDragged");
      _inventoryData.CellClicked(CellNumber);
    }

    public void ResetItemAnimation()
    {
      CurrentlyOver = false;
      _cellTransform.anchoredPosition = _position;
      _cellTransform.localScale = _scale;
      ShowDescription(false);
    }
    
    private void OnMouseEnter()
    {
      if (!_visible || GameManager.InterfaceManager.IsBusy)
      {
        return;
      }

      CurrentlyOver = true;

      // Hovering over an empty slot plays the dust sound.
      if (_item == null)
      {
        GameManager.SoundDispatcher.PlaySound("Inventory_Dust", null);
      }
    }

    private void OnMouseOver()
    {
      if (!_visible || GameManager.InterfaceManager.IsBusy)
      {
        return;
      }

      // OnMouseOver runs every frame while hovered, so the description text and DescriptionON bool
      // are set each frame.
      if (_item != null)
      {
        ShowDescription(true);
        _animator.SetBool("DescriptionON", true);

        if (_item.HasExamineString())
        {
          // Items with an examine string switch to the eye cursor, and OnMouseExit restores the
          // main cursor.
          Cursor.SetCursor(GameManager.InterfaceManager.MainCursorWithEye, Vector2.zero, CursorMode.Auto);
        }

        return;
      }

      if (_item == null)
      {
        _animator.SetBool("DescriptionON", true);
      }
    }

    private void OnMouseExit()
    {
      if (!_visible || GameManager.InterfaceManager.IsBusy)
      {
        return;
      }
      
      CurrentlyOver = false;
      
      if (_item != null)
      {
        AnimationDescriptionOff();
        GameManager.SoundDispatcher.PlaySound("Inventory_SelectItem", null);

        if (_item.HasExamineString())
        {
          Cursor.SetCursor(GameManager.InterfaceManager.MainCursor, Vector2.zero, CursorMode.Auto);
        }
        return;
      }

      // Leaving an empty slot clears the description bool and fires the ItemDragged trigger.
      _animator.SetBool("DescriptionON", false);
      _animator.SetTrigger("ItemDragged");
    }
    
    private void AnimateNewItem(bool regularAnimation)
        {
            // The first-arrival path runs only when the cell was empty before AddItem. It plays
            // IsInInventory, or sets WasDragged if the interface manager flags a drag. Items added
            // to an occupied cell just bump.
            if (regularAnimation)
            {
                    if (!_interfaceManager.wasDragged)
                    {
                        _animator.SetBool("DescriptionON", false);
                        Animate("IsInInventory");
                    }
                    else
                    {
                        _animator.SetBool("WasDragged", true);
                    }
                return;
            }

            _animator.SetTrigger("ItemBump");
        }

    #endregion
  }
}
