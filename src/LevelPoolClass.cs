/*
 * Holds one persistent pool of level prefabs and hands out live copies of them. Awake starts a
 * coroutine that loads the Resources levels, then the custom levels from folders beside the data
 * folder, yielding a frame per level; only then is the ready flag set and OnLevelsLoaded fired.
 * Pooled levels sit inactive under _levelParent and LoadLevel clones one into the scene. Most
 * lookups throw until loading has finished, and with UseFilter on, indices and names resolve
 * against the filtered view. SaveLevel writes a level to its folder and replaces any pooled copy
 * of the same name.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine.Events;

public class LevelPoolClass : MonoBehaviour {

	/// <summary>
	/// Each custom level folder holds this name plus ".txt"; the screenshot name gets ".png".
	/// </summary>
	public static readonly string LEVEL_DATA_FILE_NAME                   = "levelData";
	public static readonly string LEVEL_SCREENSHOT_FILE_NAME             = "levelScreenshot";

	[SerializeField]
	private Transform _levelParent;


	private UnityEvent _onLevelsLoaded = new UnityEvent();
	public UnityEvent OnLevelsLoaded {
		get {
			return this._onLevelsLoaded;
		}
	}

	private string _standardLevelResourcesFolderPath = "World/Levels/StandardLevels/";

	public string standardLevelResourcesFolderPath {
		get {
			return this._standardLevelResourcesFolderPath;
		}
	}

	private string _customLevelsApplicationRelativePath = "/../CustomLevels/";

	/// <summary>
	/// "/.." steps up one directory from Application.dataPath, so this is a CustomLevels folder
	/// beside the data folder.
	/// </summary>
	public string customLevelsAbsolutePath {
		get {
			return Application.dataPath + this._customLevelsApplicationRelativePath;
		}
	}

	[SerializeField]
	private List<LevelClass> _allLevels = new List<LevelClass>();
	private bool _loadLevelsFinished = false;
	public bool levelsReady {
		get {
			return this._loadLevelsFinished;
		}
	}

	//+++++++++++++++++++++++++++++++++++++++++++++++++
	//filter

	private Func<LevelClass, bool> _filter;
	private bool _useFilter = false;
	public Func<LevelClass, bool> Filter {
		get {
			return this._filter;
		}
		set {
			this._filter = value;
		}
	}
	public bool UseFilter {
		get {
			return this._useFilter;
		}
		set {
			this._useFilter = value;
		}
	}
	/// <summary>
	/// Builds a new filtered list on every read while UseFilter is set, so indices from getLevelAt
	/// or loadedLevelCount hold only while the filter's result stays the same; with UseFilter on,
	/// Filter must be set or Where throws.
	/// </summary>
	private List<LevelClass> Levels {
		get {
			return this.UseFilter ? this._allLevels.Where(this.Filter).ToList() : this._allLevels;
		}
	}

	//+++++++++++++++++++++++++++++++++++++++++++++++++

	public int loadedLevelCount {
		get {
			this.checkLevelsReady();

			return this.Levels.Count;
		}
	}

	private static LevelPoolClass _instance = null;
	/// <summary>
	/// Loads and instantiates the pool prefab on first access; its Awake runs during Instantiate
	/// and registers the new pool.
	/// </summary>
	public static LevelPoolClass Instance {
		get {
			if (_instance == null) {
				LevelPoolClass levelpool_prefab = Resources.Load<LevelPoolClass>("World/Levels/LevelPool/LevelPool");

				_instance = Instantiate(levelpool_prefab.gameObject, Vector3.zero, Quaternion.identity).GetComponent<LevelPoolClass>();
			}

			return _instance;
		}
	}

	/// <summary>
	/// Ignores UseFilter and searches every loaded level; a null filter gives null rather than an
	/// empty sequence.
	/// </summary>
	public IEnumerable<LevelClass> getLevelsfiltrated(Func<LevelClass, bool> filter_) {
		this.checkLevelsReady();

		if (filter_ == null) {
			return null;
		}

		return this._allLevels.Where(filter_);
	}

	//returns level prefab
	public LevelClass getLevelAt(int index_) {
		this.checkLevelsReady();

		return this.Levels[index_];
	}

	//returns level prefab
	public LevelClass getLevel(string name_) {
		this.checkLevelsReady();

		return this.Levels.FirstOrDefault(x => x.name == name_);
	}

	public LevelClass LoadLevel(LevelClass prefab_) {
		this.checkLevelsReady();

		List<LevelClass> levels = this.Levels;

		// loadedLevelCount re-reads Levels on each test, so with a filter the list is rebuilt
		// every pass; returns null when prefab_ is not in the current view.
		for (int i = 0; i < this.loadedLevelCount; i++) {
			if (levels[i] == prefab_) {
				return this.LoadLevel(i);
			}
		}

		return null;
	}

	public LevelClass LoadLevel(int index_) {
		this.checkLevelsReady();


		// The clone is enabled, activated, moved out of the pool hierarchy to the origin and given
		// the prefab's name, while the pooled prefab stays inactive.
		GameObject go = Instantiate(this.Levels[index_].gameObject);
		LevelClass level = go.GetComponent<LevelClass>();

		level.enabled = true;
		go.SetActive(true);


		go.transform.SetParent(null);
		go.transform.position = Vector3.zero;
		go.transform.rotation = Quaternion.identity;

		go.name = this.Levels[index_].name;


		return level;
	}

	private void checkLevelsReady() {
		if (!this.levelsReady) {
			throw new Exception("levels not loaded yet! levels must be loaded before they can be accessed (level loading is done automatically at awake, check the levelsready flag)");
		}
	}

	private void Awake() {
		// A second pool destroys itself at once and returns, so only the first instance loads
		// levels.
		if (_instance == null) {
			_instance = this;
		} else if (_instance != this) {
			DestroyImmediate(this.gameObject);
			return;
		}

		//+++++++++++++++++++++++++++++++++++++++

		this.transform.position = Vector3.back * 10000.0f;
		DontDestroyOnLoad(gameObject);

		this.StartCoroutine(this.loadAllLevels());
	}


	/// <summary>
	/// Standard levels load before custom ones, so they come first in _allLevels; environments and
	/// game modes are set once both sets are in.
	/// </summary>
	private IEnumerator loadAllLevels() {
		float loadlevelStart = Time.realtimeSinceStartup;

		yield return this.StartCoroutine(this.loadAllStandardLevels());
		yield return this.StartCoroutine(this.loadAllCustomLevels());

		foreach (LevelClass level in this._allLevels) {
			level.updateEnvironment();
			level.setSupportedGamemodes();
		}


		this._loadLevelsFinished = true;
		this.OnLevelsLoaded.Invoke();
	}

	/// <summary>
	/// Parks a level under _levelParent at zero local offset, component enabled but GameObject
	/// inactive, ready for LoadLevel to clone.
	/// </summary>
	private void storageLevel(LevelClass level_) {
		level_.transform.SetParent(this._levelParent);
		level_.transform.localPosition = Vector3.zero;
		level_.transform.localRotation = Quaternion.identity;
		level_.enabled = true;
		level_.gameObject.SetActive(false);
	}

	private IEnumerator loadAllStandardLevels() {
		yield return null;

		// Each asset is instantiated so islands load into a pool-owned copy, which keeps the
		// asset's name instead of Instantiate's clone suffix.
		LevelClass[] tempLevels = Resources.LoadAll<LevelClass>(this._standardLevelResourcesFolderPath);
		LevelClass[] actualLevels = new LevelClass[tempLevels.Length];
	
		for (int i = 0; i < actualLevels.Length; i++) {
			actualLevels[i] = Instantiate(tempLevels[i].gameObject).GetComponent<LevelClass>();
			actualLevels[i].name = tempLevels[i].name;
			actualLevels[i].loadIslandsInLevel();

			storageLevel(actualLevels[i]);

			yield return null;
		}


		this._allLevels.AddRange(actualLevels);
	}

	private IEnumerator loadAllCustomLevels() {
		yield return null;

		string path = this.customLevelsAbsolutePath;

		if (!Directory.Exists(path)) {
			Directory.CreateDirectory(path);
		}

		string[] folders = Directory.GetDirectories(path);
		LevelClass[] loadedLevels = new LevelClass[folders.Length];

		for (int i = 0; i < loadedLevels.Length; i++) {
			string levelDataFilePath = folders[i] + "/" + LevelPoolClass.LEVEL_DATA_FILE_NAME + ".txt";

			try {
				// A missing or unparsable file only logs a warning; its slot stays null and is
				// dropped when the array is added to the pool.
				loadedLevels[i] = LevelParserClass.AssembleLevel(File.ReadAllLines(levelDataFilePath));
			} catch (Exception) {
				Debug.LogWarning("failed to load level \"" + folders[i] + "\", skipping...");
				continue;
			}


			loadedLevels[i].loadIslandsInLevel();
			storageLevel(loadedLevels[i]);

			yield return null;
		}


		this._allLevels.AddRange(loadedLevels.Where(x => x != null));
	}

	/// <summary>
	/// Returns the path where the screenshot belongs; no image is written here.
	/// </summary>
	public string SaveLevel(LevelClass level_) {
		string screenshotFilePath = string.Empty;

		level_.isCustom = true;


		//+++++++++++++++++++++++++++++++++++++++++++++++++++++
		//save to file

		string mapFileFolder = this.customLevelsAbsolutePath + level_.name + "/";

		if (!Directory.Exists(this.customLevelsAbsolutePath)) {
			Directory.CreateDirectory(this.customLevelsAbsolutePath);
		}
		//delete amd recreate folder to make we sure we overwrite previous versions
		if (Directory.Exists(mapFileFolder)) {
			Directory.Delete(mapFileFolder, true);
		}
		Directory.CreateDirectory(mapFileFolder);



		//save level to file
		string[] data = LevelParserClass.ParseLevel(level_);
		string levelDataFilePath = mapFileFolder + LevelPoolClass.LEVEL_DATA_FILE_NAME + ".txt";

		File.WriteAllLines(levelDataFilePath, data);
		screenshotFilePath = mapFileFolder + LevelPoolClass.LEVEL_SCREENSHOT_FILE_NAME + ".png";



		//+++++++++++++++++++++++++++++++++++++++++++++++++++++++
		//load new level

		if (this.LevelExists(level_.name)) {
			this.deleteLevel(level_.name, true);
		}


		// The pool keeps its own inactive clone, so later changes to level_ do not reach it.
		LevelClass newlevel = Instantiate(level_.gameObject).GetComponent<LevelClass>();
		newlevel.name = level_.name;

		this.storageLevel(newlevel);


		this._allLevels.Add(newlevel);
		return screenshotFilePath;
	}

	public void deleteLevel(string name_, bool keepFile = false) {
		// Only the first match in the current view is removed.
		for (int i = 0; i < this.Levels.Count; i++) {
			if (this.Levels[i].name == name_) {
				this.deleteLevelAt(i, keepFile);

				break;
			}
		}
	}

	/// <summary>
	/// index_ refers to the filtered view when UseFilter is on and out-of-range values are ignored;
	/// the level leaves _allLevels at once, while Destroy takes effect at the end of the frame.
	/// </summary>
	public void deleteLevelAt(int index_, bool keepFile = false) {
		LevelClass level = null;

		if (0 <= index_ && index_ < this.Levels.Count) {
			level = this.Levels[index_];

			if (!keepFile && level.isCustom) {
				string mapFileFolder = this.customLevelsAbsolutePath + level.name;
				Directory.Delete(mapFileFolder, true);
			}

			this._allLevels.Remove(level);
			Destroy(level.gameObject);
		}
	}

	public bool LevelExists(string name_) {
		this.checkLevelsReady();

		return this.Levels.FirstOrDefault(x => x.name == name_) != null;
	}
}
