/*
 * A clickable scene item that can be taken into the inventory or combined with the item in hand. A
 * left click while the interface is free calls Interact. With something in hand, it looks for a
 * catalogued item whose two parents are the hand item and this one, and TryToStoreItem puts that
 * result into the inventory or the hand. With an empty hand, a takable item says its taken line
 * and moves to the inventory. The item count and collider state are saved alongside the base
 * values.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LostInBardo
{     
    [RequireComponent(typeof(Collider2D))]
    public class ItemInteractive : BaseItem
    {
        public Sprite InventoryItemSprite;
        public float OnTakenPhraseDelay;
        public RecieptParents Parents;
        public int HowMany = 1;
        /// <summary>
        /// Largest stack one inventory cell accepts for this item; PutItemToInventory and
        /// CellClicked both check it.
        /// </summary>
        public int TakeMax = 3;

        public List<ItemInteractive> _compatibleItems = new List<ItemInteractive>();

        public event System.Action<ItemInteractive> ItemClicked;

        /// <summary>
        /// Only the first matching recipe is used; without one, the main character says a refusal
        /// line if the interface manager carries a BoxWithStrings.
        /// </summary>
        public virtual void Interact(ItemInteractive inHandItem)
        {
            if (inHandItem != null)
            {
                var composed = false;
                foreach (var itm in GameManager.InventoryData.Items)
                {
                    composed = itm.IsCookedFromItems(inHandItem, this);
                    if (composed)
                    {
                        TryToStoreItem(itm);
                        break;
                    }
                }
                if (!composed)
                {
                    var deniedPhrases = GameManager.InterfaceManager.GetComponent<BoxWithStrings>();
                    if (deniedPhrases != null)
                        GameManager.InterfaceManager.ShowMainCharacterPhrase(deniedPhrases.GetNextString("I_Cant_Do_It"));
                }
            }
            else if (Item_Interactive_Take)
            {
                var strings = GetComponent<BoxWithStrings>();
                if (strings)
                    GameManager.InterfaceManager.ShowMainCharacterPhrase(strings.GetNextString("OnTaken"), OnTakenPhraseDelay);

                GameManager.InterfaceManager.MoveToInventory(this);
            }
        }

        /// <summary>
        /// With more than one item in hand, or with a result stack already in the inventory, the
        /// result is added to the inventory. Only on success do the receipt animation and the hand
        /// removal follow. Otherwise the hand is given one result item directly.
        /// </summary>
        public void TryToStoreItem(ItemInteractive someItem)
        {
            if (GameManager.InterfaceManager.CurrentlyDraggedCount > 1 || GameManager.InventoryData.InventoryContainsItem(someItem))
            {
                if (GameManager.InventoryData.PutItemToInventory(someItem.Item_Id, true) == PutToInventoryResult.Success)
                {
                    GameManager.InterfaceManager.AnimateReceiptDone();
                    GameManager.InterfaceManager.RemoveItemFromHand(false);
                }
            }
            else
            {
                GameManager.InterfaceManager.AddItemInHand(someItem, 1);
                GameManager.InterfaceManager.AnimateReceiptDone();
            }
        }

        /// <summary>
        /// Order-independent: a recipe with parents A and B matches both (A, B) and (B, A).
        /// </summary>
        public bool IsCookedFromItems(ItemInteractive a, ItemInteractive b)
        {
            return Parents.Mother == a && Parents.Father == b || Parents.Mother == b && Parents.Father == a;
        }

        /// <summary>
        /// Does nothing while the interface is busy or the main menu is open; otherwise the base
        /// handler runs after the click check.
        /// </summary>
        protected override void OnMouseOver()
        {
            if (GameManager.InterfaceManager.IsBusy) return;
            if (GameManager.InterfaceManager.MainMenu) return;
            if (Input.GetMouseButtonDown(0))
                Interact(GameManager.InterfaceManager.CurrentlyDragged);
            base.OnMouseOver();
        }

        /// <summary>
        /// The keys HowMany and Collider written here are the ones OnLoad reads back, so the two
        /// methods must use the same keys.
        /// </summary>
        public override SaveValues OnSave()
        {
            var baseValues = base.OnSave();
            baseValues.AddInt("HowMany", HowMany);
            baseValues.AddBool("Collider", GetComponent<Collider2D>().enabled);
            return baseValues;
        }

        public override void OnLoad(SaveValues values)
        {
            base.OnLoad(values);
            HowMany = values.Integers["HowMany"];
            GetComponent<Collider2D>().enabled = values.Bools["Collider"];
        }
    }
}
