/*
 * Handles one block in a level grid. Whether two blocks join is mutual: each side's canConnectTo
 * must agree. setMesh takes the four neighbours in the order top, right, bottom, left, drops the
 * ones that should not count, and picks a tile mesh from which sides are free. It then passes the
 * same array to the lid child's BlockLidController. The eight tile meshes are static and shared by
 * every block, loaded from Resources the first time any block builds its mesh. The attach methods
 * merge this block's island with the islands of connecting neighbours through the level's
 * blockNeighbours lookup.
 */
using System;
using System.Linq;
using UnityEngine;

public class BaseBlockClass : MonoBehaviour {
  protected BlockLidController LidControl {
    get { return _lidControl; }
  }

  private BlockLidController _lidControl;

  [SerializeField] private bool _debug;
  [SerializeField] private MeshFilter _blockMesh;
  [SerializeField] private Sprite _displayImage;
  [SerializeField] private Vector3 _index;

  public virtual BlockType typeOfBlock {
    get { return BlockType.BASE_BLOCK; }
  }

  public Sprite displayImage {
    get { return _displayImage; }
  }

  public virtual bool isEditable {
    get { return false; }
  }

  public virtual bool isSolid {
    get { return true; }
  }

  public virtual bool isStatic {
    get { return true; }
  }

  public BaseIslandClass parent {
    get {
      return transform.parent != null ? transform.parent.GetComponent<BaseIslandClass>() : null;
    }
  }

  public Vector3 indexInLevel {
    get { return _index; }
    set {
      _index = value;
      // The index setter also renames the GameObject to the block type followed by the vector's
      // text, so blocks read distinctly in the hierarchy.
      name = typeOfBlock + "" + value;
    }
  }

  /// <summary>
  /// Both sides must agree, so a block whose canConnectTo always returns false, like the pickup
  /// spawn point, joins nothing, whatever its neighbour allows.
  /// </summary>
  public static bool canConnect(BaseBlockClass lhs_, BaseBlockClass rhs_) {
    return lhs_.canConnectTo(rhs_) && rhs_.canConnectTo(lhs_);
  }

  protected virtual bool canConnectTo(BaseBlockClass block_) {
    return true;
  }

  /// <summary>
  /// Writes _index directly rather than through indexInLevel, so the GameObject name is not
  /// refreshed by this copy.
  /// </summary>
  public virtual void set(BaseBlockClass block_) {
    _index = block_._index;
    _debug = block_._debug;
  }

  /// <summary>
  /// Default ignores the arguments; subclasses read their own fields from a level-file line,
  /// starting at args[0].
  /// </summary>
  public virtual void set(string[] args) {
  }

  public virtual void setMaterial(Material mat_) {
    _blockMesh.GetComponent<MeshRenderer>().material = mat_;
  }

  /// <summary>
  /// Any existing lid is destroyed before the new one is instantiated. The new lid is parented to
  /// this block at its local origin with no rotation, and its BlockLidController is kept for
  /// updateLid.
  /// </summary>
  public virtual void setLid(GameObject lidPrefab_) {
    if (_lidControl != null) {
      Destroy(_lidControl.gameObject);
    }

    var lidInstance = Instantiate(lidPrefab_);
    lidInstance.transform.SetParent(transform);
    lidInstance.transform.localPosition = Vector3.zero;
    lidInstance.transform.localRotation = Quaternion.identity;
    _lidControl = lidInstance.GetComponent<BlockLidController>();
  }

  public virtual void updateLid(BaseBlockClass[] neighbours_ = null) {
    // A lid must already exist. Without neighbours_, the block's island must have a parentLevel to
    // look them up.
    _lidControl.setLid(this, neighbours_ ?? parent.parentLevel.blockNeighbours(indexInLevel));
  }

  public virtual void loadLid() {
    // Passing true also finds a lid whose GameObject is inactive.
    _lidControl = GetComponentInChildren<BlockLidController>(true);
  }

  public virtual Material getMaterial() {
    return _blockMesh.GetComponent<MeshRenderer>().sharedMaterial;
  }

  protected virtual int preferredLayer {
    get { return LayerMask.NameToLayer("Tile"); }
  }

  /// <summary>
  /// Shared across all instances; MiddleMiddle doubles as the loaded flag checked in setMesh.
  /// </summary>
  private static Mesh BottomLeft, BottomMiddle, BottomRight, BottomSingle;
  private static Mesh MiddleLeft, MiddleMiddle, MiddleRight, MiddleSingle;

  private static void loadMeshes() {
    var path = "World/Blocks/Meshes/blockMeshes/";
    BottomLeft = Resources.Load<Mesh>(path + "BottomLeft");
    BottomMiddle = Resources.Load<Mesh>(path + "BottomMiddle");
    BottomRight = Resources.Load<Mesh>(path + "BottomRight");
    BottomSingle = Resources.Load<Mesh>(path + "BottomSingle");
    MiddleLeft = Resources.Load<Mesh>(path + "MiddleLeft");
    MiddleMiddle = Resources.Load<Mesh>(path + "MiddleMiddle");
    MiddleRight = Resources.Load<Mesh>(path + "MiddleRight");
    MiddleSingle = Resources.Load<Mesh>(path + "MiddleSingle");
  }

  private void Awake() {
    // preferredLayer is virtual, so subclasses such as the spawn block put the whole hierarchy on
    // their own layer.
    MyExtensionMethods.setLayerRecursively(gameObject, preferredLayer);
    if (_lidControl == null) {
      loadLid();
    }
  }

  protected virtual void filterMeshAffectingNeighbours(BaseBlockClass[] neighbours_) {
    // Edits the caller's array in place, so a neighbour whose GameObject is inactive is also
    // missing for the lid step that reuses this array.
    for (int i = 0; i < neighbours_.Length; i++) {
      if (neighbours_[i] != null && !neighbours_[i].gameObject.activeSelf) {
        neighbours_[i] = null;
      }
    }
  }

  /// <summary>
  /// Expects neighbours in the order top, right, bottom, left, exactly four entries.
  /// </summary>
  public virtual void setMesh(BaseBlockClass[] neighbours_) {
    if (_debug) {
      var blockString = "setting mesh with ";

      for (int i = 0; i < neighbours_.Length; i++) {
        if (neighbours_[i] != null)
          blockString += "(" + neighbours_[i].name + ", active: " + neighbours_[i].gameObject.activeSelf + ", ";
      }
      print(blockString + "frame is: " + Time.frameCount);
    }

    filterMeshAffectingNeighbours(neighbours_);

    if (neighbours_.Length != 4) {
      Debug.LogError("the function setMesh in baseblockclass must take 4 baseblocks as argument");
      return;
    }

    if (MiddleMiddle == null) {
      loadMeshes();
    }

    // A side is free when it is empty or when either block refuses the connection.
    var isTopFree    = neighbours_[0] == null || !canConnect(this, neighbours_[0]);
    var isRightFree  = neighbours_[1] == null || !canConnect(this, neighbours_[1]);
    var isBottomFree = neighbours_[2] == null || !canConnect(this, neighbours_[2]);
    var isLeftFree   = neighbours_[3] == null || !canConnect(this, neighbours_[3]);


    var newMesh = BottomSingle;

    var topAndBottomFree = isTopFree && isBottomFree;
    var sidesFree        = isLeftFree && isRightFree;

    // No left or right connection gives a single piece; the bottom flag only chooses between the
    // Bottom and Middle variants, e.g. bottom free gives BottomSingle.
    if (sidesFree) {
      if (isBottomFree)
        newMesh = BottomSingle;
      else
        newMesh = MiddleSingle;
    }
    else if (isLeftFree) {
      // Right side connects but left does not, so a left-end piece is used.
      if (isBottomFree)
        newMesh = BottomLeft;
      else
        newMesh = MiddleLeft;
    }
    else if (isRightFree) {
      if (isBottomFree)
        newMesh = BottomRight;
      else
        newMesh = MiddleRight;
    }
    else if (isBottomFree) {
      // Both sides connect; for example, blocks to the left and right with nothing connectable
      // below give BottomMiddle.
      newMesh = BottomMiddle;
    }
    else {
      newMesh = MiddleMiddle;
    }
    _blockMesh.mesh = newMesh;

    // Reuses the filtered array so the lid matches the chosen mesh.
    updateLid(neighbours_);
  }

  private void Start() {
    // Unity's Start is private here, so subclasses hook in through the virtual OnStart instead.
    OnStart();
  }

  protected virtual void OnStart() {
  }

  // merge islands with nearby islands.
  public virtual void attachToNearbyIslands() {
    // Neighbour islands are visited smallest first, and each connecting neighbour's island absorbs
    // this block's island.
    var neighbours = parent.parentLevel.blockNeighbours(indexInLevel).Where(x=> x!= null).OrderBy(x=> x.parent.blocks.Count);
    foreach (var blockNeighbor in neighbours) {
      if (canConnect(blockNeighbor, this)) {
        blockNeighbor.parent.absorbIsland(parent);
      }
    }
  }

  public void attachNearbyIslands() {
    var neighbours = parent.parentLevel.blockNeighbours(indexInLevel);
    // Steps by two, so only indices 0 and 2, the top and bottom neighbours, are checked.
    for (int i = 0; i < neighbours.Length; i += 2) {
      if (neighbours[i] != null && canConnect(this, neighbours[i])) {
        // Here the direction is reversed: this block's island absorbs the neighbour's island.
        parent.absorbIsland(neighbours[i].parent);
      }
    }
  }

  public BaseBlockClass[] getNeighbours() {
    return parent.parentLevel.blockNeighbours(indexInLevel);
  }

  public void updateIndex() {
    // Only acts when the transform moved since hasChanged was last cleared. It only asks for an
    // index when the direct parent is a LevelClass itself.
    if (transform.hasChanged) {
      var parentLevel = transform.parent.GetComponent<LevelClass>();
      if (parentLevel != null) {
        parentLevel.supposedIndexOfBlock(this);
      }
    }
  }

  public override string ToString() {
    var type  = BlockType.BASE_BLOCK;
    var index = Vector3.zero;
    Material mat = null;
    try {
      type = typeOfBlock;
      index = indexInLevel;
      mat = getMaterial();
    }
    catch (Exception e) {
      // Logs the block name before passing the exception on, so the failing block can be found.
      Debug.LogError("error in tostring of baseblockclass. name is: " + name);
      throw e;
    }

    // A block with no material, such as the spawn point, ends with the index followed straight by
    // ";".
    return string.Empty + type + index +
           (mat != null ? mat.name : string.Empty)
           + ";";
  }
}
