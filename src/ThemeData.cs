/*
 * Supplies one world theme as a Unity asset made from the asset menu: its background and lid
 * prefabs, its audio event paths and its block materials. Single materials come straight from
 * serialized fields. The default, special and KOTH tagged material sets are loaded lazily from
 * Resources folders, each path built from the shared root, the theme's top folder and a subfolder
 * name. Most methods that read those sets call checkAndLoad first, which fills the caches through
 * loadBlockMaterials when a required set is missing or empty.
 */
using Gameplay;
using MyCollections;
using System.Linq;
using System;
using UnityEngine;

//this class holds directories for a world theme (which consists of a background and materials for each block)
//during the loading of this class all materials for blocks are loaded and held in arrays
[CreateAssetMenu]
public class ThemeData : ScriptableObject{
	public static readonly string topBlockMaterialsFolderName = "World/Blocks/Materials/"; 

	[SerializeField] private GameObject _background;
    [SerializeField] private GameObject _blockLidPrefab;
    [SerializeField] private string _musicEventPath;
    [SerializeField] private string _ambienceSoundPath;
    
    [SerializeField] private string _topBlockMatFolderName;
    [SerializeField] private string _defaultBlockMatFolderName;
    /// <summary>
    /// Each entry pairs a selection weight (first) with a special material subfolder name (second),
    /// which loadBlockMaterials copies into _specialBlockMaterials in the same order.
    /// </summary>
    [SerializeField] private FloatStringPair[] _specialBlockMatFolderNames;
    [SerializeField] private Material _shootyBlockMaterial;
    [SerializeField] private Material _kothUntaggedMaterial;
    [SerializeField] private Material _kothBlackTeamMaterial;
    [SerializeField] private Material _kothWhiteTeamMaterial;
    [SerializeField] private string _kothTaggedBlockMatFolderName;
    [SerializeField] private Material _shootyblockUntaggedMaterial;
    [SerializeField] private Material _kothShootyBlackTeamMaterial;
    [SerializeField] private Material _kothShootyWhiteTeamMaterial;
    [SerializeField] private string _kothShootyTaggedMaterialFolderName;

    [SerializeField] private Material _nootballGoalBlackTeamMaterial;
    [SerializeField] private Material _nootballGoalWhiteTeamMaterial;

    /// <summary>
    /// These four arrays are not serialized and start empty; loadBlockMaterials fills them.
    /// </summary>
    private Material[] _defaultBlockMaterials;
    private Material[] _kothTaggedMaterials;
    private Material[] _kothTaggedShootyMaterials;
    private Pair<float, Material[]>[] _specialBlockMaterials;



	public string MusicEventPath{ get { return _musicEventPath; } }
	public string AmbienceEventPath{ get { return _ambienceSoundPath; } }
    public GameObject BackgroundPrefab{ get { return _background; } }
    public GameObject BlockLidPrefab{ get { return _blockLidPrefab; } }

   



    /// <summary>
    /// Searches the default set first, then each special set in order, and returns the first
    /// material whose name matches, or null. KOTH tagged sets are not searched.
    /// </summary>
    public Material getMaterialByName(string name_){
		checkAndLoad ();
		Material mat = null;
		mat = _defaultBlockMaterials.FirstOrDefault (x => x.name == name_);
		for (int i = 0; i < _specialBlockMaterials.Length && mat == null; i++) {
			mat = _specialBlockMaterials [i].second.FirstOrDefault (x => x.name == name_);
		}
		return mat;
	}

    public Material getRandomBlockMaterial() {
        checkAndLoad();
		// The weights are summed only to log a warning; selection below still walks the weights in
		// order.
		float totalPropability = _specialBlockMaterials.Select(x => x.first).Sum();
		if (totalPropability > 1f) {
			Debug.Log ("handle propability sum over 1");
		}
		if (_specialBlockMaterials.Length > 0) { //there are special blocks
			// Cumulative walk, for example with weights 0.1 and 0.2: p = 0.25 skips the first set
			// (pSum 0.1) and picks from the second (pSum 0.3), while p = 0.5 exceeds every pSum
			// and falls through to the default set.
			float p = UnityEngine.Random.Range (0f, 1f);
			float pSum = 0;
			for (int i = 0; i < _specialBlockMaterials.Length; i++) {
				pSum += _specialBlockMaterials[i].first;
				if (p < pSum) {
					return _specialBlockMaterials [i].second.getRandomEntry ();
				}
			}
		}
		return _defaultBlockMaterials.getRandomEntry ();
	}

	public Material getShootyMat(){
		return _shootyBlockMaterial;
	}

	public Material getKothUntaggedMaterial(){
		return _kothUntaggedMaterial;
	}
	public Material getKothUntaggedShootyMaterial(){
		return _shootyblockUntaggedMaterial;
	}

	/// <summary>
	/// Indexes the loaded tagged set by player index, which loadBlockMaterials checked to hold
	/// exactly maxPlayerCount entries. An out-of-range index is logged and rethrown.
	/// </summary>
	public Material getKothTaggedMaterial(int playerIndex_){
		checkAndLoad ();
		try{
			return _kothTaggedMaterials[playerIndex_];
		
		}catch(IndexOutOfRangeException e){
			Debug.Log ("index: " + playerIndex_);
			throw e;
		}
	}

	public Material getKothTaggedShootyMaterial(int playerIndex_){
		try{
			return _kothTaggedShootyMaterials[playerIndex_];

		}catch(IndexOutOfRangeException e){
			Debug.LogError ("indexoutofrangeexception. Index: " + playerIndex_ + ", array length: " + _kothTaggedShootyMaterials.Length);
			throw e;
		}
	}

	/// <summary>
	/// Red maps to the black-team field and blue to the white-team field. Any other team throws.
	/// </summary>
	public Material getKothTaggedMaterial(Team teamTag_){
		switch (teamTag_) {
		case Team.RED_TEAM:
			return _kothBlackTeamMaterial;
		case Team.BLUE_TEAM:
			return _kothWhiteTeamMaterial;
		}
		throw new System.ArgumentException ("argument must be either red team or blue team");
	}

	public Material getKothTaggedShootyMaterial(Team teamTag_){
		switch (teamTag_) {
		case Team.RED_TEAM:
			return _kothShootyBlackTeamMaterial;
		case Team.BLUE_TEAM:
			return _kothShootyWhiteTeamMaterial;
		}
		throw new System.ArgumentException ("argument must be either red team or blue team");
	}

	public Material getGoalPostMaterial(Team team_){
		switch (team_) {
		case Team.RED_TEAM:
			return _nootballGoalBlackTeamMaterial;
		case Team.BLUE_TEAM:
			return _nootballGoalWhiteTeamMaterial;
		}
		throw new System.ArgumentException ("there is no goalpost material for team " + team_);
	}
	//checks whether the materials have been initialized and initializes if not
	private void checkAndLoad(){
		// The sets are reloaded whenever any one of them is null or empty, not only on first use.
		if (_defaultBlockMaterials == null || _defaultBlockMaterials.Length == 0 || _specialBlockMaterials == null || _specialBlockMaterials.Length == 0  || _kothTaggedMaterials == null || _kothTaggedMaterials.Length == 0) {
			loadBlockMaterials ();
		}
	}


	//blockmats are arrays
	private void loadBlockMaterials(){
	// For example, with top folder "A/" and default folder "B", this loads every material under
	// the shared root followed by "A/B".
	string path = topBlockMaterialsFolderName + _topBlockMatFolderName + _defaultBlockMatFolderName;
        _defaultBlockMaterials = Resources.LoadAll<Material>(path);//loading not just one material from folder but all materials of that folder

		_specialBlockMaterials = new Pair<float, Material[]>[_specialBlockMatFolderNames.Length];
		for (int i = 0; i < _specialBlockMaterials.Length; i++) {
			path = topBlockMaterialsFolderName + _topBlockMatFolderName + _specialBlockMatFolderNames [i].second;

			_specialBlockMaterials [i] = new Pair<float, Material[]> (_specialBlockMatFolderNames [i].first, Resources.LoadAll<Material> (path));
		}
			path = topBlockMaterialsFolderName + _topBlockMatFolderName + _kothTaggedBlockMatFolderName;
		_kothTaggedMaterials = Resources.LoadAll<Material> (path); //this is to have different materials for tagged koth blocks

		path = topBlockMaterialsFolderName + _topBlockMatFolderName + _kothShootyTaggedMaterialFolderName;
		_kothTaggedShootyMaterials = Resources.LoadAll<Material> (path);

		// Both tagged sets must hold one material per possible player, so that any player index
		// below maxPlayerCount is valid in the index lookups. Otherwise loading fails with an
		// exception that names the theme and both counts.
		int maxPlayerCount = GlobalVariables.instance.maxPlayerCount;
		if (_kothTaggedMaterials.Length != maxPlayerCount || _kothTaggedShootyMaterials.Length != maxPlayerCount) {
			throw new System.Exception ("the koth tagged materials array cannot differ from maxplayercount!" +
				"theme name is: " + this.name + ", _kothtaggetmaterials: " + _kothTaggedMaterials.Length + ", _kothtaggetshootymaterials: " + _kothTaggedShootyMaterials.Length);
		}
	}
}
