/*
 * Runs a cooking pot. Clicking it with a compatible item adds the item to _insertedItems, runs
 * that item's configured action, and then asks each receipt in list order whether the current
 * contents cook something. The first match sets _lastCookedReceipt, which later decides what a
 * soup container can take out and what Examine shows. Every insertion shakes the pot and starts a
 * colour fade on the water sprites. At most one fade runs at a time, tracked in
 * _colorizeCoroutine. ClearBoiler, OnSave and OnLoad reset, write and rebuild the same
 * contents-and-receipt state.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using UnityEngine;

namespace LostInBardo
{
    [Serializable]
    public class Boiler : ItemInteractive {
        private const string InsertedItemsKey   = "InsertedItems";
        /// <summary>
        /// Save keys read back by OnLoad, so they must stay identical between saving and loading.
        /// </summary>
        private const string CookedReceiptKey   = "CookedResceipt";

        /// <summary>
        /// Scenario played once, before the first ingredient is accepted. It is paired with
        /// _firstIngridient.
        /// </summary>
        [SerializeField] 
        private Scenario FirstIngridient;

        /// <summary>
        /// Heat level read every frame by Update. The thresholds 0.4, 2, 3, 4 and 5 switch fire
        /// rates and bubble objects.
        /// </summary>
        [Range(0.0f, 5.0f)]
        public float Boiling;
        public GameObject Water;
        public GameObject Smoke;
        public GameObject WaterBubbles;
        [SerializeField] private GameObject WaterSparkles;
        public GameObject Bubble_fx_1;
        public GameObject Bubble_fx_2;
        public GameObject Bubble_fx_3;
        public ParticleSystem FireBig;
        public ParticleSystem Fire_Sparkles;
        ParticleSystem _smokePS;
        public float timeOfBoiling;
        public float timeOfColorizing = 2.0f;

        [SerializeField]
        [HideInInspector]
        private List<BoilerReceipt> _receipts = new List<BoilerReceipt>();

        /// <summary>
        /// Per-ingredient actions, looked up by the inserted item to give something back (GetIt) or
        /// to speak a line (SayIt).
        /// </summary>
        [SerializeField] [HideInInspector] ActionContainer _actions = new ActionContainer();

        /// <summary>
        /// Colour the water fades back to, and the start colour of most fades.
        /// </summary>
        [SerializeField]
        private Color _defaultSoupColor;
        private Color _currentSoupColor;

        /// <summary>
        /// Colours looked up by Item_Id for an ingredient that completes no receipt.
        /// </summary>
        [SerializeField]
        private BoileritemColor[] _itemColors = {};
        private Coroutine       _colorizeCoroutine;

        [SerializeField]
        private ItemInteractive[]       _soupContainers = {};
        
        [SerializeField]
        private List<ItemInteractive>   _insertedItems = new List<ItemInteractive>();
        /// <summary>
        /// Receipt currently in the pot. It stays null while nothing is cooked or when the match is
        /// an IngredientsSame receipt.
        /// </summary>
        private BoilerReceipt           _lastCookedReceipt;
        private BoxWithStrings          _stringsBox;

        /// <summary>
        /// Set to false once and never set back, including by ClearBoiler.
        /// </summary>
        private bool _firstIngridient = true;

        public ReadOnlyCollection<BoilerReceipt> Receipts
        {
            get { return _receipts.AsReadOnly(); }
        }

        public void AddReceipt(BoilerReceipt receipt)
        {
            _receipts.Add(receipt);
        }

        public void ClearReceipts()
        {
            _receipts.Clear();
        }

        /// <summary>
        /// Swaps with the previous entry, raising priority. Index 0 is left unchanged.
        /// </summary>
        public void ReceiptUp(int index)
        {
            if (index > 0)
            {
                var previous = _receipts[index - 1];
                _receipts[index - 1] = _receipts[index];
                _receipts[index] = previous;
            }
        }

        /// <summary>
        /// Swaps with the next entry. The last index is left unchanged.
        /// </summary>
        public void ReceiptDown(int index)
        {
            if (index < _receipts.Count - 1)
            {
                var next = _receipts[index + 1];
                _receipts[index + 1] = _receipts[index];
                _receipts[index] = next;
            }
        }

        public void DeleteReceipt(BoilerReceipt receipt)
        {
            _receipts.Remove(receipt);
        }

        public void EditorDraw() {
            _actions.Draw();
        }

        /// <summary>
        /// Entry point when the player uses an item on the pot. A null item is passed on unchanged.
        /// </summary>
        public override void Interact(ItemInteractive item) {
            OnBoilerClicked(item);
        }

        /// <summary>
        /// Caches components used later. Update relies on _smokePS being set here.
        /// </summary>
        private void Awake() {
            _smokePS    = Smoke.GetComponent<ParticleSystem>();
            _stringsBox = GetComponent<BoxWithStrings>();
        }

        /// <summary>
        /// Empties the pot. The fade starts from the current colour rather than the default, so a
        /// clear during a tint blends back smoothly over one second without reversing.
        /// </summary>
        public void ClearBoiler()
        {
            _insertedItems.Clear();
            _lastCookedReceipt = null;

            if (_colorizeCoroutine != null)
            {
                StopCoroutine(_colorizeCoroutine);
            }
            _colorizeCoroutine = StartCoroutine(ColorizeSoupFromItem(_currentSoupColor, _defaultSoupColor, 1, false));
            
            // Restarts each receipt's phrase sequence, so cooking it again repeats its first line.
            foreach (var receipt in _receipts)
            {
                receipt.ClearPhraseNum();
            }

            ExamineStringBox            = DefaultExamineStringBox;
            Item_description_Override   = String.Empty;
        }

        /// <summary>
        /// Three outcomes: a compatible ingredient goes in, a soup container takes from the cooked
        /// soup, and anything else gets the "CantTakeIt" line.
        /// </summary>
        private void OnBoilerClicked(ItemInteractive itemProp) {
             if (_compatibleItems.Any(item => item == itemProp)) {
                BoilerReceipt cookedReciept = null;

                // The first ingredient is deferred: the scenario plays, and its callback re-enters
                // this method with the same item. By then the flag is false, so the item is
                // inserted normally.
                if (_firstIngridient && itemProp != null) {                    
                    _firstIngridient = false;
                    FirstIngridient.Execute( ()=> OnBoilerClicked(itemProp));
                    return;
                }

                if (itemProp != null) 
                {
                    _insertedItems.Add(itemProp);

                    // If an action gives an item, that item is offered to the player. Otherwise,
                    // as when no action exists, the held item is just removed from the hand.
                    var action = _actions.GetAction(itemProp);
                    if (action != null) 
                    {
                        if (action.GetIt != null) 
                        {
                            TryToStoreItem(action.GetIt);
                        }
                        else 
                        {
                            GameManager.InterfaceManager.RemoveItemFromHand(false);
                        }

                        if (action.SayIt != string.Empty) 
                        {
                            GameManager.InterfaceManager.ShowMainCharacterPhrase(Localisation.GetString(action.SayIt), 0.0f);
                        }
                    }
                    else
                    {
                        GameManager.InterfaceManager.RemoveItemFromHand(false);
                    }

                    // Checks the whole contents against receipts in list order, stopping at the
                    // first match.
                    foreach (var reciept in _receipts) {
                        if (reciept.CanCook(_insertedItems)) {
                            cookedReciept = reciept;
                            break;
                        }
                    }

                    if (cookedReciept != null) {
                        // Each successful cook speaks the receipt's next phrase until its list
                        // runs out.
                        var characterPhraseId = cookedReciept.GetCharacterPhraseId();
                        if (characterPhraseId != string.Empty) {
                            GameManager.InterfaceManager.ShowMainCharacterPhrase(Localisation.GetString(characterPhraseId), 1.0f);
                        }
                        GameManager.SoundDispatcher.PlaySound("Kitchen_EatReady", null);

                        // Setting the same receipt again is skipped, so repeated matches do not
                        // reapply the description override.
                        if (_lastCookedReceipt != cookedReciept)
                        {
                            SetCookedReceipt(cookedReciept);
                        }
                    }
                    
                    // An IngredientsSame match still plays the ready phrase and sound, but the pot
                    // is treated as not ready: the receipt is dropped and the description override
                    // is replaced.
                    if (cookedReciept == null || cookedReciept.Type == ReceiptTypes.IngredientsSame) {
                        _lastCookedReceipt          = null;
                        ExamineStringBox            = "SomethingNotReadyExamine";
                        Item_description_Override  = _stringsBox.GetNextString("SomethingNotReady");
                    }
                }
                
                // Runs even when itemProp is null. In that case only the shake happens, because
                // BoilerBump returns before colouring.
                BoilerBump(itemProp, cookedReciept);
                StartCoroutine(Bulk());
            }
            else if (_soupContainers.Any(item => item == itemProp))
            {
                // What a container receives depends on the cooked receipt's own action table,
                // keyed by the container item.
                if (_lastCookedReceipt != null) {

                    var action = _lastCookedReceipt.GetAction(itemProp);

                    if (action != null) {
                        if (action.GetIt != null) {
                            GameManager.SoundDispatcher.PlaySound("PourLiquid", null);
                            TryToStoreItem(action.GetIt);
                        }

                        if (action.SayIt != string.Empty) {
                            GameManager.InterfaceManager.ShowMainCharacterPhrase(Localisation.GetString(action.SayIt), 0.0f);
                        }
                    }
                } else {
                    // With nothing cooked, the container's own "CantGetFromBoiler" line is
                    // preferred over the pot's generic one.
                    var itemStrings = itemProp.GetComponent<BoxWithStrings>();
                    if (itemStrings != null) {
                        GameManager.InterfaceManager.ShowMainCharacterPhrase(itemStrings.GetNextString("CantGetFromBoiler"), 0.0f);
                    } else {
                        GameManager.InterfaceManager.ShowMainCharacterPhrase(_stringsBox.GetNextString("CantTakeIt"), 0.0f);
                    }
                }
            }
            else
            {
                GameManager.InterfaceManager.ShowMainCharacterPhrase(_stringsBox.GetNextString("CantTakeIt"), 0.0f);
            }
        }

        /// <summary>
        /// A receipt with an empty DescriptionString keeps whatever description override is already
        /// set.
        /// </summary>
        private void SetCookedReceipt(BoilerReceipt cookedreciept) {
            _lastCookedReceipt = cookedreciept;
               
            if (cookedreciept.DescriptionString != string.Empty) {
                Item_description_Override = Localisation.GetString(cookedreciept.DescriptionString);
            }
        }

        /// <summary>
        /// A cooked receipt's localised examine line replaces the default examine. An empty result
        /// falls back to base behaviour.
        /// </summary>
        public override void Examine() 
        {
            var examineString = string.Empty;
            if (_lastCookedReceipt != null) 
            {
                examineString = Localisation.GetString(_lastCookedReceipt.ExamineString);
            }
            
            if (examineString != string.Empty) 
            {
                GameManager.InterfaceManager.ShowMainCharacterPhrase (examineString, 0.0f);
            } 
            else 
            {
                base.Examine();
            }
        }

        /// <summary>
        /// Sound plus a 1.5-second sparkle burst for each insertion.
        /// </summary>
        IEnumerator Bulk(){
            GameManager.SoundDispatcher.PlaySound("Kitchen_ItemToBoiler", null);
            WaterSparkles.SetActive(true);
            yield return new WaitForSeconds(1.5f);
            WaterSparkles.SetActive(false);
        }

        public void ShakeBoiler()
        {
            // Random sideways push between -0.4 and 0.4 with a fixed downward push of 1.5.
            gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2 (UnityEngine.Random.Range (-0.4f, 0.4f), -1.5f);
        }

        /// <summary>
        /// The colour comes from the receipt first, then from the ingredient's entry in
        /// _itemColors, and stays black if that item has no entry. For example, an item with no
        /// receipt match and no colour entry fades to black and back.
        /// </summary>
        void BoilerBump(ItemInteractive item, BoilerReceipt receipt) {
            ShakeBoiler();

            Color newColor = Color.black;

            if (receipt != null)
            {
                newColor = receipt.SoupColor;
            } 
            else if (item != null) 
            {
                int index = Array.FindIndex(_itemColors, predefinedColor => predefinedColor.Item.Item_Id == item.Item_Id);
                
                if (index >= 0)
                {
                    newColor = _itemColors[index].Color;
                }
            } 
            else 
            {
                return;
            }

            if (_colorizeCoroutine != null)
            {
                StopCoroutine(_colorizeCoroutine);
            }

            // A fade with no receipt reverses back to the default colour after a pause. A receipt
            // colour stays.
            _colorizeCoroutine = StartCoroutine(ColorizeSoupFromItem(_defaultSoupColor, newColor, timeOfColorizing, receipt == null));
        }

        private void Update() {
            ///Update of boiler
            ///  Update of fire
            if (Boiling >= 0.4f) {
                Fire_Sparkles.emissionRate = 1f;
                FireBig.emissionRate       = 30f;
                _smokePS.emissionRate      = 20f * Boiling;

                // Tints smoke with the default soup colour while keeping the smoke's current
                // alpha.
                _smokePS.startColor = new Vector4(_defaultSoupColor.r, _defaultSoupColor.g, _defaultSoupColor.b, _smokePS.startColor.a);
            } else {
                var mainParticle        = Smoke.GetComponent<ParticleSystem>();
                mainParticle.emissionRate   = 0.4f;
            }

            if (Boiling >= 2) {
                Fire_Sparkles.emissionRate = 2f;
                FireBig.emissionRate       = 60f;

                WaterBubbles.SetActive(true);
            } else {
                WaterBubbles.SetActive(false);
            }


            if (Boiling >= 3) {
                Fire_Sparkles.emissionRate = 3f;
                FireBig.emissionRate       = 100f;
                Bubble_fx_1.SetActive(true);
            } else {
                Bubble_fx_1.SetActive(false);
            }

            if (Boiling >= 4) {
                Fire_Sparkles.emissionRate = 4f;
                FireBig.emissionRate       = 150f;
                Bubble_fx_2.SetActive(true);
            } else {
                Bubble_fx_2.SetActive(false);
            }
            if (Boiling >= 5) {
                Fire_Sparkles.emissionRate = 5f;
                FireBig.emissionRate       = 200f;
                Bubble_fx_3.SetActive(true);
            } else {
                Bubble_fx_3.SetActive(false);
            }
        }

        /// <summary>
        /// Fades to toColor, holds for 0.5 s, and optionally fades back to default. It then clears
        /// the handle so callers know no fade is running.
        /// </summary>
        IEnumerator ColorizeSoupFromItem(Color fromColor, Color toColor, float time, bool reverse) 
        {
            yield return StartCoroutine(ColorizeSoupToColor(fromColor, toColor, time));
            yield return new WaitForSeconds(0.5f);
            if (reverse) 
            {
                yield return StartCoroutine (ColorizeSoupToColor (toColor, _defaultSoupColor, time));
            }
            _colorizeCoroutine = null;
        }

        IEnumerator ColorizeSoupToColor(Color fromColor, Color toColor, float time) 
        {
            var timer = 0.0f;
            // Lerp fraction is timer / time. With time 2, a frame at timer 1 paints the halfway
            // colour on the water, the bubble particles and the three bubble sprites.
            while (timer <= time ) {
                _currentSoupColor = Color.Lerp(fromColor, toColor, timer / time);
                Water.GetComponent<SpriteRenderer>().color                  = _currentSoupColor;
                WaterBubbles.GetComponent<ParticleSystem>().startColor      = _currentSoupColor;
                Bubble_fx_1.GetComponent<SpriteRenderer>().color            = _currentSoupColor;
                Bubble_fx_2.GetComponent<SpriteRenderer>().color            = _currentSoupColor;
                Bubble_fx_3.GetComponent<SpriteRenderer>().color            = _currentSoupColor;
                timer                                                      += Time.deltaTime;
                yield return null;
            }
        }

        public override SaveValues OnSave()
        {
            var result = new SaveValues(this.gameObject.name);

            // Ids are joined with a trailing comma, for example "a,b,". Null entries are skipped.
            var itemsIds = new StringBuilder();
            for (var i = 0; i < _insertedItems.Count; i++)
            {
                var item = _insertedItems[i];

                if (item != null)
                {
                    itemsIds.Append(item.Item_Id);
                    itemsIds.Append(',');
                }
            }
            result.AddString(InsertedItemsKey, itemsIds.ToString());

            // The receipt is stored by Name, so OnLoad can find it only if a receipt with that
            // exact Name is still in _receipts.
            result.AddString(CookedReceiptKey, _lastCookedReceipt != null ? _lastCookedReceipt.Name : String.Empty);

            return result;
        }

        public override void OnLoad(SaveValues values)
        {
            // Contents are cleared before validation, so a save missing either key leaves an empty
            // pot.
            _insertedItems.Clear();
            if (!values.Strings.ContainsKey(InsertedItemsKey) || !values.Strings.ContainsKey(CookedReceiptKey))
            {
                Debug.LogError("Boiler save is corrupted");
                return;
            }

            // RemoveEmptyEntries drops the empty piece left by the trailing comma. An id with no
            // match in inventory data adds null, which OnSave later skips.
            foreach (string itemId in values.Strings[InsertedItemsKey].Split(new [] {','}, StringSplitOptions.RemoveEmptyEntries))
            {
                _insertedItems.Add(GameManager.InventoryData.Items.Find(item => item.Item_Id == itemId));
            }

            var cookedReceipt = _receipts.Find(r => r.Name == values.Strings[CookedReceiptKey]);
            if (cookedReceipt != null)
            {
                SetCookedReceipt(cookedReceipt);
                // The restored receipt colour fades in without reversing, so the loaded soup keeps
                // its tint.
                _colorizeCoroutine = StartCoroutine (ColorizeSoupFromItem(_defaultSoupColor, cookedReceipt.SoupColor, timeOfColorizing, false));
            }
        } 
    }   
}
