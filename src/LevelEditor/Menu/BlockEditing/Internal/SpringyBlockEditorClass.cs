/*
 * Edit panel for springy blocks that changes the settings of the block's parent island. OnAwake
 * fills the swipe menu with the labels of the constraint pairs. OnEnter loads the island's
 * normalizedForce divided by _forceMultiplier into the counter, truncated to an int, and selects
 * the matching constraint entry. setValues writes back the counter times the multiplier and the
 * selected constraint. Example: force 7.4 with multiplier 2.5 shows 2 and is saved as 5.
 */
using System.Linq;
using UnityEngine;
using MyCollections;
using MyUI;

namespace LevelEditor.Menu.BlockEditing.Internal
{
    public class SpringyBlockEditorClass : BaseBlockEditorClass
    {
        private SpringyBlockClass _block;
        [SerializeField]
        private CounterClass _forceCounter;
        [SerializeField]
        private SwipeMenuClass _constraintsMenu;
        [SerializeField]
        private float _forceMultiplier;
        public override BaseBlockClass targetBlock
        {
            get
            {
                return _block;
            }
            set
            {
                // `as` gives null for blocks that are not springy; canEditBlock is the type check.
                _block = value as SpringyBlockClass;
            }
        }

        public override bool canEditBlock(BaseBlockClass block_) { return block_.typeOfBlock == BlockType.SPRINGY_BLOCK; }

        protected override void OnAwake()
        {
            base.OnAwake();

            _constraintsMenu.set(
                SpringyIslandClass.stringifiedConstraints.Select(entry => entry.first).ToArray()
                );
        }
        protected override void OnStart()
        {
            base.OnStart();
        }

        public override void OnEnter()
        {
            if (_block == null) { Debug.LogError("enter editor with nullblock"); }
            else if(_block.parent == null)  { Debug.LogError("enter editor with block with nullparent"); }

            _forceCounter.setValue((int)(_block.parent.normalizedForce / _forceMultiplier));
            for (int i = 0; i < SpringyIslandClass.stringifiedConstraints.Length; ++i)
            {
                // Selects each entry whose constraint value equals the island's current
                // constraints.
                if (SpringyIslandClass.stringifiedConstraints[i].second == _block.parent.constraints)
                {
                    _constraintsMenu.selectData(i, true);
                }
            }
            
            base.OnEnter();
        }
        public override void setValues()
        {
            _block.parent.normalizedForce = _forceCounter.getValue() * _forceMultiplier;
            _block.parent.constraints = SpringyIslandClass.stringifiedConstraints[_constraintsMenu.currentlySelected].second;
        }
    }
}
