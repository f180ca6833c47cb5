/*
 * Edits a shooting block's settings through integer counters and a trigger-type swipe menu.
 * OnEnter loads the block's values into the UI, and setValues writes them back when the main
 * editor applies. Force, range and trigger range are stored as counter × multiplier, so a counter
 * shows round(value / multiplier). For example, a ShotForce of 27 with multiplier 5 shows 5 and is
 * saved back as 25. Cooldown is copied without a multiplier. The direction buttons change the
 * block at once, without waiting for Apply.
 */
using UnityEngine;
using LevelEditor.Menu.BlockEditing.Internal;
using MyUI;

namespace LevelEditor.Menu.BlockEditing.Internal
{
    public class ShootyBlockEditorClass : BaseBlockEditorClass
    {

        [SerializeField]
        private SwipeMenuClass _triggerTypeSettings;


        [SerializeField]
        private CounterClass _powerCounter;
        [SerializeField]
        private CounterClass _rangeCounter;
        [SerializeField]
        private CounterClass _cooldownCounter;
        [SerializeField]
        private CounterClass _triggerRangeCounter;
        [SerializeField]
        private float _forceMultiplier;
        [SerializeField]
        private float _rangeMultiplier;
        [SerializeField]
        private float _triggerRangeMultiplier;

        private ShootyBlockClass _block;

        public override BaseBlockClass targetBlock
        {
            get
            {
                return _block;
            }
            set
            {
                // The cast yields null for any other block type, so only blocks accepted by
                // canEditBlock should be assigned.
                _block = value as ShootyBlockClass;
            }
        }

        public override bool canEditBlock(BaseBlockClass block_)
        {
            return block_.typeOfBlock == BlockType.SHOOTY_BLOCK;
        }

        protected override void OnSet()
        {
            base.OnSet();
            // Option order must match ShootyBlockClass.ActivationType, since the selected index is
            // cast straight to that enum in setValues.
            _triggerTypeSettings.set(new string[] { "movement", "time" });
        }

        protected override void OnStart(){
            base.OnStart();
        }

        public override void OnEnter()
        {
            base.OnEnter();
            int currentTriggerType = (int)_block.triggerType;
            print("trying to select triggertype " + currentTriggerType);
            _triggerTypeSettings.selectData(currentTriggerType, true);
            _powerCounter.setValue(Mathf.RoundToInt(_block.ShotForce / _forceMultiplier));
            _rangeCounter.setValue(Mathf.RoundToInt(_block.Range / _rangeMultiplier));
            _cooldownCounter.setValue(Mathf.RoundToInt(_block.Cooldown));
            _triggerRangeCounter.setValue(Mathf.RoundToInt(_block.TriggerRange / _triggerRangeMultiplier));
        }


        /// <summary>
        /// Maps the four axis directions to 0–3 clockwise from up and returns -1 for any other
        /// vector.
        /// </summary>
        private int DirectionToIndex(Vector3 direction_)
        {
            if (direction_ == Vector3.up)
                return 0;
            if (direction_ == Vector3.right)
                return 1;
            if (direction_ == Vector3.down)
                return 2;
            if (direction_ == Vector3.left)
                return 3;
            return -1;
        }

        public void OnUp()
        {
            _block.setTargetDirection(Vector3.up);
        }

        public void OnRight()
        {
            _block.setTargetDirection(Vector3.right);
        }

        public void OnDown()
        {
            _block.setTargetDirection(Vector3.down);
        }

        public void OnLeft()
        {
            _block.setTargetDirection(Vector3.left);
        }

        public override void setValues()
        {
            _block.ShotForce = _powerCounter.getValue() * _forceMultiplier;
            _block.Range = _rangeCounter.getValue() * _rangeMultiplier;
            _block.Cooldown = _cooldownCounter.getValue();
            _block.TriggerRange = _triggerRangeCounter.getValue() * _triggerRangeMultiplier;
            _block.triggerType = (ShootyBlockClass.ActivationType)_triggerTypeSettings.currentlySelected;
        }
    }
}
