/*
 * Runs the game's on-screen interface: cursor images, the item held on the mouse, click-to-walk,
 * posters, the pause menu, the feedback form and the timed speech bubble. Update runs three steps
 * each frame, in order: move the held item's image to the mouse, handle clicks, then handle
 * Escape. Several features share one full-screen blocking collider, which is switched on during
 * events, open posters and modal phrases. A held item goes back to the inventory when the menu
 * opens or on right-click. Skip requests go first to the running event's listeners and otherwise
 * cut the current speech bubble short.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace LostInBardo {

    public class InterfaceManager : MonoBehaviour {
        private const string TakeMaxKey = "_TakeMax";
        public event Action TryToSkipEvent;

        [Header("Cursors")] 
        public Texture2D MainCursor;
        public Texture2D MainCursorWithEye;
        public Texture2D DisabledCursor;
        public Texture2D DoorCursor;

        [SerializeField] private Image _draggedObject;
        [SerializeField] private Sprite _defaultSprite;
        [SerializeField] private PlayerController _playerController;
        [SerializeField] private GameObject SemiTransparentUiBG;
        private GameObject posterCanvas;
        [SerializeField] private Text _mainBubble;
        [SerializeField] private Text _npcBubble;
        [SerializeField] private float _timeToDisplay;
        /// <summary>
        /// Sized to the screen in Awake; while enabled it covers the scene so world objects cannot
        /// be clicked.
        /// </summary>
        [SerializeField] private BoxCollider2D _sceneBlockingCollider; 
        [SerializeField] private Color _mainBubbleColor;
        [SerializeField] private Color _npcBubbleColor;
        [SerializeField] private Text _draggedObjectCounter;
        [SerializeField] private ParticleSystem lastItemFX;
        [SerializeField] private GameObject pointerFX;
        [SerializeField] private Camera CameraUi;
        [SerializeField] private FeedbackSender _feedbackForm;

        public FadeInOut Fade;

        public Sprite EmptySprite { get { return _defaultSprite; } }
        public Color PlayerBubbleColor { get { return _mainBubbleColor; } }
        public Color NpcBubbleColor { get { return _npcBubbleColor; } }
        public float PhraseTiming { get { return _timeToDisplay; } }
        public Camera UiCamera { get { return CameraUi; } }
        
        [Header("Other")]
        public InventoryData _invData;
        public CanvasGroup _mainMenuCanvas;
        public bool wasDragged;
        public int _draggedObjectCount;
        /// <summary>
        /// Instantiated posters, kept and reused by name so each prefab is created at most once.
        /// </summary>
        List<GameObject> Posters = new List<GameObject>();

        private bool _levelLoading;
        private bool _eventInProgress;
        /// <summary>
        /// The setter keeps the blocking collider, the held-item image, its counter and the cursor
        /// in step with the flag, so all four change with one assignment.
        /// </summary>
        public bool EventInProgress { 
            get { return _eventInProgress; }
            set { 
                _eventInProgress = value; 
                _sceneBlockingCollider.enabled = value;
                _draggedObject.enabled = !value;
                _draggedObjectCounter.enabled = !value;
                Cursor.SetCursor(value ? DisabledCursor : MainCursor, Vector2.zero, CursorMode.Auto);
            } 
        }
        /// <summary>
        /// True while an event runs, the pause menu is open or the feedback form is shown.
        /// </summary>
        public bool IsBusy { get { return EventInProgress || _mainmenuON || _feedbackForm.gameObject.activeSelf; } }
        public bool LevelLoading { 
            get { return _levelLoading; } 
            // Assigns the same value to both flags, so starting or ending a level load also starts
            // or ends an event, with the blocking collider and disabled cursor that come with it.
            set { _levelLoading = EventInProgress = value; } 
        }

        private bool _skipTextBubble;

        private BoxWithStrings _boxWithStrings;
        private BaseItem _currentlyMouseOver;
        private Canvas CanvasUi;

        public ItemInteractive CurrentlyDragged {
            get { return _currentlyDragged; }
            private set { 
                _currentlyDragged = value;
                // Uses Unity's object truth test, so a destroyed item counts as no item here.
                if (value) {
                    Cursor.visible = false;

                    _draggedObject.sprite = value.InventoryItemSprite;
                }
                else {
                    // Dropping the held item also resets the count through its own setter, so the
                    // counter text clears too.
                    InventoryData.Instance.RemoveEmptyGroups();
                    Cursor.visible = true;

                    _draggedObject.sprite = _defaultSprite;
                    CurrentlyDraggedCount = 0;
                }
            }
        }
        public int CurrentlyDraggedCount {
            get { return _currentlyDraggedCount; }
            private set {
                _currentlyDraggedCount = value;
                // The number is only shown for stacks above one; a single held item shows no
                // counter.
                _draggedObjectCounter.text = CurrentlyDraggedCount > 1 ? CurrentlyDraggedCount.ToString() : string.Empty;
            }
        }
        public BaseItem CurrentlyMouseOver {
            get { return _currentlyMouseOver; }
            set { 
                // Setting the same item again is ignored, so the description panel is not
                // rewritten every frame while the mouse stays on one object.
                if (_currentlyMouseOver == value) return;
                _currentlyMouseOver = value;
                // The description panel is left unchanged only when the menu is open and the
                // blocking collider is enabled at the same time.
                if (!_mainmenuON || !_sceneBlockingCollider.enabled) {
                    SetNameAndDescription(value);
                }
            }
        }
        public bool MainMenu { get { return _mainmenuON; } }

        private bool _mainmenuON;
        private int _currentlyDraggedCount;
        private ItemInteractive _currentlyDragged;
        /// <summary>
        /// Holds a value only while a speech bubble is running; DoTrySkipEvent uses it to tell
        /// whether a click should skip text.
        /// </summary>
        private Coroutine _showTimedDialogCoroutine;
        /// <summary>
        /// The walkable area of the current level, found again on each level load and used to
        /// decide whether a click can start a walk.
        /// </summary>
        private PolygonCollider2D _groundCollider;


        public void AnimateReceiptDone() {
            _draggedObject.GetComponent<playInventoryCombineFX>().startCombineFx();
        }

        public void OnLevelWasLoaded(int level) {
            var settings = GameObject.FindObjectOfType<SceneSettings>();
            if (settings != null) {
                // A negative FadeOutTime in the scene settings means no fade at all; a scene
                // without settings uses the default fade.
                if (settings.FadeOutTime >= 0)
                    Fade.Fade(FadeInOut.FadeDirection.Out, settings.FadeOutTime);
            }
            else {
                Fade.Fade(FadeInOut.FadeDirection.Out);
            }
            Cursor.SetCursor(GameManager.InterfaceManager.MainCursor, Vector2.zero, CursorMode.Auto);
            GameManager.InterfaceManager.CurrentlyMouseOver = null;
            // Needs a PolyNav2D object in every loaded scene; its polygon collider becomes the
            // click-to-walk area.
            _groundCollider = GameObject.FindObjectOfType<PolyNav2D>().GetComponent<PolygonCollider2D>();
            _groundCollider.enabled = true;
        }

        public void Awake()
        {
            Fade = GameObject.FindObjectOfType<FadeInOut>();
            Cursor.SetCursor(MainCursor, Vector2.zero, CursorMode.Auto);
            _draggedObjectCounter.text = string.Empty;
            CanvasUi = CameraUi.GetComponentInChildren<Canvas>();
            posterCanvas = CanvasUi.transform.FindChild("Posters").gameObject;
            _boxWithStrings = GetComponent<BoxWithStrings>();
            _sceneBlockingCollider.size = new Vector2(Screen.width, Screen.height);
            // Assigning false runs the setter, so the collider, held-item image and cursor start
            // in the idle state.
            EventInProgress = false;
        }

        public void Update()
        {
            DragObject();
            HandleMouseClick();
            HandleEscape();
        }


        

        public void TogglePoster(bool isOn, GameObject posterPrefab) { StartCoroutine(TogglePosterCoroutine(isOn, posterPrefab)); }
        /// <summary>
        /// Waits one frame first, so a poster opened during this frame is not seen as active by
        /// HandleMouseClick, which closes open posters on any click.
        /// </summary>
        IEnumerator TogglePosterCoroutine(bool isOn, GameObject posterPrefab) {
            yield return null;
            SemiTransparentUiBG.SetActive(isOn);
            _sceneBlockingCollider.enabled = isOn;
            if (isOn) {
                // Matches by name because each instance is renamed to its prefab's name below; a
                // poster that was made before is just shown again.
                if (Posters.Any(p => p.name == posterPrefab.name)) {
                    Posters.ForEach(delegate(GameObject p) { if (p.name == posterPrefab.name) { p.SetActive(true); } });
                } else {
                    
                    var poster = Instantiate(posterPrefab, CanvasUi.transform.position, Quaternion.identity);
                    poster.transform.SetParent(posterCanvas.transform);
                    poster.transform.localScale = Vector3.one;

                    poster.name = posterPrefab.name;
                    Posters.Add(poster);
                }
                GameManager.SoundDispatcher.PlaySound("PageOpen");
            }
            else {
                // Closing hides every poster and never reads posterPrefab, so callers pass null
                // here.
                Posters.ForEach(delegate(GameObject p) { p.SetActive(false); });
                GameManager.SoundDispatcher.PlaySound("PageClose");
            }
        }

        private void HandleEscape() {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                ToggleMainMenu();
            }
        }
        public void ToggleMainMenu() {
            GameManager.SoundDispatcher.PlaySound("Click");
            // Opening the menu closes the feedback form and any poster and returns the held stack,
            // with its full count, to the inventory before the game is paused.
            if (!_mainmenuON) {
                _feedbackForm.gameObject.SetActive(false);
                if (Posters.Any(delegate(GameObject p) { return p.activeSelf; }))
                    TogglePoster(false, null);
                if (CurrentlyDragged != null) {
                    GameManager.InventoryData.PutItemToInventory(CurrentlyDragged.Item_Id, false, null, CurrentlyDraggedCount);
                    RemoveItemFromHand(true);
                }
                
                Cursor.SetCursor(MainCursor, Vector2.zero, CursorMode.Auto);
                _sceneBlockingCollider.enabled = false;
            }
            else {
                // Closing restores the collider and cursor from the event flag, since an event may
                // still be running under the menu.
                _sceneBlockingCollider.enabled = _eventInProgress;
                Cursor.SetCursor(_eventInProgress ? DisabledCursor : MainCursor, Vector2.zero, CursorMode.Auto);
            }
            _mainmenuON = !_mainmenuON;
            _mainMenuCanvas.gameObject.SetActive(_mainmenuON);
            // A time scale of zero pauses time-based play while the menu is open; closing sets it
            // back to normal speed.
            Time.timeScale = _mainmenuON ? 0f : 1f;
        }

        private void HandleMouseClick() {
            if (_mainmenuON)
                return;
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1)) {
                // Any click while the feedback form is open is ignored.
                if (_feedbackForm.gameObject.activeSelf)
                    return;
                // A click with a poster open only closes the poster and does nothing else.
                if (Posters.Any(delegate(GameObject p) { return p.activeSelf; })) {
                    TogglePoster(false, null);
                    return;
                }
            }
            if (Input.GetMouseButtonDown(0)) {
                _playerController.TargetDoor = null;

                // A click used to skip an event or a phrase does not also move the player.
                if (DoTrySkipEvent())
                    return;
                
                bool isDoor = CurrentlyMouseOver != null && CurrentlyMouseOver.Item_Interactive_Enter;

                // Clicking an item that is not a door leaves walking to that item's own handlers;
                // only empty space or a door starts a walk here.
                if (CurrentlyMouseOver == null || isDoor) {

                    Vector3 mouseWorldCoords = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    var pointInGround = _groundCollider.OverlapPoint(new Vector2(mouseWorldCoords.x, mouseWorldCoords.y));
                    // A click off the walkable polygon is ignored unless it is on a door, which
                    // may lie outside the ground.
                    if (!pointInGround && !isDoor) return;
                    if (isDoor) {
                        _playerController.TargetDoor = CurrentlyMouseOver.GetComponent<EnterTheDoor>();
                        _playerController.TargetPos = CurrentlyMouseOver.transform.position;
                    }
                    else _playerController.TargetPos = mouseWorldCoords;
                    
                    // The walk target is already set; this only keeps the click marker and sound
                    // from playing over the inventory or while an item is held.
                    if (GameManager.InventoryData.OverInventoryCell || CurrentlyDragged != null) {
                        return;
                    }
                    
                    // The marker is placed at z 10 at the clicked world point.
                    Instantiate(pointerFX, new Vector3(mouseWorldCoords.x, mouseWorldCoords.y, 10), Quaternion.identity);
                    GameManager.SoundDispatcher.PlaySound("Click");
                }
            }
            else if (Input.GetMouseButtonDown(1)) {
                // Unlike the left button, a right-click still goes on to return the held stack
                // after a successful skip.
                DoTrySkipEvent();
                if (_currentlyDragged != null) {
                    GameManager.InventoryData.PutItemToInventory(CurrentlyDragged.Item_Id, true, null, CurrentlyDraggedCount);
                    RemoveItemFromHand(true);
                }
            }
        }
        
        public static bool IsInPolygon(Vector2[] poly, Vector2 point) {
            // Each entry is the cross product of the edge from poly[i] to poly[i+1] with the
            // vector from poly[i] to the point, one entry per edge, the closing edge back to
            // poly[0] included.
            List<float> crossProducts = poly.Skip(1).Append(poly[0]).Select((p, i) => (point.y - poly[i].y) * (p.x - poly[i].x) - (point.x - poly[i].x) * (p.y - poly[i].y)).ToList();
            // A zero cross product means the point lies on the line through an edge; that edge
            // is left out and the others decide.
            crossProducts.RemoveAll(p => p == 0);
            // After zero entries are removed, the point is reported inside only when every pair of
            // neighbouring cross products has the same sign, as for a point inside a convex
            // polygon; for the square (0,0),(1,0),(1,1),(0,1) and point (0.5,0.5) all four
            // products are negative, so the result is true.
            for (int i = 1; i < crossProducts.Count; i++) {
                if (crossProducts[i] * crossProducts[i - 1] < 0)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Returns true when the click was used: a running event gets the skip request first, and
        /// otherwise a showing phrase is cut short.
        /// </summary>
        private bool DoTrySkipEvent() {
            
            if (EventInProgress) {
                if (TryToSkipEvent != null)
                    TryToSkipEvent.Invoke();
                return true;
            }
            else if (_showTimedDialogCoroutine != null) {
                _skipTextBubble = true;
                return true;
            }
            return false;
        }

        private void DragObject() {
            if (_currentlyDragged != null) {
                // Converted through the UI camera because the held-item image lives on the UI
                // canvas, not in the scene.
                Vector3 position = CameraUi.ScreenToWorldPoint(Input.mousePosition);
                _draggedObject.transform.position = new Vector3(position.x, position.y, 0);
            }
        }

        void playLastTakenFx(ItemInteractive item) {
            Instantiate(lastItemFX, item.transform.position, Quaternion.identity);
        }

        public void ToggleFeedback(bool toggle) {
            GameManager.SoundDispatcher.PlaySound("Click");
            StartCoroutine(DelayedFeedbackShow(toggle));
        }

        IEnumerator DelayedFeedbackShow(bool toggle) {
            yield return null;
            _feedbackForm.gameObject.SetActive(toggle);
        }

        /// <summary>
        /// Taking is refused once the matching inventory cell already holds TakeMax of the item,
        /// and the player says the item's own limit line instead.
        /// </summary>
        public void AddItemInHand(ItemInteractive newItem, int newCount = 1) {
            InventoryCell cell = _invData.InventoryContainsItem(newItem);
            if (cell == null || cell.Count < newItem.TakeMax) {
                // Picking up more of the item already held adds to the stack, for example holding
                // 2 and taking 1 gives 3; a different item replaces the stack and starts it at
                // newCount.
                CurrentlyDraggedCount = _currentlyDragged != null && newItem.Item_Id == _currentlyDragged.Item_Id ? _currentlyDraggedCount + newCount : newCount;
                CurrentlyDragged = newItem;
            }
            else {
                // Looks for an item-specific line keyed by the item id plus "_TakeMax" and falls
                // back to the shared "ItemMax" lines when none exists.
                string itemMaxPhrase = Localisation.GetString(newItem.Item_Id + TakeMaxKey);
                if (string.IsNullOrEmpty(itemMaxPhrase))
                    itemMaxPhrase = GetComponent<BoxWithStrings>().GetNextString("ItemMax");
                ShowMainCharacterPhrase(itemMaxPhrase);
            }
        }

        public void RemoveItemFromHand(bool removeAll = false) {
            // A stack of one, or removeAll, empties the hand through the CurrentlyDragged setter;
            // otherwise one unit is taken off the stack.
            if (removeAll || _currentlyDraggedCount == 1) {
                CurrentlyDragged = null;
                CurrentlyDraggedCount = 0;
            }
            else 
                CurrentlyDraggedCount--;
        }
	
        public PutToInventoryResult MoveToInventory(ItemInteractive Item)
        {
            // Moves exactly one unit of the world item into the inventory.
            var res = _invData.PutItemToInventory(Item.Item_Id, false, null, 1);
            switch (res) {
                case PutToInventoryResult.Success:
                    // A world object with several units stays in the scene and loses one; the last
                    // unit hides the object, plays the effect at its position and clears the hover
                    // state on the next frame.
                    if (Item.HowMany > 1)
                    {
                        Item.HowMany--;
                    }
                    else
                    {
                        Item.gameObject.SetActive(false);
                        playLastTakenFx(Item);
                        StartCoroutine(DelayedHide());
                    }
                    GameManager.SoundDispatcher.PlaySound("Inventory_PickUpItem");
                    break;
                case PutToInventoryResult.ItemMax:
                    string itemMaxPhrase = Localisation.GetString(Item.Item_Id + TakeMaxKey);
                    if (string.IsNullOrEmpty(itemMaxPhrase))
                        itemMaxPhrase = GetComponent<BoxWithStrings>().GetNextString("ItemMax");
                    ShowMainCharacterPhrase(itemMaxPhrase);
                    break;
                case PutToInventoryResult.InventoryFull:
                    // The full-inventory line is only spoken when a BoxWithStrings component was
                    // found in Awake.
                    if (_boxWithStrings != null)
                        SayInventoryIsFull();
                    break;
                
            }
            return res;
        }
        public void SayInventoryIsFull() { ShowMainCharacterPhrase(_boxWithStrings.GetNextString("Inventory_is_Full")); }
        
        public void SayTakeMax(ItemInteractive item) {
            string itemMaxPhrase = Localisation.GetString(item.Item_Id + TakeMaxKey);
            if (string.IsNullOrEmpty(itemMaxPhrase))
                itemMaxPhrase = GetComponent<BoxWithStrings>().GetNextString("ItemMax");
            ShowMainCharacterPhrase(itemMaxPhrase);
        }



        public void ShowMainCharacterPhrase(string[] text, float delay = 0f) {
            // One empty or null line cancels the whole set of phrases, so nothing is shown.
            if (text.Any(string.IsNullOrEmpty))
                return;
            // Only one bubble runs at a time; a new phrase stops the previous one.
            if (_showTimedDialogCoroutine != null) {
                StopCoroutine(_showTimedDialogCoroutine);
            }
            _showTimedDialogCoroutine = StartCoroutine(ShowTimedPhrase(text, _mainBubbleColor, _playerController.BubbleLocator, _timeToDisplay, Vector3.zero, delay, true));
        }

        public void ShowMainCharacterPhrase(string text, float delay = 0f) {
            ShowMainCharacterPhrase(new string[] { text }, delay);
        }

        /// <summary>
        /// Only ends the phrase on screen now; later phrases in the same set are still shown.
        /// </summary>
        public void HidePhrase() {
            _skipTextBubble = true;
        }

        /// <summary>
        /// Same single-bubble rule as the player's phrases, anchored to any transform with a chosen
        /// color, duration and offset.
        /// </summary>
        public void ShowPhrase(string text, Transform transformPos, Color color, float timing, Vector3 offset) {
            if (string.IsNullOrEmpty(text))
                return;
            if (_showTimedDialogCoroutine != null) {
                StopCoroutine(_showTimedDialogCoroutine);
                _showTimedDialogCoroutine = null;
            }
            _showTimedDialogCoroutine = StartCoroutine(ShowTimedPhrase(new string[] { text }, color, transformPos, timing, offset));
        }
        /// <summary>
        /// Runs one frame after a pickup so the hover reset and the main cursor are applied after
        /// the item is hidden.
        /// </summary>
        private IEnumerator DelayedHide() {
            yield return null;
            CurrentlyMouseOver = null;
            Cursor.SetCursor(MainCursor, Vector2.zero, CursorMode.Auto);
        }

        private IEnumerator ShowTimedPhrase(string[] text, Color color, Transform transformToFollow, float timeToDisp, Vector3 offset, float delay = 0f, bool modal = true) {
            // The first frame is skipped before the scene is blocked and anything is shown.
            yield return null;
            if (modal) _sceneBlockingCollider.enabled = true;
            float delayEnd = Time.time + delay;
            // The delay is measured in scaled game time, so it does not run out while the menu has
            // paused the game.
            while (Time.time < delayEnd)
                yield return null;
            RectTransform canvasRect = CameraUi.GetComponentInChildren<Canvas>().GetComponent<RectTransform>();
            // Half the canvas width less half the bubble's scaled width, so the clamped bubble
            // stays on the canvas; for a 1920-wide canvas and a 400-wide bubble at scale 1 the
            // limit is 960 - 200 = 760.
            float xPositionLimit = canvasRect.sizeDelta.x / 2f - (_mainBubble.rectTransform.sizeDelta.x / 2f) * _mainBubble.rectTransform.localScale.x;
            foreach(string phrase in text){
                // Resetting the skip flag per phrase means one click skips only the current
                // phrase.
                _skipTextBubble = false;
                float elapsed = 0;
                Vector2 pos = CalculateWorldObjectScreenPosition(canvasRect, transformToFollow.position + offset);
                // The alignment is picked from the unclamped position, so a speaker off the left
                // or right edge gets text pushed toward that side.
                if (pos.x < -canvasRect.sizeDelta.x / 2f) _mainBubble.alignment = TextAnchor.MiddleLeft;
                else if (pos.x > canvasRect.sizeDelta.x / 2f) _mainBubble.alignment = TextAnchor.MiddleRight;
                else _mainBubble.alignment = TextAnchor.MiddleCenter;
                _mainBubble.rectTransform.anchoredPosition = new Vector2(Mathf.Clamp(pos.x, -xPositionLimit, xPositionLimit), pos.y);
                _mainBubble.text = phrase;
                _mainBubble.color = color;
                // One frame passes before the timer loop starts counting, so each phrase stays on
                // screen for at least one frame.
                yield return null;
                // Each frame the bubble follows the moving transform, until the display time is
                // used up or a skip is requested.
                while (elapsed < timeToDisp && !_skipTextBubble) {
                    elapsed += Time.deltaTime;
                    Vector2 worldObjectScreenPosition = CalculateWorldObjectScreenPosition(canvasRect, transformToFollow.position + offset);
                    _mainBubble.rectTransform.anchoredPosition = new Vector2(Mathf.Clamp(worldObjectScreenPosition.x, -xPositionLimit, xPositionLimit), worldObjectScreenPosition.y);
                    yield return null;
                }
            }
            _mainBubble.text = string.Empty;
            // The blocking collider is only released when no event took control in the meantime,
            // and the description panel is refreshed for whatever is under the mouse now.
            if (modal && !EventInProgress) {
                _sceneBlockingCollider.enabled = false;
                SetNameAndDescription(_currentlyMouseOver);
            }
            _showTimedDialogCoroutine = null;
        }

        public Vector2 CalculateWorldObjectScreenPosition(RectTransform canvasRect, Vector3 position) {
            // Viewport coordinates run from 0 to 1; they are mapped to canvas units measured from
            // the canvas centre, so viewport (0.75, 0.5) on a 1920 by 1080 canvas gives (480, 0).
            var objectScreenPos = Camera.main.WorldToViewportPoint(position);
            return new Vector2(objectScreenPos.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f, objectScreenPos.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f);
        }

        private void SetNameAndDescription(BaseItem item) {

            // Returns quietly while the inventory is not set up yet.
            if (GameManager.InventoryData == null) return;

            if (item) {
                GameManager.InventoryData.DescriptionItemName.text = item.Item_Name;
                // A non-empty override description takes the place of the item's normal
                // description.
                GameManager.InventoryData.DescriptionText.text = string.IsNullOrEmpty(item.Item_description_Override) ? item.Item_description : item.Item_description_Override;
            }
            else {
                GameManager.InventoryData.DescriptionItemName.text = string.Empty;
                GameManager.InventoryData.DescriptionText.text = string.Empty;
            }
        }
    }
}
