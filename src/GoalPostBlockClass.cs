/*
 * Runs one goal post inside a goal island. It joins goal walls, and goal posts while the island
 * has fewer than four or the post is already one of them; an immutable island accepts only its own
 * blocks. Direction and team live on the island, so copying or loading a post sets them there. The
 * siren's visibility is saved after the base text and read back from args[0].
 */
using System.Linq;
using UnityEngine;

public class GoalPostBlockClass : BaseBlockClass {
  [SerializeField] private Transform _siren;

  public override BlockType typeOfBlock {
    get { return BlockType.GOAL_POST; }
  }

  public override bool isEditable {
    get { return true; }
  }

  /// <summary>
  /// Declares a new parent typed as GoalIslandClass; calls made through a BaseBlockClass reference
  /// still use the base parent.
  /// </summary>
  public GoalIslandClass parent {
    get { return transform.parent != null ? transform.parent.GetComponent<GoalIslandClass>() : null; }
  }

  public bool getSiren() {
    return _siren.gameObject.activeSelf;
  }

  protected override bool canConnectTo(BaseBlockClass block_) {
    var posts            = parent.getAllPosts();
    var baseCanConnect   = base.canConnectTo(block_);
    var isGoalWall       = block_.typeOfBlock == BlockType.GOAL_WALL;
    var isGoalPost       = block_.typeOfBlock == BlockType.GOAL_POST;

    // For example, with four posts on the island, a fifth post outside it is refused while a goal
    // wall is accepted.
    return baseCanConnect && (!parent.immutable || parent.blocks.Contains(block_)) &&
           (isGoalWall || (isGoalPost && (posts.Length < 4 || posts.Contains(block_))));
  }

  public override void set(BaseBlockClass block_) {
    base.set(block_);
    var goalblock = block_ as GoalPostBlockClass;
    if (goalblock == null) {
      return;
    }

    // Changes the island shared by all its blocks, not just this post.
    parent.setDirection((Vector3)goalblock.parent.Direction);
    setSiren(goalblock._siren.gameObject.activeSelf);
    parent.setTeam(goalblock.parent.teamTag);
  }

  public void setDirection(Vector2 direction_) {
    // Turns the siren about z: right 0, up 90, left 180, down 270; any other vector leaves it as
    // it was.
    if (direction_ == Vector2.right) {
      _siren.localRotation = Quaternion.Euler(0, 0, 0);
    }
    else if (direction_ == Vector2.up) {
      _siren.localRotation = Quaternion.Euler(0, 0, 90);
    }
    else if (direction_ == Vector2.left) {
      _siren.localRotation = Quaternion.Euler(0, 0, 180);
    }
    else if (direction_ == Vector2.down) {
      _siren.localRotation = Quaternion.Euler(0, 0, 270);
    }
  }

  public void setSiren(bool active_) {
    _siren.gameObject.SetActive(active_);
  }

  // A post read back from a level file gets its siren as written, and its goal's direction
  // and team material, which the goal island's line read before the post existed.
  public override void set(string[] args) {
    setSiren(bool.Parse(args[0]));
    setDirection(parent.Direction);
    setMaterial(parent.parentLevel.EnvironmentData.getGoalPostMaterial(parent.teamTag));
  }

  public override string ToString() {
    // Appends " True" or " False", which bool.Parse reads back in set(string[]).
    return base.ToString() + " " + getSiren();
  }
}
