/*
 * Loads localisation tables from the Config/Generated resources for one locale into a key-to-text
 * map and a category-to-keys map, and loads lazily on the first lookup. Each line reads
 * key;text;text, with the text column chosen by the locale's value.
 */
namespace LostInBardo
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	[ExecuteInEditMode]
	public static class Localisation
	{
		private static bool _inited;
		private static readonly Dictionary<string, string> LocData = new Dictionary<string, string>();
		private static readonly Dictionary<string, List<string>> LocCategoriesData = new Dictionary<string, List<string>>();

		public static Locale CurrentLocale { get; private set; }

		public static void Init()
		{
			var locale = (Locale)Enum.Parse(typeof(Locale), PlayerPrefs.GetString("locale", Locale.Eng.ToString()), false);
			InitWithLocale(locale);
		}

		public static void InitWithLocale(Locale locale)
		{
			LocData.Clear();
			LocCategoriesData.Clear();
			CurrentLocale = locale;
			PlayerPrefs.SetString("locale", CurrentLocale.ToString());

			var assets = Resources.LoadAll("Config/Generated");
			if (assets.Length <= 0) {
				Debug.LogError("Couldn't load localisation");
				return;
			}

			foreach (TextAsset asset in assets) {
				// The category is the second dot-separated part of the asset name, so "Loc.Items"
				// gives "Items"; each category may appear in only one asset, since Add rejects
				// repeats.
				var category = asset.name.Split('.')[1];
				LocCategoriesData.Add(category, new List<string>());

				foreach (var line in asset.text.Split('\n', '\r')) {
					if (string.IsNullOrEmpty(line) || line.StartsWith("//")) {
						continue;
					}

					var columns = line.Split(';');
					// The first occurrence of a key wins; later duplicates, even in other assets,
					// are skipped and not listed in their category.
					if (LocData.ContainsKey(columns[0])) {
						continue;
					}

					// A locale with value 1 reads column 2; a line with fewer columns falls back
					// to its last column.
					var column = (int)CurrentLocale + 1;
					if (columns.Length < column + 1) {
						column = columns.Length - 1;
					}

					LocData.Add(columns[0], columns[column]);
					LocCategoriesData[category].Add(columns[0]);
				}
			}

			_inited = true;
		}

		public static string GetString(string key)
		{
			if (!_inited) {
				Init();
			}

			if (string.IsNullOrEmpty(key)) {
				// Null becomes empty because Dictionary lookups reject null keys; unknown keys
				// also give an empty string.
				key = string.Empty;
			}

			return LocData.ContainsKey(key) ? LocData[key] : string.Empty;
		}

		public static IEnumerable<string> GetKeys()
		{
			if (!_inited) {
				Init();
			}

			return LocData.Keys;
		}

		public static Dictionary<string, List<string>> GetCategories()
		{
			if (!_inited) {
				Init();
			}

			return LocCategoriesData;
		}
	}
}
