/*
 * Edits which team a spawn block belongs to with a swipe menu whose index is cast to Team. The
 * options are filled in Awake and the block's team is selected in OnSet. This order holds because
 * the main editor activates this object, running Awake, before it calls set.
 */
using UnityEngine;
using LevelEditor.Menu.BlockEditing.Internal;
using MyUI;
using Gameplay;

namespace LevelEditor.Menu.BlockEditing.Internal
{
    public class SpawnBlockEditorClass : BaseBlockEditorClass
    {

        [SerializeField]
        private SwipeMenuClass _teamSelector;

        private SpawnBlockClass _block;
        public override BaseBlockClass targetBlock
        {
            get
            {
                return _block;
            }
            set
            {
                _block = value as SpawnBlockClass;
            }
        }
        public override bool canEditBlock(BaseBlockClass block_)
        {
            return block_.typeOfBlock == BlockType.SPAWN_POINT;
        }

        protected override void OnAwake()
        {
            base.OnAwake();
            // Option order must match the Team enum values, because indices are cast both ways.
            _teamSelector.set(new string[] { "black team", "white team", "no team" });
        }

        public override void setValues()
        {
            _block.setTeamTag((Team)_teamSelector.currentlySelected);
        }

        protected override void OnSet()
        {
            base.OnSet();

            _teamSelector.selectData((int)_block.TeamTag, true);
        }
    }
}
