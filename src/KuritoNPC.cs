/*
 * Runs an NPC that answers specific held items with scenarios and grows an egg after it is given
 * wheat. Giving Wheat while WaitingForWheats runs PlaceWheat and then PlantEgg, which spawns the
 * egg under EggLocator and switches the examine strings. Update notices when the egg is
 * deactivated, destroys it and waits for wheat again. Peppered wheat swaps in the dragon strings
 * until its scenario ends. Whether an active egg exists is saved and rebuilt on load.
 */
namespace LostInBardo
{
	using System;
	using UnityEngine;

	public class KuritoNPC : ItemInteractive
	{
		[SerializeField]
		private ItemInteractive Wheat;

		[SerializeField]
		private ItemInteractive PepperedWheat;

		[SerializeField]
		private ItemInteractive Pepper;

		[SerializeField]
		private ItemInteractive EmptyBottle;

		[SerializeField]
		private ItemInteractive BottleWine;

		[SerializeField]
		private ItemInteractive Plate;

		[SerializeField]
		private Scenario PlaceWheat;

		[SerializeField]
		private Scenario PlacePepperedWheat;

		[SerializeField]
		private Scenario GivePepper;

		[SerializeField]
		private Scenario GivePlate;

		[SerializeField]
		private Scenario GivePlateYesEgg;

		[SerializeField]
		private Scenario GiveBottleWine;

		[SerializeField]
		private Scenario GiveEmptyBottle;

		[SerializeField]
		private GameObject EggPrefab;

		[SerializeField]
		private Transform EggLocator;

		[SerializeField]
		private String _noEggStringBox = "SaySomethingAboutItem";

		[SerializeField]
		private String _withEggStringBox = "ChickWithEgg";

		[SerializeField]
		private String _dragonExamine = "DragonExamine";

		[SerializeField]
		private String _dragonDescription = "DragonDescription";

		private BoxWithStrings _strings;

		public bool WaitingForWheats = true;
		public bool Agonizing;
		public bool RunAway;
		private GameObject _egg;
		private Animator _animator;

		public Scenario OnEggClick;
		public Scenario OnNoEggClick;


		private void OnPepperedWheatScenarioFinished()
		{
			// Drops the override back to the plain description and picks the examine box by
			// whether an egg exists.
			this.Item_description_Override = this.Item_description;
			if (this._egg != null) {
				ExamineStringBox = this._withEggStringBox;
			}
			else {
				ExamineStringBox = this._noEggStringBox;
			}
		}

		public override void Interact(ItemInteractive item)
		{
			// Branch order matters: Wheat and Plate are tested against WaitingForWheats, so Wheat
			// given while an egg exists ends up in base.Interact.
			if (this.WaitingForWheats && item == this.Wheat) {
				GameManager.InterfaceManager.RemoveItemFromHand(false);
				PlaceWheat.Execute(PlantEgg);
			}
			else if (item == PepperedWheat) {
				GameManager.InterfaceManager.RemoveItemFromHand(false);
				ExamineStringBox = _dragonExamine;
				Item_description_Override = _strings.GetNextString(_dragonDescription);
				PlacePepperedWheat.Execute(OnPepperedWheatScenarioFinished);
			}
			else if (item == Pepper) {
				GivePepper.Execute();
			}
			else if (item == EmptyBottle) {
				GiveEmptyBottle.Execute();
			}
			else if (item == BottleWine) {
				GiveBottleWine.Execute();
			}
			else if (this.WaitingForWheats && item == this.Plate) {
				GivePlate.Execute();
			}
			else if (!this.WaitingForWheats && item == this.Plate) {
				GivePlateYesEgg.Execute();
			}
			else if (item != null) {
				base.Interact(item);
			}
			//If no item give by player then look for return dialog.
			else {
				if (WaitingForWheats) {
					OnNoEggClick.Execute();
				}
				else {
					OnEggClick.Execute();
				}
			}
		}

		public void EggColliderEnable()
		{
			if (this._egg != null) {
				this._egg.GetComponent<Collider2D>().enabled = true;
			}
		}

		public void EggColliderDisable()
		{
			if (this._egg != null) {
				this._egg.GetComponent<Collider2D>().enabled = false;
			}
		}

		private void PlantEgg()
		{
			this.WaitingForWheats = false;
			this._egg = Instantiate(EggPrefab, EggLocator.position, Quaternion.identity);
			this._egg.transform.SetParent(this.EggLocator);
			this._egg.layer = 21;
			// The collider stays off until EggColliderEnable is called, so the fresh egg cannot be
			// clicked.
			this.EggColliderDisable();
			_animator.SetBool("EggPlanted", true);
			ExamineStringBox = _withEggStringBox;
		}

		private void Awake()
		{
			this._animator = GetComponent<Animator>();
			this._strings = GetComponent<BoxWithStrings>();
		}

		private void Update()
		{
			// An egg deactivated elsewhere ends the egg cycle: the NPC accepts wheat again, and
			// the examine box returns to the no-egg strings.
			if (this._egg != null && this._egg.activeSelf == false) {
				this.WaitingForWheats = true;
				this._animator.SetBool("EggPlanted", false);
				Destroy(this._egg);
				ExamineStringBox = _noEggStringBox;
			}
		}

		#region save load
		public override SaveValues OnSave()
		{
			var values = base.OnSave();
			// Only an egg that exists and is still active counts as present.
			values.AddBool("egg", this._egg != null && this._egg.activeSelf);

			return values;
		}

		public override void OnLoad(SaveValues values)
		{
			base.OnLoad(values);

			// PlantEgg rebuilds the egg directly, without the PlaceWheat scenario, and uses the
			// _animator cached in Awake.
			if (values.Bools["egg"]) {
				this.PlantEgg();
			}
		}
		#endregion
	}
}
