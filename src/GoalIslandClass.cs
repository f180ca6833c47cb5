/*
 * A goal island that belongs to one team and faces one direction is built from goal post and goal
 * wall blocks. It saves its team and direction after the base island data and reads them back from
 * a space-separated string. Active child trigger dispatchers report a ball entering the goal, and
 * the report is passed to the Nootball game mode. Flipping the goal, or setting its direction or
 * team, updates every post and wall. The static helpers build a goal between two posts, check that
 * a goal area is free, and test whether two indexes lie on one axis.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using System.Linq;

public class GoalIslandClass : BaseIslandClass
{
    /// <summary>
    /// Special event trigered on unity's editor to signal that we scored a goal!..
    /// </summary>
    #region events
    UnityEvent _onGoalMade = new UnityEvent();
    #endregion

    [SerializeField]
    Gameplay.Team _teamTag = Gameplay.Team.BLUE_TEAM;

    public Gameplay.Team teamTag
    {
        get { return _teamTag; }
    }

    public override IslandType type
    {
        get { return IslandType.GOAL_ISLAND; }
    }
    #region goalds specific methods

    [SerializeField]
    bool _immutable = false;

    [SerializeField]
    Vector2 _direction;
    public bool immutable
    {
        get { return _immutable; }
        set { _immutable = value; }
    }
    public Vector2 Direction
    {
        get { return _direction; }
    }
    public Vector3 getPosition()
    {
        // Averages the world positions of all blocks in the island by dividing their sum by the
        // block count.
        return blocks.Select(x => x.transform.position).Sum() / (float)blocks.Count;
    }
    public GoalWallBlockClass[] getAllWalls()
    {
        // Keeps only blocks whose runtime type is GoalWallBlockClass, in the order of the block
        // list.
        return blocks.Where(x => x is GoalWallBlockClass).Select(x => x as GoalWallBlockClass).ToArray();
    }
    public GoalPostBlockClass[] getAllPosts()
    {
        return blocks.Where(x => x is GoalPostBlockClass).Select(x => x as GoalPostBlockClass).ToArray();
    }
    public void AddOnGoalMadeListener(UnityAction func_)
    {
        _onGoalMade.AddListener(func_);
    }
    public void RemoveOnGoalMadeListener(UnityAction func_)
    {
        _onGoalMade.RemoveListener(func_);
    }
    #endregion
    protected override void OnAwake()
    {
        base.OnAwake();
        // The default GetComponentsInChildren overload skips inactive children, so only
        // dispatchers that are active when Awake runs are subscribed.
        var lidColliders = GetComponentsInChildren<CollisionMessageDispatcher>();
        foreach (var col in lidColliders)
        {
            col.OnTriggerEnterCallback.AddListener(OnLidTriggerEnter);
        }
    }

    protected override void OnRefreshBlocks()
    {
        base.OnRefreshBlocks();
    }

    // Team and direction are written to the level file and read back ("TEAM x y"), so a goal
    // read from its file keeps both.
    public override string parseIsland()
    {
        return base.parseIsland() + " " + _teamTag + " " + _direction.x + " " + _direction.y;
    }

    public override void setData(string str_)
    {
        // Expects "TEAM x y". Enum.Parse is case-sensitive, and float.Parse uses the current
        // culture. Fewer than three fields throws.
        string[] data = str_.Split(' ');
        _teamTag = (Gameplay.Team)Enum.Parse(typeof(Gameplay.Team), data[0]);
        _direction = new Vector2(float.Parse(data[1]), float.Parse(data[2]));
    }

    public void flip()
    {
        // Only the four axis unit vectors are reversed. Any other direction is kept, but walls and
        // posts are still toggled below.
        if (_direction == Vector2.right)
            setDirection(Vector2.left);
        else if (_direction == Vector2.up)
            setDirection(Vector2.down);
        else if (_direction == Vector2.left)
            setDirection(Vector2.right);
        else if (_direction == Vector2.down)
            setDirection(Vector2.up);
        // Toggling every wall swaps the enabled row with the disabled row that generateGoal builds
        // behind it.
        foreach (var wall in getAllWalls())
        {
            wall.setEnabled(!wall.getEnabled());
        }
        foreach (var post in getAllPosts())
        {
            post.setSiren(!post.getSiren());
            // This runs after the wall loop, so each post's mesh is chosen from neighbours in
            // their toggled state.
            post.setMesh(parentLevel.blockNeighbours(post.indexInLevel, x => x.gameObject.activeSelf));
        }
    }
    /// <summary>
    /// The Vector3 is stored as a Vector2, so its z is dropped. Posts and walls receive the full
    /// vector.
    /// </summary>
    public void setDirection(Vector3 direction_)
    {
        this._direction = direction_;
        foreach (var post in getAllPosts())
        {
            post.setDirection(direction_);
        }
        foreach (var wall in getAllWalls())
        {
            wall.setDirection(direction_);
        }
    }
    public void setTeam(Gameplay.Team team_)
    {
        _teamTag = team_;
        foreach (var block in this.blocks)
        {
            // Every block, walls included, gets the goal post material for the new team.
            block.setMaterial(parentLevel.EnvironmentData.getGoalPostMaterial(teamTag));
        }
    }

    void OnLidTriggerEnter(CollisionMessageDispatcher origin, Collider col_)
    {
        // The ball's FootBallPowerupClass component is passed to the game mode together with this
        // goal.
        if (col_.tag == "Football")
        {
            (LevelClass.Instance.GameMode as Gameplay.Gamemodes.Nootball.NootballGamemode).OnGoalMade(this, col_.GetComponent<FootBallPowerupClass>());
        }
    }
    #region static methods

    /// <summary>
    /// Worked example: first post (5,0), second post (1,0), island direction (0,1). dir becomes
    /// (4,0) and dist becomes 4, so dir is normalised to (1,0) and dist drops to 3. Walls go at
    /// (2,0), (3,0) and (4,0), with disabled walls at y=-1. New posts go at (1,-1) and (5,-1).
    /// Stepping by dir lands on whole cells only when the posts share an axis, which is what
    /// areIndexesAligned tests.
    /// </summary>
    public static GoalIslandClass generateGoal(LevelClass level_, GoalPostBlockClass firstPost_, GoalPostBlockClass secondPost_)
    {
        var islandP = firstPost_.parent;
        // Cleared while blocks are added, then set again at the end.
        islandP.immutable = false;
        // Moves the second post onto the first post's island so that the whole goal is one island.
        if (secondPost_.parent != islandP)
        {
            secondPost_.parent.detachBlock(secondPost_);
            islandP.attachBlock(secondPost_);
        }
        var gDir = islandP.Direction;
        var dir = firstPost_.indexInLevel - secondPost_.indexInLevel;
        var dist = Mathf.RoundToInt(dir.magnitude);
        dir *= 1 / (float)dist;
        dist--;
        var gp = level_.addBlockAt(secondPost_.indexInLevel - (Vector3)gDir, BlockType.GOAL_POST, islandP) as GoalPostBlockClass;
        gp.setSiren(true);
        for (int i = 0; i < dist; i++)
        {
            var pos = secondPost_.indexInLevel + (dir * (i + 1));
            var w = level_.addBlockAt(pos - (Vector3)gDir, BlockType.GOAL_WALL, islandP) as GoalWallBlockClass;
            w.setEnabled(false);
            w = level_.addBlockAt(pos, BlockType.GOAL_WALL, islandP) as GoalWallBlockClass;
        }
        var walls = islandP.getAllWalls();
        foreach (var wall in walls)
        {
            wall.setEnabled(!wall.getEnabled());
        }
        // Only walls that are enabled after the toggle get a mesh built from their neighbours.
        foreach (var wall in walls.Where(x => x.getEnabled()))
        {
            wall.setMesh(level_.blockNeighbours(wall.indexInLevel));
        }
        foreach (var block in islandP.getAllPosts())
            block.setMesh(level_.blockNeighbours(block.indexInLevel));
        gp = level_.addBlockAt(firstPost_.indexInLevel - (Vector3)gDir, BlockType.GOAL_POST, islandP) as GoalPostBlockClass;
        gp.setSiren(true);
        // The original posts lose their siren, and the new outer posts carry it.
        firstPost_.setSiren(false);
        secondPost_.setSiren(false);
        islandP.setDirection(gDir);
        islandP.immutable = true;
        return null;
    }
    /// <summary>
    /// Check if goal region in given coordinates is not intersecting
    /// with any non-free coordinates in level.
    /// </summary>
    /// <returns><c>true</c>, if generate goal at was couldn, <c>false</c> otherwise.</returns>
    /// <param name="level_">Level_.</param>
    /// <param name="goalDirection_">Goal direction from post to inside.</param>
    /// <param name="firstPostIndex_">First post index.</param>
    /// <param name="secondPostIndex_">Second post index.</param>
    public static bool couldGenerateGoalAt(LevelClass level_, Vector3 goalDirection_, Vector3 firstPostIndex_, Vector3 secondPostIndex_)
    {
        IEnumerable<BaseBlockClass> blocks = level_.getLevelBlocks();
        // Each spawn point adds two entries, so the capacity counts them twice.
        var occupiedIndexes = new List<Vector3>(blocks.Count() + blocks.Count(x => x.typeOfBlock == BlockType.SPAWN_POINT || x.typeOfBlock == BlockType.PICKUP_SPAWN_POINT));
        // The first post's own cell is left out, because the goal is built on that post.
        blocks = blocks.Where(x => x.indexInLevel != firstPostIndex_);
        //taking into account blocks and their upper layers, if it is spawn point
        foreach (var bl in blocks)
        {
            occupiedIndexes.Add(bl.indexInLevel);
            if (bl.typeOfBlock == BlockType.PICKUP_SPAWN_POINT || bl.typeOfBlock == BlockType.SPAWN_POINT)
            {
                // A spawn point also blocks the cell above it.
                occupiedIndexes.Add(bl.indexInLevel + Vector3.up);
            }
        }
        //determining goal block
        var goalRect = new Rect(firstPostIndex_, secondPostIndex_ - goalDirection_ - firstPostIndex_);
        var negativeWidth = goalRect.width < 0;
        var negativeHeight = goalRect.height < 0;
        var intersect = false;
        var point1 = new Vector3(goalRect.x + (negativeWidth ? goalRect.width : 0), goalRect.y + (negativeHeight ? goalRect.height : 0));
        var point2 = new Vector2(point1.x + goalRect.width * (negativeWidth ? -1 : 1), point1.y + goalRect.height * (negativeHeight ? -1 : 1));
        foreach (var index in occupiedIndexes)
        {
            // Both bounds are inclusive, and z is ignored.
            if (index.x >= point1.x
                && index.x <= point2.x
                && index.y >= point1.y
                && index.y <= point2.y)
            {
                intersect = true;
                break;
            }
        }
        return !intersect;
    }

    public static bool areIndexesAligned(Vector3 v1, Vector3 v2)
    {
        // True only when exactly one of x and y differs, using exact float comparison. z is
        // ignored, and identical indexes give false.
        return (v1.x == v2.x && v1.y != v2.y) || (v1.y == v2.y && v1.x != v2.x);
    }
    #endregion
}
