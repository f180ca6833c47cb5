/*
 * Runs one goal wall of a goal island, using the same joining rule as goal posts. Walls in a
 * different enabled state from this wall count as absent when its mesh is built. An immutable
 * island keeps its walls' meshes and lids untouched. A wall's enabled state is its GameObject's
 * active flag; it is saved after the base text and read back as args[0].
 */
using System.Linq;
using UnityEngine;

public class GoalWallBlockClass : BaseBlockClass {
  [SerializeField] private Transform _lidParent;

  public override BlockType typeOfBlock {
    get { return BlockType.GOAL_WALL; }
  }

  public override bool isEditable {
    get { return true; }
  }

  public GoalIslandClass parent {
    get { return transform.parent != null ? transform.parent.GetComponent<GoalIslandClass>() : null; }
  }

  protected override bool canConnectTo(BaseBlockClass block_) {
    var posts = parent.getAllPosts();
    var baseCanConnect = base.canConnectTo(block_);
    var isGoalWall = block_.typeOfBlock == BlockType.GOAL_WALL;
    var isGoalPost = block_.typeOfBlock == BlockType.GOAL_POST;

    // An immutable island only joins blocks it already contains; otherwise walls always join, and
    // posts join until four exist or if already counted.
    return baseCanConnect && (!parent.immutable || parent.blocks.Contains(block_))
           && (isGoalWall || (isGoalPost && (posts.Length < 4 || posts.Contains(block_))));
  }

  public override void set(BaseBlockClass block_) {
    base.set(block_);
    var gwC = block_ as GoalWallBlockClass;
    if (gwC == null) {
      return;
    }

    // Sets direction on the shared island, so every block of it turns with this copy.
    parent.setDirection((Vector3)gwC.parent.Direction);
    setEnabled(gwC.getEnabled());
  }

  /// <summary>
  /// Does not call the base filter, so an inactive block that is not a wall still counts as a
  /// neighbour here.
  /// </summary>
  protected override void filterMeshAffectingNeighbours(BaseBlockClass[] neighbours_) {
    for (int i = 0; i < neighbours_.Length; i++) {
      var nGwC = neighbours_[i] as GoalWallBlockClass;
      // For example, a disabled wall beside an enabled one treats it as empty, while two disabled
      // walls still join.
      if (nGwC != null && nGwC.getEnabled() != getEnabled()) {
        neighbours_[i] = null;
      }
    }
  }

  public override void setMesh(BaseBlockClass[] neighbours_) {
    // Skipping the base call also skips its updateLid, so the lid keeps its current state.
    if (!parent.immutable)
      base.setMesh(neighbours_);
  }

  public void setDirection(Vector2 direction_) {
    // Rotates the lid parent about z by the same angles the post uses for its siren.
    if (direction_ == Vector2.right) {
      _lidParent.localRotation = Quaternion.Euler(0, 0, 0);
    }
    else if (direction_ == Vector2.up) {
      _lidParent.localRotation = Quaternion.Euler(0, 0, 90);
    }
    else if (direction_ == Vector2.left) {
      _lidParent.localRotation = Quaternion.Euler(0, 0, 180);
    }
    else if (direction_ == Vector2.down) {
      _lidParent.localRotation = Quaternion.Euler(0, 0, 270);
    }
  }

  public bool getEnabled() {
    return gameObject.activeSelf;
  }

  public void setEnabled(bool enabled_) {
    // Deactivating the GameObject hides the wall and turns its colliders off.
    gameObject.SetActive(enabled_);
  }

  // A wall read back from a level file keeps its enabled state (else the goal's open side
  // comes back walled up), and gets its goal's direction and team material.
  public override void set(string[] args) {
    setEnabled(bool.Parse(args[0]));
    setDirection(parent.Direction);
    setMaterial(parent.parentLevel.EnvironmentData.getGoalPostMaterial(parent.teamTag));
  }

  public override string ToString() {
    return base.ToString() + " " + getEnabled();
  }

  private void OnTriggerEnter(Collider col_) {
    // Logs the name of every collider entering a trigger on this wall.
    print(col_.name + " entered a trigger on a goalwallblock");
  }
}
