/*
 * Keeps the player's inventory as pages of cells. Each page is a cloned cell root holding
 * _visibleCellsCount cells, and only the page that contains the current offset is active. Cells
 * are numbered from 1 across all pages, while _offset is the zero-based index of the first visible
 * cell, so every page change is an offset change routed through ChangeOffset, which wraps past
 * either end. Placing items, clicking cells, combining with the item in hand and wheel scrolling
 * all pick a cell, switch to its page and then hand the item to that cell. A page is added when
 * placing or combining runs short of empty cells, and RemoveEmptyGroups drops pages with no items
 * and renumbers the rest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace LostInBardo
{
    public partial class InventoryData : MonoBehaviour
    {
        private const string InventoryName = "Inventory";
        private const string InventoryShowTrigger = "Inventory_Show";
        private const string InventoryHideTrigger = "Inventory_Hide";

        /// <summary>
        /// Horizontal spacing between neighbouring cells in local units; a page spans
        /// _visibleCellsCount * _cellsWidth from its root's position.
        /// </summary>
        [SerializeField]
        private int _cellsWidth = 16;

        [SerializeField]
        private float _scrollTime = 0.3f;

        public float CellFadeTime = 0.03f;

        [SerializeField]
        private AnimationCurve _cellPosAnimCurve;

        [SerializeField]
        private AnimationCurve _cellScaleAnimCurve;

        /// <summary>
        /// Template root that AddGroup clones for each page; its anchored position is where
        /// ChangeOffset places the active page.
        /// </summary>
        [SerializeField]
        private Transform _cellsRoot;

        [SerializeField]
        private GameObject _cellObject;

        /// <summary>
        /// Page arrows, shown only while more than one page exists; Update also reads their active
        /// state to decide whether wheel paging is allowed.
        /// </summary>
        [SerializeField]
        private GameObject _arrows;

        /// <summary>
        /// Cells per page and the step of every page change; offsets and cell indices are divided
        /// by it, so it must not be zero.
        /// </summary>
        [SerializeField]
        private int _visibleCellsCount;

        /// <summary>
        /// Minimum gap between two wheel-driven page changes, measured against _lastScrollTime.
        /// </summary>
        [SerializeField]
        private int _mouseWheelScrollDelayMilliseconds = 500;

        /// <summary>
        /// Set in Awake to the most recently awakened instance.
        /// </summary>
        public static InventoryData Instance;

        public GameObject Description;

        public Text DescriptionItemName;

        public Text DescriptionText;

        public List<ItemInteractive> Items = new List<ItemInteractive>();

        /// <summary>
        /// All cells of all pages in cell-number order: index i holds cell number i + 1, which
        /// CellClicked relies on when it indexes by cellNum - 1.
        /// </summary>
        private readonly List<InventoryCell> _inventory = new List<InventoryCell>();
        /// <summary>
        /// Cloned page roots; a root's list index equals the CellGroup value of its cells.
        /// </summary>
        private readonly List<Transform> _cellGroups = new List<Transform>();
        private Animator _inventoryAnimator;
        private CanvasGroup _inventoryCanvasGroup;

        public bool OverInventoryCell { get { return _inventory.Any(cell => cell.CurrentlyOver); } }
        /// <summary>
        /// Zero-based index of the first visible cell; the paging code in this file sets it to
        /// multiples of _visibleCellsCount, e.g. 8 with four cells per page shows cells 9 to 12.
        /// </summary>
        private int _offset;
        private int _offsetEnd { get { return _offset + _visibleCellsCount; } }
        
        /// <summary>
        /// Assigning goes through ChangeOffset, so the stored value may wrap to the first or last
        /// page instead of being kept as given.
        /// </summary>
        private int Offset
        {
            get { return _offset; }
            set { ChangeOffset(value); }
        }

        /// <summary>
        /// Starts at DateTime's default value, so the first wheel scroll is never throttled.
        /// </summary>
        private DateTime _lastScrollTime;

        public IEnumerable<InventoryCell> GetInventoryContents()
        {
            return _inventory;
        }

        /// <summary>
        /// Prefers the cell already holding an item with this id so stacks grow in place, then an
        /// empty cell on the current page, then the first empty cell anywhere; returns null when
        /// none of these exists.
        /// </summary>
        public InventoryCell FindCellForItem(string id)
        {
            var emptyCellInView = _inventory.Find(cell => CellVisible(cell.CellNumber) && cell.Item == null);
            var inventoryCell = _inventory.Find(cell => cell.ItemId == id);

            return inventoryCell ?? emptyCellInView ?? _inventory.Find(cell => cell.Item == null);
        }

        /// <summary>
        /// Places count copies of the catalogued item with this id. If no target cell is found or
        /// no empty cell would remain beyond the one reserved for the item in hand, a page is added
        /// and the call repeats. The item's TakeMax caps the target cell's count, and the view
        /// jumps to the target cell's page before the item is added, flying in from the mouse
        /// position when animated.
        /// </summary>
        public PutToInventoryResult PutItemToInventory(string id, bool animated = false, InventoryCell usedCell = null, int count = 1)
        {
            var item = Items.Find(it => it.Item_Id == id);
            GameManager.InterfaceManager.wasDragged = false;
            usedCell = usedCell ?? FindCellForItem(item.Item_Id);

            // Empty cells minus one while anything is in hand, since the dragged stack may still
            // need a free cell; e.g. two empty cells and a dragged stack of 3 give 1.
            int emptyCellsCount = _inventory.Count(cell => cell.Item == null) - Mathf.Clamp(GameManager.InterfaceManager.CurrentlyDraggedCount, 0, 1);

            if (item == null ||
                usedCell == null ||
                emptyCellsCount < 1)
            {
                AddGroup();
                // usedCell is passed on as it is, so a null one is searched for again once the new
                // page exists.
                return PutItemToInventory(id, animated, usedCell, count);
            }
            if (usedCell.Count >= item.TakeMax)
                return PutToInventoryResult.ItemMax;
            if (usedCell.Item == null && GameManager.SoundDispatcher != null)
                GameManager.SoundDispatcher.PlaySound("Inventory_NewItem");

            // Page of the target cell: cell 7 with four cells per page gives index 6 and offset 6
            // / 4 * 4 = 4, the page showing cells 5 to 8.
            var cellInd = usedCell.CellNumber - 1;
            if ((cellInd >= _offsetEnd) || (cellInd < _offset))
                Offset = cellInd / _visibleCellsCount * _visibleCellsCount;

            if (animated)
                usedCell.AddItemToCellAnimated(item, GameManager.InterfaceManager.UiCamera.ScreenToWorldPoint(Input.mousePosition), count);
            else
                usedCell.AddItem(item, count);

            return PutToInventoryResult.Success;
        }

        /// <summary>
        /// Starts the use animation on the first cell holding this id and returns whether such a
        /// cell exists.
        /// </summary>
        public bool UseItem(string id)
        {
            var cell = _inventory.Find(it => it.ItemId == id);
            if (cell != null)
            {
                cell.AnimateUseItem();
                return true;
            }
            return false;
        }


        /// <summary>
        /// Moves one page right or left and does nothing while the interface is busy; running item
        /// animations are reset first, and ChangeOffset wraps from the last page to the first and
        /// from the first to the last.
        /// </summary>
        public void ArrowClicked(bool right)
        {
            if (GameManager.InterfaceManager.IsBusy) return;
            foreach (InventoryCell cell in _inventory)
                cell.ResetItemAnimation();
            Offset += (right ? 1 : -1) * _visibleCellsCount;
        }

        /// <summary>
        /// Handles a click on a 1-based cell number. With an empty hand, the left button picks up
        /// the whole stack and the right button examines it. With an empty cell, the hand's stack
        /// is dropped in. With both filled, a recipe made from the two items is crafted, an
        /// identical item is merged, and otherwise the cell and the hand swap contents.
        /// </summary>
        public void CellClicked(int cellNum)
        {
            // Clicks on hidden pages or past the last cell are ignored, which also keeps the index
            // below in range.
            if (!CellVisible(cellNum) || cellNum > _inventory.Count)
                return;
            
            InventoryCell cell = _inventory[cellNum - 1];
            if (cell.AnimationInProgress)
                return;

            var currentlyDragged = GameManager.InterfaceManager.CurrentlyDragged;
            var currentCellItem = cell.Item;

            // Если объект в ячеке — вытаскивается или осматривается.
            if (currentCellItem && currentlyDragged == null)
            {
                // вытаскиваем тэб
                if (Input.GetMouseButtonDown(0))
                {
                    GameManager.InterfaceManager.wasDragged = false;
                    // The count is read before RemoveItem empties the cell, so the hand receives
                    // the full stack.
                    int count = cell.Count;
                    cell.RemoveItem(true);
                    GameManager.InterfaceManager.AddItemInHand(currentCellItem, count);
                    GameManager.SoundDispatcher.PlaySound("Inventory_PickItemFromInventory");
                }

                //осматриваем тэб
                if (Input.GetMouseButtonDown(1))
                {
                    var poster = currentCellItem as ItemPoster;
                    if (poster != null)
                        poster.ShowPoster();
                    else
                        currentCellItem.Examine();
                }
            }
            // Если ячейка пуста и в руке что-то есть — кладем, регулируя анимацию
            else if (!cell.Item && currentlyDragged != null)
            {
                GameManager.InterfaceManager.wasDragged = true;
                cell.AddItem(currentlyDragged, GameManager.InterfaceManager.CurrentlyDraggedCount);
                GameManager.SoundDispatcher.PlaySound("Inventory_DropItem");
                GameManager.InterfaceManager.RemoveItemFromHand(true);
            }
            else if (currentCellItem && GameManager.InterfaceManager.CurrentlyDragged != null)
            {
                // The result is the first catalogued item whose two parents are these items, in
                // either order.
                ItemInteractive cookedItem = null;
                foreach (var itm in Items)
                {
                    if (itm.IsCookedFromItems(currentCellItem, currentlyDragged))
                    {
                        cookedItem = itm;
                        break;
                    }
                }
                if (cookedItem != null)
                {
                    InventoryCell inventoryCookedCell = InventoryContainsItem(cookedItem);
                    int emptyCells = _inventory.Count(go => go.Item == null);
                    // With no existing result stack, more than one item both in hand and in the
                    // cell, and fewer than two empty cells, a page is added and the same click is
                    // handled again with more room.
                    if (!inventoryCookedCell && GameManager.InterfaceManager.CurrentlyDraggedCount > 1 && emptyCells < 2 && cell.Count > 1)
                    {
                        AddGroup();
                        CellClicked(cellNum);
                    }
                    else if (inventoryCookedCell != null && inventoryCookedCell.Count >= cookedItem.TakeMax)
                    {
                        GameManager.InterfaceManager.SayTakeMax(cookedItem);
                    }
                    else
                    {
                        GameManager.InterfaceManager.RemoveItemFromHand(false);
                        // If the cell keeps other items or a result stack already exists, the
                        // result goes to its own cell via FindCellForItem. When that cell is on
                        // another page, the view switches first and the item is placed without the
                        // fly-in animation. Otherwise the result goes into this same cell.
                        if (cell.Count > 1 || inventoryCookedCell)
                        {
                            cell.RemoveItem(false);
                            InventoryCell usedCell = FindCellForItem(cookedItem.Item_Id);
                            if (CellVisible(usedCell.CellNumber))
                                PutItemToInventory(cookedItem.Item_Id, true, usedCell);
                            else
                                ChangeOffset((usedCell.CellNumber - 1) / _visibleCellsCount * _visibleCellsCount,
                                             () => PutItemToInventory(cookedItem.Item_Id, false, usedCell));
                        }
                        else
                        {
                            cell.AddItem(cookedItem);
                        }
                        GameManager.SoundDispatcher.PlaySound("Inventory_CombineItems");
                        GameManager.InterfaceManager.AnimateReceiptDone();
                    }
                }
                else if (cell.Item == GameManager.InterfaceManager.CurrentlyDragged)
                {
                    // Same item on both sides: the dragged stack is added to the cell's stack and
                    // the hand is cleared.
                    cell.AddItem(GameManager.InterfaceManager.CurrentlyDragged, GameManager.InterfaceManager.CurrentlyDraggedCount);
                    GameManager.InterfaceManager.RemoveItemFromHand(true);
                }
                else
                {
                    // Swap: the cell's count is saved before the dragged stack overwrites it, then
                    // the old item and count go into the hand.
                    var prevCount = cell.Count;
                    cell.AddItem(currentlyDragged, GameManager.InterfaceManager.CurrentlyDraggedCount);
                    GameManager.InterfaceManager.AddItemInHand(currentCellItem, prevCount);
                    GameManager.InterfaceManager.wasDragged = true;
                    GameManager.SoundDispatcher.PlaySound("Inventory_SwipeItems");
                }
            }
        }

        /// <summary>
        /// Matches by object identity rather than id and returns null when no cell holds that item.
        /// </summary>
        public InventoryCell InventoryContainsItem(ItemInteractive item)
        {
            return _inventory.Find(c => c.Item == item);
        }

        /// <summary>
        /// Show and Hide only set animator triggers; Clear reloads the contents from an empty array
        /// of cell data.
        /// </summary>
        public void ManipulateInventory(InventoryAction inventoryAction)
        {
            switch(inventoryAction)
            {
                case InventoryAction.Hide:
                    _inventoryAnimator.SetTrigger(InventoryHideTrigger);
                    break;

                case InventoryAction.Show:
                    _inventoryAnimator.SetTrigger(InventoryShowTrigger);
                    break;

                case InventoryAction.Clear:
                    LoadInventory(new InventoryCellData[0]);
                    break;
            }
        }

        /// <summary>
        /// Only the canvas group's alpha changes; its other settings are left as they are.
        /// </summary>
        public void SetVisibility(bool value)
        {
            _inventoryCanvasGroup.alpha = value ? 1f : 0f;
        }

        /// <summary>
        /// Deletes every page whose cells are all empty while keeping at least one page, renumbers
        /// the remaining cells and shifts their group indices down. For example, with pages 0, 1
        /// and 2 and page 1 empty, former page 2 becomes page 1 with cells 5 to 8 at four cells per
        /// page.
        /// </summary>
        public void RemoveEmptyGroups()
        {
            // After a removal the group that moves into index ind is checked next; the last group
            // always stays.
            for (int ind = 0; ind < _cellGroups.Count && _cellGroups.Count > 1; ind++)
            {
                var cells = _inventory.Where(inventoryCell => inventoryCell.CellGroup == ind).ToList();
                // Aggregate seeded with true is an all-empty test, so a page with no cells also
                // counts as empty.
                bool isEmpty = cells.Aggregate(true, (current, inventoryCell) => current & (inventoryCell.Item == null));
                if (isEmpty)
                {
                    // Remove a group.
                    Transform group = _cellGroups[ind];
                    _cellGroups.Remove(group);

                    // Remove cells from the group.
                    foreach (InventoryCell cell in cells)
                        _inventory.Remove(cell);

                    // Fix indices after the group.
                    for (int i = 0; i < _inventory.Count; i++)
                    {
                        _inventory[i].CellNumber = i + 1;

                        if (_inventory[i].CellGroup > ind)
                            _inventory[i].CellGroup--;
                    }

                    // The view steps back one page, wrapping from the first page to the last,
                    // before the removed root is destroyed.
                    ChangeOffset(_offset - _visibleCellsCount);
                    Destroy(group.gameObject);
                    ind--;
                }
            }

            _arrows.SetActive(_cellGroups.Count > 1);
        }

        /// <summary>
        /// Shows the inventory, waits one frame, then clears the show trigger and reapplies the
        /// current offset to restore the active page.
        /// </summary>
        private IEnumerator InventoryReset()
        {
            ManipulateInventory(InventoryAction.Show);
            yield return null;
            _inventoryAnimator.ResetTrigger(InventoryShowTrigger);
            ChangeOffset(_offset);
        }

        /// <summary>
        /// Stores the offset and activates only its page. An offset past the last page wraps to 0
        /// and a negative one to the last page's start; e.g. with three pages of four, 12 becomes 0
        /// and -4 becomes 8. The active page is moved to the template root's anchored position, and
        /// onFinish runs synchronously afterwards.
        /// </summary>
        void ChangeOffset(int offset, Action onFinish = null)
        {
            var groupInd = offset / _visibleCellsCount;
            if (_cellGroups.Count <= groupInd)
                groupInd = offset = 0;
            else if (offset < 0)
            {
                offset = (_cellGroups.Count - 1) * _visibleCellsCount;
                groupInd = offset / _visibleCellsCount;
            }

            _offset = offset;
            _cellGroups[groupInd].GetComponent<RectTransform>().anchoredPosition = _cellsRoot.GetComponent<RectTransform>().anchoredPosition;
            for (var i = 0; i < _cellGroups.Count; i++)
            {
                _cellGroups[i].gameObject.SetActive(i == groupInd);
            }

            if (onFinish != null)
                onFinish();
        }

        /// <summary>
        /// Takes a 1-based cell number: with offset 4 and four cells per page, cells 5 to 8 are
        /// visible.
        /// </summary>
        bool CellVisible(int cellnum)
        {
            return (cellnum > _offset) && (cellnum <= _offset + _visibleCellsCount);
        }

        /// <summary>
        /// The animator and canvas group come from the object tagged Inventory. The first page is
        /// built before the loading coroutine starts, so a page exists by the time saved contents
        /// arrive.
        /// </summary>
        void Awake()
        {
            Instance = this;
            _arrows.SetActive(false);
            _inventoryAnimator = GameObject.FindWithTag(InventoryName).GetComponent<Animator>();
            _inventoryCanvasGroup = _inventoryAnimator.GetComponent<CanvasGroup>();
            AddGroup();
            StartCoroutine(WaitForSavesInit());
        }

        /// <summary>
        /// Clones the template root as the next page and fills it with _visibleCellsCount new cells
        /// numbered on from the existing ones; e.g. the third page at four cells per page gets
        /// cells 9 to 12 and group index 2. Each page is offset one page width to the right of the
        /// previous one, and the arrows appear once there are two pages.
        /// </summary>
        void AddGroup()
        {
            var root = _cellsRoot.GetComponent<RectTransform>();
            Vector2 pos = root.anchoredPosition;
            var newRoot = Instantiate(_cellsRoot);
            var groupInd = _cellGroups.Count;
            _cellGroups.Add(newRoot);
            newRoot.SetParent(_cellsRoot.parent);
            newRoot.localPosition = new Vector2(pos.x + groupInd * _visibleCellsCount * _cellsWidth, pos.y);
            newRoot.localScale = Vector3.one;

            for (int i = 0; i < _visibleCellsCount; i++)
            {
                var newInd = groupInd * _visibleCellsCount + i;
                GameObject go = Instantiate(_cellObject);
                go.transform.SetParent(newRoot);
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = new Vector3(i * _cellsWidth, 0f);
                InventoryCell cell = go.GetComponentInChildren<InventoryCell>();
                
                cell.Init(newInd + 1, groupInd, _cellPosAnimCurve, _cellScaleAnimCurve);
                _inventory.Add(cell);
            }

            _arrows.SetActive(_cellGroups.Count > 1);
        }

        /// <summary>
        /// Polls once per frame until the save system and its autosave exist, then loads the saved
        /// inventory.
        /// </summary>
        IEnumerator WaitForSavesInit()
        {
            while (GameManager.SaveSystem == null || GameManager.SaveSystem.Autosave == null)
                yield return null;
            LoadInventory(GameManager.SaveSystem.Autosave.Inventory);
        }

        /// <summary>
        /// Wheel paging runs only while the arrows are shown and no event is in progress, no sooner
        /// than _mouseWheelScrollDelayMilliseconds after the last scroll, and not while any cell is
        /// animating. Wheel up pages right and wheel down pages left, with a 0.01 dead zone.
        /// </summary>
        void Update()
        {
            if (_arrows.activeSelf && !GameManager.InterfaceManager.EventInProgress)
            {
                if ((DateTime.Now - _lastScrollTime).TotalMilliseconds > _mouseWheelScrollDelayMilliseconds &&
                    !_inventory.Any(cell => cell.AnimationInProgress))
                {
                    var mouseScroll = Input.GetAxis("Mouse ScrollWheel");
                    if (mouseScroll > 0.01f)
                    {
                        ArrowClicked(true);
                        GameManager.SoundDispatcher.PlaySound("Inventory_Scroll");
                        _lastScrollTime = DateTime.Now;
                    }
                    else if (mouseScroll < -0.01f)
                    {
                        ArrowClicked(false);
                        GameManager.SoundDispatcher.PlaySound("Inventory_Scroll");
                        _lastScrollTime = DateTime.Now;
                    }
                }
            }
        }
    }
}
