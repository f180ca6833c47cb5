/*
 * Lets the player swipe through a list of alternatives, showing only the chosen one, with input
 * read only between entering and exiting. set builds one prefab instance per option text, and
 * setValues prepares the children as hidden, deselected entries. selectData then moves the choice,
 * with optional wraparound, swapping which entry is active. Enter remembers the current choice so
 * cancel can restore it, marks the entries selected instead of the menu, and waits one frame
 * before reading input; confirm or cancel calls Exit, which notifies listeners. Soft enter and
 * soft exit only start and stop input and the arrows.
 */
using MyInput;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Button = MyInput.Button;

namespace MyUI
{
    public class SwipeMenuClass : BaseUIElementClass, Enterable, SoftEnterable
    {
        [SerializeField]
        private Action _positiveDirection;
        [SerializeField]
		private Action _negativeDirection;
		[SerializeField]
        private Button _altPositiveDirection;
        [SerializeField]
		private Button _altNegativeDirection;
		[SerializeField]
        private bool _wrapSelection;
        [SerializeField]
        private bool _debug;
        [SerializeField]
        private RectTransform _dataValuesParent;
        [SerializeField]
        private GameObject _dataValuePrefab;
        [SerializeField]
        private Transform _descriptiveTextsParent;
        /// <summary>
        /// Labels under _descriptiveTextsParent that follow the menu's own selection state.
        /// </summary>
        private Selectable[] _descriptiveTexts;
		[SerializeField]
		private BaseUIElementClass[] _dataValues;
        [SerializeField]
        private Image[] _arrows;

        public int currentlySelected { get { return _currentlySelected; } }
		public int alternativeCount { get { return _dataValues.Length; } }

        /// <summary>
        /// Index shown before the latest change; swapData hides that entry.
        /// </summary>
        private int _previouslySelected;

        /// <summary>
        /// -1 means no entry is chosen; setValues resets to it.
        /// </summary>
        private int _currentlySelected = -1;

        /// <summary>
        /// Choice at the moment of entering, restored silently on cancel.
        /// </summary>
        private int _oldSelected;

        /// <summary>
        /// Set on entering, so the key press that entered the menu is not also read as a swipe.
        /// </summary>
        private bool _waitOneFrame;

		private InputClass[] _inputInstances;

        private EnterableMessage _onExitEvent = new EnterableMessage();

        public void set(params string[] options_)
        {
            if (_debug) print("swipemenu " + name + " set. optionscount is " + options_.Length);
            preSet(options_.Length);
            for(int n = 0; n < options_.Length; ++n)
            {
                // The entries must be TextButtonClass instances for their text to be set.
                TextButtonClass dv = _dataValues[n] as TextButtonClass;
                dv.TextValue = options_[n];
            }
        }

        // clears datavaluesParent and creates id-amount of new things
        private void preSet(int count_)
        {
            // destroying old values
            _dataValues = new BaseUIElementClass[count_];
            if (_dataValuesParent.childCount > 0)
            {
                if (_debug) print("destroying " + _dataValuesParent.childCount + " old texts");
                // Children are destroyed immediately and from the last one down, so setValues in
                // this same call finds only the new instances.
                for (int n = _dataValuesParent.childCount - 1; n >= 0; --n)
                {
                    DestroyImmediate(_dataValuesParent.GetChild(n).gameObject);
                }
            }
            else if(_debug) print("no old texts to destroy");

            // With no options, _dataValues stays empty and setValues is not called, so the current
            // choice is not reset.
            if (count_ == 0) return;

            for (int n = 0; n < count_; ++n)
            {
                GameObject goBuf = Instantiate(_dataValuePrefab);
                goBuf.transform.SetParent(_dataValuesParent);
            }
            setValues();
        }

        public void setValues()
        {

            _dataValues = _dataValuesParent.gameObject.getComponentsInChildrenXLayersDown<BaseUIElementClass>(1, true);
            _currentlySelected = -1;
            if (_debug) print("setvalues in swipemenuclass. frame index: "+Time.frameCount+", datavaluescount: " + _dataValues.Length + ", name is: " + name);
            foreach (BaseUIElementClass data in _dataValues)
            {
                data.gameObject.SetActive(true);
                data.enabled = false;
                var rectTransform = data.GetComponent<RectTransform>();

                // Each entry is stretched to the parent's anchors and scale, so all entries occupy
                // the same spot and only the active one is seen.
                rectTransform.anchorMin = _dataValuesParent.anchorMin;
                rectTransform.anchorMax = _dataValuesParent.anchorMax;
                rectTransform.offsetMin = Vector2.zero;
                rectTransform.offsetMax = Vector2.zero;

				rectTransform.localScale = _dataValuesParent.localScale;

                data.DeSelect();
                // All entries end hidden; none shows until selectData picks one.
                data.gameObject.SetActive(false);
            }
        }

        public void disableValueAt(int index_)
        {
            var datas = _dataValues;
            // Removes the entry from the array without destroying it; for example, length 4 and
            // index 1 leaves entries 0, 2 and 3.
            _dataValues = new BaseUIElementClass[datas.Length - 1];

            for (int n = 0; n < index_;++n)
            {
                _dataValues[n] = datas[n];
            }
            for (int n = index_; n < _dataValues.Length; ++n)
            {
                _dataValues[n] = datas[n + 1];
            }
        }

        protected override void OnAwake()
        {
            if (_debug) print("swipemenu onawake");
            base.OnAwake();
            hideArrows();
            // Disabled until entered, and commonEnter enables it again.
            enabled = false;
            _descriptiveTexts = _descriptiveTextsParent.GetComponentsInChildren<Selectable>();
            foreach(Selectable sel in _descriptiveTexts)
            {
                sel.DeSelect();
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (_debug) print("swipemenu " + name + " start");
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            // happens on the first updatable frame. needed to prevent menu from doing stuff 
			// again and again when there's a delay or something
            if (_waitOneFrame)
            {
                _waitOneFrame = false;
                return;
            }

			// The loop condition rechecks _inputInstances because Exit clears it in the middle of
			// the loop.
			for (int n = 0; _inputInstances != null && n < _inputInstances.Length; ++n)
			{
				if (_inputInstances[n].WasButtonPressed(_positiveDirection) || _inputInstances[n].WasButtonPressed(_altPositiveDirection))
				{
                    selectData(_currentlySelected + 1);
				}
				else if (_inputInstances[n].WasButtonPressed(_negativeDirection) || _inputInstances[n].WasButtonPressed(_altNegativeDirection))
				{
                    selectData(_currentlySelected - 1);
                }
				else if (_inputInstances[n].WasButtonPressed(Action.CANCEL))
                {
                    // selecting old thing
                    selectData(_oldSelected, true);
                    // The restore above is silent; the exit then proceeds as it does with confirm.
                    Exit();
				}
				else if (_inputInstances[n].WasButtonPressed(Action.CONFIRM))
				{
                    Exit();
                }
			}
        }

        /// <summary>
        /// called when player clicks something and index changes
        /// </summary>
        /// <param name="index_">new index of selecteddata</param>
        public void selectData(int index_,bool silent_ = false)
        {
            bool isDenied = false;

            if(_debug) print(
                "swipemenu selectData. frame index: " + Time.frameCount
                + ", previous: " + _previouslySelected
                + ", current: " + _currentlySelected+ ", target: " + index_);

            if(_wrapSelection)
            {
                // Wrapping only handles indexes one step outside the range, which is what the
                // update loop and commonEnter pass.
                int dataCount = _dataValues.Length;
                
                // these checks deny selection in an empty menu
                // or in a menu whose one choice is already selected
                if(dataCount == 0 || (dataCount == 1 && _currentlySelected >= 0 && _currentlySelected < _dataValues.Length))
                {
                    isDenied = true;
                }
                else if(index_ < 0)
                {
                    // Wraps one step below zero to the end: with 3 entries, -1 becomes 2.
                    index_ = (index_ + dataCount)% dataCount;
                }
                else if(index_ >= dataCount)
                {
                    // Wraps past the end: with 3 entries, 3 becomes 0.
                    index_ %= dataCount;
                }
            }
            else if (index_ < 0 || index_ >= _dataValues.Length)
            {
                
                // Without wrapping, moving past either end is refused.
                isDenied = true;
            }

            // A denied move only plays a sound, unless silent_ is set; a move to the entry already
            // shown does nothing at all.
            if(isDenied)
            {
                if(!silent_) AudioManager.instance.playSound(UISoundPlayer.deniedSound);
            }
            else if(index_ != _currentlySelected)
            {
                _previouslySelected = _currentlySelected;
                _currentlySelected = index_;
                swapData();
                if (!silent_) AudioManager.instance.playSound(UISoundPlayer.submitSound);
            }
        }

        private void swapData()
        {
            if (_debug) print("swapdata");
            // Skipped when nothing was chosen before, such as on the first selection after
            // setValues.
            if (_previouslySelected >= 0)
            {
                _dataValues[_previouslySelected].gameObject.SetActive(false);
            }
            _dataValues[_currentlySelected].gameObject.SetActive(true);
        }

        public void Enter(InputClass[] inputInstances_)
        {
            commonEnter(inputInstances_);

            triggerTextSelected(true);
        }

        public void Exit()
        {
            triggerTextSelected(false);

            commonExit();
            _onExitEvent.Invoke(this);
        }

        public void SoftEnter(InputClass[] inputInstances_)
        {
            commonEnter(inputInstances_);
        }

        public void SoftExit()
        {
            commonExit();
        }

        private void commonEnter(InputClass[] inputInstances_)
        {
            _inputInstances = inputInstances_;
            _oldSelected = _currentlySelected;
            _waitOneFrame = true;
            enabled = true;
            // Re-applies the current choice silently. With wrapping, -1 turns into the last entry,
            // so entering a freshly set menu shows its final option; without wrapping, -1 is
            // denied and nothing shows.
            selectData(_currentlySelected, true);
            hideArrows(false);
        }

        private void commonExit()
        {
            _inputInstances = null;
            enabled = false;
            hideArrows();
        }

        private void triggerTextSelected(bool entered_)
        {
            // if entered, make this look deselected and content selected
            SetSelected(!entered_);

            // On exit the reverse holds: the menu looks selected and its entries deselected.
            foreach (BaseUIElementClass data in _dataValues)
            {
                data.SetSelected(entered_);
            }
        }

        public void registerForExit(UnityAction<Enterable> a_)
        {
            _onExitEvent.AddListener(a_);
        }

        public void unRegisterForExit(UnityAction<Enterable> a_)
        {
            _onExitEvent.RemoveListener(a_);
        }

        protected override void OnSelect()
        {
            base.OnSelect();
            foreach(Selectable sel in _descriptiveTexts)
            {
                sel.Select();
            }
        }

        protected override void OnDeSelect()
        {
            base.OnDeSelect();
            foreach(Selectable sel in _descriptiveTexts)
            {
                sel.DeSelect();
            }
        }

        private void hideArrows(bool hidden = true)
        {
            foreach (Image im in _arrows)
            {
                // Hidden arrows become fully transparent rather than inactive.
                im.color = hidden ? new Color(0, 0, 0, 0) : Color.white;
            }
        }
    }
}
