/*
 * Keeps every save as a SaveFile in memory, keyed by save name, and moves it between the running
 * scene and PlayerPrefs. Save gathers the player's transform, animator state, inventory and each
 * scene Saveable's values into a SaveFile. When asked to write, it starts a coroutine that turns
 * the save into JSON over several frames, stores it under a prefixed key and records that key in a
 * pipe-joined list. Awake reads that list back at startup and skips saves from older builds, so it
 * must run before any save or load. Load switches to the saved scene and places the player, and
 * LoadCurrentScene applies stored object values to the active scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NiceJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

namespace LostInBardo
{
    public class SaveSystem : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and holds the last instance to wake.
        /// </summary>
        public static SaveSystem Instance;

        public const string AutosaveKey = "autosave";
        /// <summary>
        /// Separates both the three version numbers and the keys in the saves list, so a save name
        /// containing it would be split apart when Awake reads the list back.
        /// </summary>
        private const char ListSplit = '|';
        /// <summary>
        /// PlayerPrefs key for the list of stored save keys, each key being SavePrefixKey followed
        /// by the save name.
        /// </summary>
        private const string Saveslist = "saves";
        /// <summary>
        /// PlayerPrefs key for the moment a new game began, written in the invariant culture so
        /// Awake can parse it under any locale.
        /// </summary>
        private const string NewGameStartKey = "NewGameStarted";
        private const string CurrentSaveKey = "CurrentSave";
        private const string SavePrefixKey = "savefile_";

        private const string SaveNameKey = "saveName";
        private const string SaveDateKey = "date";
        private const string NameKey = "name";
        /// <summary>
        /// Reused in the JSON for the top-level list of scenes, for the value in each name/data
        /// pair and for the item count in inventory entries.
        /// </summary>
        private const string DataKey = "data";
        private const string MetaKey = "meta";
        private const string SceneNameKey = "sceneName";
        private const string SceneItemsDataKey = "sceneItemData";
        private const string InventoryDataKey = "inventoryData";

        private const string LastSceneKey = "lastScene";
        private const string LastPosKey = "lastPos";
        private const string LastScaleKey = "lastScale";
        private const string PlayerAnimatorStateKey = "playerAnimatorState";

        private const string EnabledKey = "enabled";
        private const string PosKey = "pos";
        private const string ScaleKey = "scale";
        private const string RotKey = "rot";


        private const string IntsKey = "ints";
        private const string BoolsKey = "bools";
        private const string StrsKey = "strs";

        private const string VersionKey = "version";

        /// <summary>
        /// The getter returns null when no autosave entry exists, and the setter adds or replaces
        /// the entry. Awake always adds one, so after startup the getter finds it.
        /// </summary>
        public SaveFile Autosave
        {
            get => _saveList.ContainsKey(AutosaveKey) ? _saveList[AutosaveKey] : null;
            set
            {
                if (!_saveList.ContainsKey(AutosaveKey))
                    _saveList.Add(AutosaveKey, value);
                else
                    _saveList[AutosaveKey] = value;
            }
        }

        /// <summary>
        /// Picks the newest save that is no older than the new-game start and, when a current save
        /// is set, no older than that save. Example: with a new game at 10:00, a current save at
        /// 10:20 and saves at 09:50, 10:20 and 10:30, the result is the 10:30 save. When nothing
        /// qualifies, the default pair's Value makes the result null.
        /// </summary>
        public SaveFile LatestSave => _saveList.Where(pair => pair.Value.Date >= _newGameDate && (_currentSave == null || pair.Value.Date >= _currentSave.Date)).OrderByDescending(pair => pair.Value.Date)
            .FirstOrDefault().Value;

        /// <summary>
        /// Keyed by save name, with the autosave under AutosaveKey.
        /// </summary>
        private readonly Dictionary<string, SaveFile> _saveList = new Dictionary<string, SaveFile>();
        /// <summary>
        /// Lower bound on save dates for LatestSave, moved forward by DeleteAutosave.
        /// </summary>
        private DateTime _newGameDate;
        /// <summary>
        /// The last save made by Save, or the one Awake picks from the CurrentSave preference.
        /// LatestSave also uses it as a lower bound.
        /// </summary>
        private SaveFile _currentSave;
        /// <summary>
        /// Loaded in Awake. Its version is written into each file, and files from older builds are
        /// skipped when loading.
        /// </summary>
        private VersionInfo _versionInfo;

        /// <summary>
        /// Returns a new list, so callers can change it without touching the dictionary.
        /// </summary>
        public List<SaveFile> GetSavesList() => _saveList.Values.ToList();

        public void DeleteAutosave()
        {
            // Replaces the autosave rather than clearing it, and moving the new-game date to now
            // keeps every earlier save out of LatestSave. The copy stored in PlayerPrefs stays as
            // it is until the next written save.
            _saveList[AutosaveKey] = new SaveFile();
            _newGameDate = DateTime.Now;
            PlayerPrefs.SetString(NewGameStartKey,
                _newGameDate.ToString(CultureInfo.InvariantCulture));
        }


        public void Save(bool writeSaveFile, string saveName = null, Action callback = null)
        {
            // A null name means the autosave.
            saveName = saveName ?? AutosaveKey;
            if (!_saveList.ContainsKey(saveName))
                _saveList.Add(saveName, new SaveFile());

            // A named save starts as a copy of the autosave, so scenes visited earlier carry over
            // and only the active scene's entry is taken fresh below. Anything stored earlier
            // under that name is discarded.
            if (saveName != AutosaveKey)
                _saveList[saveName] = new SaveFile(Autosave);

            var save = _saveList[saveName];

            var currentSceneName = SceneManager.GetActiveScene().name;
            save.Date = DateTime.Now;
            save.Name = saveName;
            save.LastScene = currentSceneName;
            save.LastPosition = GameManager.PlayerController.transform.position;
            save.LastScale = GameManager.PlayerController.transform.localScale;

            // Stores the full path hash of the animator's base layer as text. Load parses it back
            // and falls back to idle when it is zero or cannot be parsed.
            save.PlayerAnimatorStateHash = GameManager.PlayerController.Animator.GetCurrentAnimatorStateInfo(0)
                .fullPathHash.ToString();
            // FindObjectsOfTypeAll also returns inactive objects and assets; an empty scene name
            // marks an object outside any loaded scene, so it is dropped. A null result from
            // OnSave also leaves the object out. Transform values are local, which matches how
            // LoadCurrentScene applies them again.
            var objectsInScene = Resources.FindObjectsOfTypeAll<Saveable>()
                .Select(saveableObject =>
                {
                    if (saveableObject == null || string.IsNullOrEmpty(saveableObject.gameObject.scene.name))
                        return null;
                    var saveValues = saveableObject.OnSave();
                    if (saveValues != null)
                    {
                        saveValues.Enabled = saveableObject.gameObject.activeSelf;
                        saveValues.Position = saveableObject.gameObject.transform.localPosition;
                        saveValues.Rotation = saveableObject.gameObject.transform.localRotation;
                        saveValues.Scale = saveableObject.gameObject.transform.localScale;
                    }

                    return saveValues;
                }).Where(saveValues => saveValues != null).ToList();

            if (!save.Scenes.ContainsKey(currentSceneName))
                save.Scenes.Add(currentSceneName, null);

            // The inventory is rebuilt on every save, and each cell is stored one lower than its
            // CellNumber, so cell 3 becomes 2.
            save.Inventory.Clear();
            foreach (var inventoryContent in GameManager.InventoryData.GetInventoryContents())
                save.Inventory.Add(new InventoryCellData
                {
                    Cell = inventoryContent.CellNumber - 1,
                    Item = inventoryContent.ItemId,
                    Count = inventoryContent.Count
                });

            // Replaces the active scene's whole list, so a ModifyAutoSave entry for this scene
            // survives only if its object is captured again here.
            save.Scenes[currentSceneName] = objectsInScene;

            // Makes this save the lower bound for LatestSave.
            _currentSave = save;

            if (writeSaveFile)
            {
                // Stops any write still running from an earlier call; that write never reaches
                // PlayerPrefs and its callback is never invoked.
                StopAllCoroutines();
                StartCoroutine(SerializeAndWrite(saveName, save, callback));
            }
            else
            {
                // Without a write the save exists only in memory, and the callback runs at once.
                callback?.Invoke();
            }
        }

        public void Load(string saveName)
        {
            // A null, empty or unknown name logs an error and does nothing.
            if (string.IsNullOrEmpty(saveName) || !_saveList.ContainsKey(saveName))
            {
                Debug.LogError("[SaveSystem] Invalid save name");
                return;
            }

            // A save with no scene entries is ignored without any message.
            if (_saveList[saveName].Scenes.Count > 0)
                Load(_saveList[saveName]);
        }

        public void Load(SaveFile save)
        {
            // The player's transform and animator state are set in the callback SwitchLevel
            // receives. Object values are applied separately by LoadCurrentScene.
            GameManager.SceneSwitcher.SwitchLevel(save.LastScene, save.Name, true, () =>
            {
                GameManager.PlayerController.transform.position = save.LastPosition;
                GameManager.PlayerController.transform.localScale = save.LastScale;
                // A failed parse leaves 0, which falls back to the idle state just as a stored 0
                // does.
                int.TryParse(save.PlayerAnimatorStateHash, out var playerAnimatorStateHash);
                if (playerAnimatorStateHash != 0)
                    GameManager.PlayerController.PlayState(playerAnimatorStateHash);
                else
                    GameManager.PlayerController.PlayIdle();
            });
        }

        public void LoadCurrentScene(string saveName = null)
        {
            var scene = SceneManager.GetActiveScene();
            var sceneName = scene.name;
            saveName = saveName ?? AutosaveKey;
            // The indexer throws for an unknown save name, unlike Load, which checks first.
            var save = _saveList[saveName];
            // The inventory is restored before the scene check, so it applies even when the save
            // holds nothing for this scene.
            GameManager.InventoryData.LoadInventory(save.Inventory);
            if (!save.Scenes.ContainsKey(sceneName))
            {
                Debug.LogWarning($"Savefile \"{saveName}\" doesnt conntain data for scene {sceneName}");
                return;
            }
            // Uses the same scene filter as Save, so inactive scene objects are included and
            // assets are not.
            var objectsInScene = Resources.FindObjectsOfTypeAll<Saveable>()
                .Where(saveable => !string.IsNullOrEmpty(saveable.gameObject.scene.name)).ToList();
            
            var savedValues = save.Scenes[sceneName];
            foreach (var savedValue in savedValues)
            {
                // Matching is by GameObject name. Matched objects are removed from the list below,
                // so two objects with the same name take successive saved entries in order instead
                // of both taking the first.
                var objectInScene = objectsInScene.Find(
                    saveable => saveable != null && saveable.name == savedValue.Name);
                if (objectInScene == null)
                {
                    continue;
                }

                // An entry with no saved values (as ModifyAutoSave makes for a scene not yet
                // visited) only sets Enabled; OnLoad would read keys it lacks.
                if (savedValue.Integers?.Count > 0 || savedValue.Bools?.Count > 0 || savedValue.Strings?.Count > 0)
                    objectInScene.OnLoad(savedValue);
                objectInScene.gameObject.SetActive(savedValue.Enabled);
                // A zero vector counts as not saved, so a position or scale stored as zero is left
                // as the scene has it. Quaternion's default is all zeros, not identity, so a saved
                // identity rotation is still applied.
                if (savedValue.Position != default)
                    objectInScene.gameObject.transform.localPosition = savedValue.Position;
                if (savedValue.Rotation != default)
                    objectInScene.gameObject.transform.localRotation = savedValue.Rotation;
                if (savedValue.Scale != default)
                    objectInScene.gameObject.transform.localScale = savedValue.Scale;

                objectsInScene.Remove(objectInScene);
            }

            // The objects left are scene Saveables with no saved entry. They keep their scene
            // values, and only a warning is logged.
            if (objectsInScene.Any())
                Debug.LogWarning($"[SaveSystem] Found unused values. Removing {objectsInScene.Count} entries from save");
        }

        public void ModifyAutoSave(string scene, string objName, bool enable)
        {
            // Changes only the autosave in memory, creating the scene list if needed and an entry
            // holding just the name and Enabled flag. The change reaches PlayerPrefs only with a
            // later written Save.
            var saveFile = _saveList[AutosaveKey];
            if (!saveFile.Scenes.ContainsKey(scene))
                saveFile.Scenes.Add(scene, new List<SaveValues>());
            var pair = saveFile.Scenes[scene].Find(save => save.Name == objName);
            if (pair != null)
                pair.Enabled = enable;
            else
                saveFile.Scenes[scene].Add(new SaveValues(objName) {Enabled = enable});
        }

        private IEnumerator SerializeAndWrite(string saveName, SaveFile saveData, Action callback)
        {
            // The version is written as major, minor and build joined by ListSplit, e.g. 1|3|7,
            // which Awake splits back into three numbers.
            JsonObject save = new JsonObject
            {
                [SaveNameKey] = saveName,
                [SaveDateKey] = saveData.Date.ToString(CultureInfo.InvariantCulture),
                [VersionKey] = $"{_versionInfo.Major}{ListSplit}" +
                               $"{_versionInfo.Minor}{ListSplit}" +
                               $"{_versionInfo.Build}"
            };

            JsonArray data = new JsonArray();
            Debug.Log("[SaveSystem] Saving started");
            // Each yield return null waits one frame. Yielding after the start, after every
            // inventory item, after every scene object and after every scene spreads a large save
            // across many frames.
            yield return null;
            // Vectors are stored as JsonUtility JSON text inside a string value, which Awake
            // passes back to JsonUtility.FromJson.
            save[LastPosKey] = JsonUtility.ToJson(saveData.LastPosition);
            save[LastScaleKey] = JsonUtility.ToJson(saveData.LastScale);

            save[LastSceneKey] = saveData.LastScene;
            if (!string.IsNullOrEmpty(saveData.PlayerAnimatorStateHash))
                save[PlayerAnimatorStateKey] = saveData.PlayerAnimatorStateHash;

            var inventory = new JsonArray();
            foreach (var inventoryContent in saveData.Inventory)
            {
                var item = new JsonObject();
                // The item id goes under name, the count under data and the cell under meta; Awake
                // reads them back with the same mapping.
                item[NameKey] = inventoryContent.Item;
                item[DataKey] = inventoryContent.Count;
                item[MetaKey] = inventoryContent.Cell;
                inventory.Add(item);
                yield return null;
            }

            save[InventoryDataKey] = inventory;


            for (var i = 0; i < saveData.Scenes.Count; i++)
            {
                JsonObject sceneData = new JsonObject();
                JsonArray sceneItemsData = new JsonArray();
                var sceneDataRaw = saveData.Scenes.ElementAt(i);
                sceneData[SceneNameKey] = sceneDataRaw.Key;
                // ToList copies the object list, so this loop, which yields between objects, does
                // not enumerate the live list if it changes in the meantime.
                foreach (var sceneItem in sceneDataRaw.Value.ToList())
                {
                    JsonObject sceneItemData = new JsonObject();
                    sceneItemData[NameKey] = sceneItem.Name;
                    sceneItemData[EnabledKey] = sceneItem.Enabled;
                    sceneItemData[PosKey] = JsonUtility.ToJson(sceneItem.Position);
                    sceneItemData[ScaleKey] = JsonUtility.ToJson(sceneItem.Scale);
                    sceneItemData[RotKey] = JsonUtility.ToJson(sceneItem.Rotation);

                    // The three arrays are written even when empty, because Awake casts each of
                    // these keys to a JsonArray without checking that it exists.
                    var ints = new JsonArray();
                    if (sceneItem.Integers != null)
                        for (var j = 0; j < sceneItem.Integers.Count; j++)
                        {
                            var item = sceneItem.Integers.ElementAt(j);
                            JsonObject intItem = new JsonObject();
                            intItem[NameKey] = item.Key;
                            intItem[DataKey] = item.Value;
                            ints.Add(intItem);
                        }

                    sceneItemData[IntsKey] = ints;

                    var bools = new JsonArray();
                    if (sceneItem.Bools != null)
                        for (var j = 0; j < sceneItem.Bools.Count; j++)
                        {
                            var item = sceneItem.Bools.ElementAt(j);
                            JsonObject boolItem = new JsonObject();
                            boolItem[NameKey] = item.Key;
                            boolItem[DataKey] = item.Value;
                            bools.Add(boolItem);
                        }

                    sceneItemData[BoolsKey] = bools;

                    var strs = new JsonArray();
                    if (sceneItem.Strings != null)
                        for (var j = 0; j < sceneItem.Strings.Count; j++)
                        {
                            var item = sceneItem.Strings.ElementAt(j);
                            JsonObject strItem = new JsonObject();
                            strItem[NameKey] = item.Key;
                            strItem[DataKey] = item.Value;
                            strs.Add(strItem);
                        }

                    sceneItemData[StrsKey] = strs;

                    sceneItemsData.Add(sceneItemData);
                    yield return null;
                }

                sceneData[SceneItemsDataKey] = sceneItemsData;
                data.Add(sceneData);
                yield return null;
            }

            save[DataKey] = data;

            // The stored key carries the prefix, and the list keeps the prefixed keys, which Awake
            // reads directly.
            saveName = SavePrefixKey + saveName;
            PlayerPrefs.SetString(saveName, save.ToJsonString());
            // Splitting an empty string yields one empty entry, so the first save produces a list
            // such as "|savefile_autosave". Awake drops empty entries when it reads the list.
            var saves = PlayerPrefs.GetString(Saveslist, string.Empty).Split(ListSplit).ToList();

            if (!saves.Contains(saveName))
                saves.Add(saveName);

            PlayerPrefs.SetString(Saveslist, string.Join(ListSplit.ToString(), saves.ToArray()));
            // The callback runs only after the write has finished, once all the frames have
            // passed.
            callback?.Invoke();
            Debug.Log("[SaveSystem] Saving finished");
        }

        private void Awake()
        {
            Instance = this;
            // Must be loaded before any written save and before the version check below, since
            // both read its fields.
            _versionInfo = Resources.Load("Version") as VersionInfo;


            var saveList =
                PlayerPrefs.GetString(Saveslist, string.Empty).Split(new[] {ListSplit}, StringSplitOptions.RemoveEmptyEntries)
                    .ToList();

            // Every listed key is read with its stored prefix; an empty entry is passed over and
            // the saves listed after it are still loaded.
            foreach (var saveKey in saveList)
            {
                var saveData = PlayerPrefs.GetString(saveKey, string.Empty);
                if (string.IsNullOrEmpty(saveData))
                {
                    Debug.LogError("Save file is empty");
                    continue;
                }
                var save = JsonNode.ParseJsonString(saveData);
                // A file without a version key keeps the fields of a fresh VersionInfo for the
                // check below.
                var saveFile = new SaveFile {Version = new VersionInfo()};
                if (save.ContainsKey(VersionKey))
                {
                    // Expects three parts, as SerializeAndWrite writes them; e.g. "1|3|7" gives 1,
                    // 3 and 7.
                    var version = save[VersionKey].ToString().Split(ListSplit);
                    saveFile.Version.Major = Convert.ToInt32(version[0]);
                    saveFile.Version.Minor = Convert.ToInt32(version[1]);
                    saveFile.Version.Build = Convert.ToInt32(version[2]);
                }

                // Drops only saves older than the running build: a lower major, or the same major
                // and a lower minor; file 2|0|x under build 1|3 is kept.
                if (saveFile.Version.Major < _versionInfo.Major || saveFile.Version.Major == _versionInfo.Major && saveFile.Version.Minor < _versionInfo.Minor)
                    //skip older save files
                    continue;

                // The dictionary key is the stored save name without the prefix; Add would throw
                // if two files carried the same name.
                var saveName = save[SaveNameKey];
                _saveList.Add(saveName, saveFile);
                saveFile.Name = saveName;
                // Parsed with the invariant culture used when writing, so dates survive a change
                // of system locale.
                saveFile.Date = Convert.ToDateTime(save[SaveDateKey].ToString(), CultureInfo.InvariantCulture);

                saveFile.LastPosition = JsonUtility.FromJson<Vector3>(save[LastPosKey]);
                saveFile.LastScale = JsonUtility.FromJson<Vector3>(save[LastScaleKey]);
                saveFile.LastScene = save[LastSceneKey];
                if (save.ContainsKey(PlayerAnimatorStateKey))
                    saveFile.PlayerAnimatorStateHash = save[PlayerAnimatorStateKey];
                else
                    saveFile.PlayerAnimatorStateHash = string.Empty;


                // Each scene becomes a list of SaveValues. For each item, the Select chain first
                // builds the three name-to-value dictionaries, then a SaveValues holding them with
                // its name, Enabled flag and transform values parsed back from their JsonUtility
                // text.
                foreach (JsonNode sceneItem in (JsonArray)save[DataKey])
                {
                    var sceneData = new List<SaveValues>();
                    saveFile.Scenes.Add(sceneItem[SceneNameKey], sceneData);
                    sceneData.AddRange(((JsonArray) sceneItem[SceneItemsDataKey]).Select(itemData =>
                        (itemData, ints: ((JsonArray) itemData[IntsKey]).ToDictionary(
                            node => (string) node[NameKey], node => (int) node[DataKey]))
                        ).Select(a => (a.itemData, a.ints, bools: ((JsonArray) a.itemData[BoolsKey]).ToDictionary(
                            node => (string) node[NameKey],
                            node => (bool) node[DataKey]))).Select(a => (a.itemData, a.ints, a.bools,
                            strs: ((JsonArray) a.itemData[StrsKey]).ToDictionary(node => (string) node[NameKey],
                                node => (string) node[DataKey]))).Select(a =>
                            new SaveValues((string) a.itemData[NameKey])
                            {
                                Name = (string) a.itemData[NameKey],
                                Enabled = (bool) a.itemData[EnabledKey],
                                Position =
                                    (Vector3) JsonUtility.FromJson((string) a.itemData[PosKey],
                                        typeof(Vector3)),
                                Scale = (Vector3) JsonUtility.FromJson((string) a.itemData[ScaleKey],
                                    typeof(Vector3)),
                                Rotation =
                                    (Quaternion) JsonUtility.FromJson((string) a.itemData[RotKey],
                                        typeof(Quaternion)),
                                Integers = a.ints,
                                Bools = a.bools,
                                Strings = a.strs
                            }));
                }

                saveFile.Inventory.Clear();
                // Entries with an empty item name are skipped. Cell keeps the stored value, one
                // lower than the original CellNumber.
                foreach (var item in ((JsonArray) save[InventoryDataKey]).Where(item =>
                    !string.IsNullOrEmpty(item[NameKey])))
                    saveFile.Inventory.Add(new InventoryCellData
                    {
                        Cell = item[MetaKey],
                        Item = item[NameKey],
                        Count = item[DataKey]
                    });
            }

            // Guarantees an autosave entry, so Autosave, ModifyAutoSave and LoadCurrentScene's
            // default name find one even on the first run.
            if (!_saveList.ContainsKey(AutosaveKey))
                _saveList.Add(AutosaveKey, new SaveFile());

            // On the first run there is no stored date, so the current time becomes the new-game
            // date and is persisted straight away. Later runs keep the stored date.
            var newGameStartedDate = PlayerPrefs.GetString(NewGameStartKey,
                DateTime.Now.ToString(CultureInfo.InvariantCulture));
            _newGameDate = DateTime.Parse(newGameStartedDate, CultureInfo.InvariantCulture);
            PlayerPrefs.SetString(NewGameStartKey,
                _newGameDate.ToString(CultureInfo.InvariantCulture));

            var currentSaveName = PlayerPrefs.GetString(CurrentSaveKey, string.Empty);
            // Matches by key. With no stored name, or no save matching it, the default pair leaves
            // _currentSave null.
            _currentSave = _saveList.FirstOrDefault(pair => pair.Key == currentSaveName).Value;
        }
    }
}
