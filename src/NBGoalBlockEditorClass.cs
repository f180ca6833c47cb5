/*
 * Edits the team of a goal island through any of its blocks. The target block is stored as that
 * block's parent island, and reading targetBlock returns the island's first block. Both team
 * options are cast to Team, so their order must match the enum. The options are filled in Awake
 * before OnSet selects the island's current team.
 */
using UnityEngine;
using LevelEditor.Menu.BlockEditing.Internal;
using MyUI;
using Gameplay;

public class NBGoalBlockEditorClass : BaseBlockEditorClass {

    private GoalIslandClass _island;
    [SerializeField]
    private SwipeMenuClass _teamSelector;
    public override BaseBlockClass targetBlock
    {
        get
        {
            return _island.blocks[0];
        }
        set
        {
            _island = value.parent as GoalIslandClass;
        }
    }


    protected override void OnAwake()
    {
        base.OnAwake();
        _teamSelector.set(new string[] { "black team", "white team" });
    }

    protected override void OnSet()
    {
        base.OnSet();
        _teamSelector.selectData((int)_island.teamTag, true);
    }

    public override bool canEditBlock(BaseBlockClass block_)
    {
        return block_.parent.type == IslandType.GOAL_ISLAND;
    }

    public override void setValues()
    {
        _island.setTeam((Team)_teamSelector.currentlySelected);
    }
}
