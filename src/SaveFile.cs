/*
 * Holds one save slot: version, name, date, per-scene object states keyed by scene name, inventory
 * cells, and where the player was left. A fresh save starts with one inventory cell holding
 * "01_Kit_DemoNote". The copy constructor gives the scene states their own lists and SaveValues
 * copies, so edits to the copy's scene states leave the source unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LostInBardo
{
	public class SaveFile
	{
		#region Public Variables

		public VersionInfo							Version;
		public string								Name;
		public DateTime								Date;
		public Dictionary<string, List<SaveValues>>	Scenes;
		public List<InventoryCellData>				Inventory;
		public string								LastScene;
		public Vector3								LastPosition;
		public Vector3								LastScale;
		public string								PlayerAnimatorStateHash;

		#endregion

		public SaveFile ()
		{
			Scenes = new Dictionary<string, List<SaveValues>> ();

			Inventory = new List<InventoryCellData> { new InventoryCellData { Item = "01_Kit_DemoNote" } };

			PlayerAnimatorStateHash = string.Empty;
		}

		public SaveFile (SaveFile saveFile)
		{
			Scenes = new Dictionary<string, List<SaveValues>> ();

			Inventory = new List<InventoryCellData> { new InventoryCellData { Item = "01_Kit_DemoNote" } };

			PlayerAnimatorStateHash = string.Empty;

			Version = saveFile.Version;
			Name = saveFile.Name;
			Date = saveFile.Date;

			LastScene = saveFile.LastScene;
			LastPosition = saveFile.LastPosition;
			LastScale = saveFile.LastScale;
			
			PlayerAnimatorStateHash = saveFile.PlayerAnimatorStateHash;

			Scenes = new Dictionary<string, List<SaveValues>> ();
			foreach (KeyValuePair<string, List<SaveValues>> pair in saveFile.Scenes)
			{
				var list = new List<SaveValues> ();
				foreach (SaveValues values in pair.Value)
				{
					list.Add (new SaveValues (values));
				}
				Scenes[pair.Key] = list;
			}

			// Replaces the default one-cell inventory with a new list filled from the source's
			// cells.
			Inventory = new List<InventoryCellData> (saveFile.Inventory);
		}
	}
}
