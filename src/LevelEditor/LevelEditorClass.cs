/*
 * Runs an in-game level editor. Awake loads themes and block prefabs, builds an empty level,
 * spawns the place marker, selects the first block type, turns off the gameplay camera controller
 * and depth of field, and fetches one input instance per player. Each Update reads every player's
 * input in turn for marker movement, placing and removing, zoom, rotation and mode switches.
 * Opening the menu or the block editor disables this component until their exit callbacks enable
 * it again. The marker is tracked as a float position that currentTile rounds to a grid cell; on
 * each cell change the placing rules are stored in the marker's can-place flag, which placeBlock
 * then reads.
 */
using System.Linq;
using UnityEngine;
using MyInput;
using MyUI;

namespace LevelEditor
{
    public class LevelEditorClass : MonoBehaviour
    {
        [SerializeField] private Button _nextEnvironment;
        [SerializeField] private Button _previousEnvironment;
        /// <summary>
        /// Tiles per second the marker travels once a direction has been held for at least
        /// _markerMoveDelay seconds; a single press always moves exactly one tile.
        /// </summary>
        [SerializeField] private float _markerMoveSpeed = 10.0f;
        [SerializeField] private float _markerMoveDelay = 0.5f;
        [SerializeField] private float _cameraMoveSpeed = 10.0f;
        [SerializeField] private float _cameraMoveDelay = 0.5f;
        /// <summary>
        /// Instantiated by newLevel; any previous level object is destroyed first.
        /// </summary>
        [SerializeField] private LevelClass emptyLevelPrefab;
        [SerializeField] private Menu.LevelEditorMenuClass menu;
        [SerializeField] private UnityEngine.UI.Image _blockTypeDisplayer;
        [SerializeField] private GameObject _ui;
        [SerializeField] private GameObject _placeMarkerPrefab;
        /// <summary>
        /// Created by instantiatePreviewBlock. Its can-place flag is the only thing canPlaceBlock
        /// checks, so updateCanPlace must run whenever the cell, the block type or the occupancy
        /// changes.
        /// </summary>
        private LevelEditorMarkerClass _marker;

        [SerializeField] private Menu.BlockEditing.MainBlockEditorClass _blockEditor;
        private ThemeData[] _availableEnvironments;
        /// <summary>
        /// Index into _availableEnvironments; the next and previous environment steps wrap it
        /// around the array length.
        /// </summary>
        private int _currentEnvIndex;
        private LevelClass _level;
        /// <summary>
        /// One entry per player slot; slot i holds the input instance for player number i + 1.
        /// </summary>
        private InputClass[] _inputInstances;
        
        // checks if there are any goal posts to the currentTile, if there is and this is another goal post, it makes a goal. otherwise it turns it in as an incomplete goal post
        [SerializeField] private GoalPostBlockClass _incompleteGoal;
		
		


        /// <summary>
        /// The order of this array is the cycle that LB and RB step through.
        /// </summary>
        private readonly BlockType[] _availableBLockTypes = new BlockType[] {
            BlockType.BASE_BLOCK,
            BlockType.SPAWN_POINT,
            BlockType.PICKUP_SPAWN_POINT,
            BlockType.SPRINGY_BLOCK,
            BlockType.SHOOTY_BLOCK,
            BlockType.GOAL_POST
        };
        /// <summary>
        /// Starts at -1 so the nextBlockType call in Awake lands on index 0: (-1 + 1) % 6 = 0,
        /// which is BASE_BLOCK. Reading currentBlockType before that call would index -1 and throw.
        /// </summary>
        private int _currentBlockTypeIndex = -1;
        private BlockType currentBlockType { get { return _availableBLockTypes[_currentBlockTypeIndex]; } }

        /// <summary>
        /// Visible width of the view, in blocks, from which calculateCameraDistance derives the
        /// camera's z. Zooming changes it in steps of 2 and clamps it to 24..60.
        /// </summary>
        [SerializeField] private int _frustumBlockWidth;
        [SerializeField] private int _frustumMinBlockWidth;
        /// <summary> the value of the marker in rounded values is the currentTile. holds the value of the marker in floating point to allow to allow dealy </summary>
        [SerializeField] private Vector2 _markerPos;
        /// <summary>
        /// Bounds for _markerPos in tile units, recomputed every frame by updateMarkerMinMaxValues
        /// from the camera viewport and inset by one tile on each side.
        /// </summary>
        [SerializeField] private Vector2 _markerMinValue;
        [SerializeField] private Vector2 _markerMaxValue;

        /* read only properties */
        public Vector2 currentTile { get{ return new Vector2(Mathf.Round(_markerPos.x), Mathf.Round(_markerPos.y)); } }

        /// <summary>
        /// Forwards to the current level, so _level must already exist when this is read or set.
        /// </summary>
        public bool isDirty { get { return _level.isDirty; } set { _level.isDirty = value; } }

        /// <summary>
        /// Switches the renderers only, so the marker object and its can-place flag stay alive
        /// while hidden.
        /// </summary>
        public void setMarkerHidden(bool hidden_)
        {
            foreach (Renderer r in _marker.GetComponentsInChildren<Renderer>())
            {
                r.enabled = !hidden_;
            }
        }

        /** loads all themes as better as it can */
        private void loadEnvironments() { _availableEnvironments = ThemeDataHolder.getThemeDatas(); }

        private void Awake()
        {
            // Must come before newLevel, which indexes _availableEnvironments with
            // _currentEnvIndex.
            loadEnvironments();
            updateCameraDistance();
            // The prefabs are stored statically on LevelClass, so they are loaded once and reused
            // by later editor sessions.
            if (!LevelClass.blockPrefabsLoaded) { LevelClass.loadBlockPrefabs(); }
            newLevel();
            
            // to clean up all para when needed
            Camera[] cams = Camera.main.GetComponentsInChildren<Camera>();
            // Picks the child camera whose culling mask is exactly the Background Objects layer.
            Camera cam = cams.First(x => x.cullingMask == LayerMask.GetMask("Background Objects"));
            if(cam != null)
            {
                cam.gameObject.SetActive(false);
                cam.gameObject.SetActive(true);
            }

            // instantiate new place marker prefab
            instantiatePreviewBlock();

            // Needs _marker and _level, because it ends in updateCanPlace; that is why it runs
            // after newLevel and instantiatePreviewBlock.
            nextBlockType();

            // disable player camera controller
            Camera.main.GetComponent<CameraController>().enabled = false;
			
			// disable DOF from the get go
			Camera.main.GetComponent<UnityStandardAssets.ImageEffects.DepthOfField>().enabled = false;

            // creates input instance and assigns a controller to each player
            setupInput();
            
            // Gives the menu a reference back to this editor.
            menu.set(this);
        }
        public string getMenuMusic() { return GlobalVariables.instance.getMenuMusic(); }

        private void instantiatePreviewBlock()
        {
            // Destroys any earlier marker, so at most one preview exists.
            if(_marker != null) { Destroy(_marker.gameObject); }
            _marker = Instantiate(_placeMarkerPrefab, currentTile, Quaternion.identity).GetComponent<LevelEditorMarkerClass>();
            _marker.name = "preview block";
            // Puts the marker and every child on the Default layer.
            _marker.gameObject.setLayerRecursively(LayerMask.NameToLayer("Default"));
        }

        /// <summary>
        /// initializes the input handler for the level editor.
        /// </summary>
        private void setupInput()
        {
            _inputInstances = new InputClass[GlobalVariables.instance.maxPlayerCount];
            for (int i = 0; i < _inputInstances.Length; ++i)
            {
                _inputInstances[i] = InputClass.GetInputInstance(i + 1);
            }

            // Sized like _inputInstances, so handleNavigation can index both with the same player
            // slot.
            buttonDownTime = new float[GlobalVariables.instance.maxPlayerCount];
        }

        /// <summary>
        /// Time of each player's last initial direction press. All four directions share one entry,
        /// so pressing any direction restarts the hold delay for all of them.
        /// </summary>
        float[] buttonDownTime;

        private void Update()
        {
            // Players are handled one after another in the same frame, so two players can each
            // move, place or switch types within one Update.
            for(int i = 0; i < _inputInstances.Length; ++i)
            {
                handleNavigation(i);
                handleBlockPlacing(i);
                handleCameraControl(i);
                handleRotation(i);
                // START hands every player's input to the menu and disables this component, which
                // stops Update until OnMenuExit enables it again; the remaining players in this
                // loop are still processed this frame.
                if (_inputInstances[i].WasButtonPressed(Action.START))
                {
                    menu.Enter(_inputInstances);
                    menu.registerForExit(OnMenuExit);
                    _ui.SetActive(false);
                    enabled = false;
                }
                // This chain lets each player trigger at most one of block-type cycling,
                // environment cycling, refresh or block editing per frame, checked in this order.
                if (_inputInstances[i].WasButtonPressed(Button.LB))
                {
                    nextBlockType();
                }
                else if (_inputInstances[i].WasButtonPressed(Button.RB))
                {
                    previousBlockType();
                }
                else if (_inputInstances[i].WasButtonPressed(_nextEnvironment))
                {
                    nextEnvironment();
                }
                else if (_inputInstances[i].WasButtonPressed(_previousEnvironment))
                {
                    previousEnvironment();
                }

                else if (_inputInstances[i].WasButtonPressed(Button.Y))
                {
                    _level.refreshBlocks();
                }

                else if (_inputInstances[i].WasButtonPressed(Button.X))
                {
                    // X opens the block editor only when the current cell holds a block marked as
                    // editable.
                    BaseBlockClass block = _level.blockWithKey(currentTile);
                    if (block != null && block.isEditable)
                    {
                        _blockEditor.set(block);
                        _blockEditor.Enter(_inputInstances);
                        _blockEditor.registerForExit(OnBlockEditorExit);
                        _ui.SetActive(false);
                        enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// resets the last tile to the current tile if this tile is not the same atm.
        /// this is here to make sure the tile is reset at the latest possible stage.
        /// removing the need to check for pressing and down events which removes inconsistencies with single players having buttons pressed at the same time
        /// </summary>
        Vector2 _lastTile;
        /// <summary>
        /// LateUpdate runs after every Update, so throughout the next frame's Update _lastTile
        /// still holds the previous frame's cell. That is what lets handleBlockPlacing notice that
        /// the cell has changed.
        /// </summary>
        private void LateUpdate()
        {
            _lastTile = currentTile;
            // Resets the static island counter so it only counts calls made within one frame.
            if (BaseIslandClass.addToIslandCalls > 0)
            {
                BaseIslandClass.addToIslandCalls = 0;
            }
        }

        /// <summary>
        /// register input from the managed inputs and get the correct player.
        /// this allows for movement. obs. multiple player support is not implemented as of yet. 
        /// </summary>
        private void handleNavigation(int i_)
        {
            // Captures the cell before moving, so the marker and the placing rules are updated
            // only when the rounded cell actually changes.
            Vector2 tileBeforeMove = currentTile;

            // we need to do the pressed calls earlier than the y /x  calls others wise we will move 2x speed on move delay
            if (_inputInstances[i_].WasButtonPressed(Action.MOVE_DOWN))
            {
                // A press jumps exactly one tile and restarts the hold timer. Once held past the
                // delay, movement is continuous: at speed 10 and 60 fps that is about 0.167 tiles
                // per frame, or roughly one cell every 6 frames.
                buttonDownTime[i_] = Time.time;
                _markerPos.y = _markerPos.y - 1;
            }
            else if (_inputInstances[i_].IsButtonDown(Action.MOVE_DOWN) && (Time.time - buttonDownTime[i_]) >= _markerMoveDelay)
            {
                _markerPos.y = _markerPos.y - _markerMoveSpeed * Time.deltaTime;
            }

            if (_inputInstances[i_].WasButtonPressed(Action.MOVE_UP))
            {
                buttonDownTime[i_] = Time.time;
                _markerPos.y = _markerPos.y + 1;
            }
            else if (_inputInstances[i_].IsButtonDown(Action.MOVE_UP) && (Time.time - buttonDownTime[i_]) >= _markerMoveDelay)
            {
                _markerPos.y = _markerPos.y + _markerMoveSpeed * Time.deltaTime;
            }

            if (_inputInstances[i_].WasButtonPressed(Action.MOVE_LEFT))
            {
                buttonDownTime[i_] = Time.time;
                _markerPos.x = _markerPos.x - 1;
            }
            else if (_inputInstances[i_].IsButtonDown(Action.MOVE_LEFT) && (Time.time - buttonDownTime[i_]) >= _markerMoveDelay)
            {
                _markerPos.x = _markerPos.x - _markerMoveSpeed * Time.deltaTime;
            }

            if (_inputInstances[i_].WasButtonPressed(Action.MOVE_RIGHT))
            {
                buttonDownTime[i_] = Time.time;
                _markerPos.x = _markerPos.x + 1;
            }
            else if (_inputInstances[i_].IsButtonDown(Action.MOVE_RIGHT) && (Time.time - buttonDownTime[i_]) >= _markerMoveDelay)
            {
                _markerPos.x = _markerPos.x + _markerMoveSpeed * Time.deltaTime;
            }

            // Keeps the marker inside the visible area computed from the camera.
            _markerPos = new Vector2(
                Mathf.Clamp(_markerPos.x, _markerMinValue.x, _markerMaxValue.x),
                Mathf.Clamp(_markerPos.y, _markerMinValue.y, _markerMaxValue.y)
                );

            // if we have moved between tiles then we update the selected block position
            if (tileBeforeMove != currentTile)
            {
                // Plays the navigation sound and moves the preview; while a goal post is pending,
                // its direction is set from the new cell before the placing rules are checked.
                updateMarkerPosition();
                // check if the new tile lets us place the block
                if(_incompleteGoal != null) { updateGoalDirection(); }
                updateCanPlace();
            }
        }
        private void handleBlockPlacing(int i_)
        {
            // A press places only if the marker's flag allows it. B removes only when CONFIRM did
            // not place this frame.
            if (_inputInstances[i_].WasButtonPressed(Action.CONFIRM) && canPlaceBlock()) // if we have pressed to place a block and it can be placed, place it
            {
                placeBlock();
            }
            else if(_inputInstances[i_].WasButtonPressed(Button.B))
            {
                removeBlock();
            }

            // Drag painting: held buttons act once for each new cell. Because handleNavigation has
            // already run, this compares the cell reached this frame with the one from the end of
            // the previous frame.
            if (currentTile != _lastTile)
            {
                if (_inputInstances[i_].IsButtonDown(Action.CONFIRM) && canPlaceBlock()) // if we have pressed to place a block and it can be placed, place it
                {
                    placeBlock();
                }
                else if (_inputInstances[i_].IsButtonDown(Button.B))
                {
                    removeBlock();
                }
            }
        }
        private void handleCameraControl(int i_)
        {
            if(_inputInstances[i_].WasButtonPressed(Button.DPAD_DOWN))
            {
                // DPAD_DOWN widens the view by 2 blocks and DPAD_UP narrows it; for example 60 + 2
                // is clamped back to 60.
                _frustumBlockWidth = _frustumBlockWidth + 2;
                _frustumBlockWidth = Mathf.Clamp(_frustumBlockWidth, 24, 60);
                updateCameraDistance();
            }
            if (_inputInstances[i_].WasButtonPressed(Button.DPAD_UP))
            {
                _frustumBlockWidth = _frustumBlockWidth - 2;
                _frustumBlockWidth = Mathf.Clamp(_frustumBlockWidth, 24, 60);
                updateCameraDistance();
            }
            // Runs every frame, not only after a zoom, so the marker bounds always follow the
            // camera.
            updateMarkerMinMaxValues();
        }
        private void handleRotation(int i_)
        {
            // Rotation applies only to a shooty block, or to any block whose parent is a goal
            // island, at the current cell.
            BaseBlockClass block = _level.blockWithKey(currentTile);
            ShootyBlockClass shootyBlock = block as ShootyBlockClass;
            if(shootyBlock != null)
            {
                Vector3 dirBefore = shootyBlock.targetDirection;

                if (_inputInstances[i_].WasButtonPressed(Button.DPAD_LEFT))
                {
                    shootyBlock.rotate(false);
                }
                else if(_inputInstances[i_].WasButtonPressed(Button.DPAD_RIGHT))
                {
                    shootyBlock.rotate(true);
                }
                // Parsed as (dirBefore == up) != (new == up): neighbour lids are refreshed only
                // when the block starts or stops pointing up, and only solid neighbours are
                // passed.
                if(dirBefore != shootyBlock.targetDirection && dirBefore == Vector3.up != (shootyBlock.targetDirection == Vector3.up) )
                {
                    BaseBlockClass[] neighbours = _level.blockNeighbours(shootyBlock.indexInLevel, x => x.isSolid);
                    foreach(BaseBlockClass n in neighbours)
                    {
                        if(n != null)
                        {
                            n.updateLid(null);
                        }
                    }
                }
            }
            else if(block != null && block.parent is GoalIslandClass)
            {
                if (_inputInstances[i_].WasButtonPressed(Button.DPAD_LEFT) || _inputInstances[i_].WasButtonPressed(Button.DPAD_RIGHT))
                {
                    (block.parent as GoalIslandClass).flip();
                }
            }
        }

        private void placeBlock()
        {
            // A null result means nothing was placed, so neither the flags nor the goal state
            // change.
            BaseBlockClass newBlock = _level.addBlockAt(currentTile, currentBlockType, null);
            if (newBlock != null)
            {
                // Marks the cell as unplaceable right away because it is now occupied; this also
                // stops a second placement from the drag check in the same frame.
                updateCanPlace(false);
                if (!isDirty) { isDirty = true; }
                if (newBlock.typeOfBlock == BlockType.GOAL_POST && newBlock is GoalPostBlockClass)
                {
                    // The first goal post stays pending, with its island made mutable. The second
                    // one builds the goal between the two posts and then clears the pending post.
                    if (_incompleteGoal == null)
                    {
                        _incompleteGoal = newBlock as GoalPostBlockClass;
                        _incompleteGoal.parent.immutable = false;
                    }
                    else
                    {
                        GoalIslandClass.generateGoal(_level, _incompleteGoal, newBlock as GoalPostBlockClass);
                        GoalIslandClass[] goals = _level.Islands.Where(x => x.type == IslandType.GOAL_ISLAND).Select(x => (x as GoalIslandClass)).ToArray();
                        // The new goal is already counted, hence the -1. With blue goals 2 (so 1
                        // after -1) and red goals 1, blueGoalCount is not below redGoalCount, so the
                        // goal gets the red team.
                        int blueGoalCount = (goals.Count(x => x.teamTag == Gameplay.Team.BLUE_TEAM)) - 1;
                        int redGoalCount = (goals.Count(x => x.teamTag == Gameplay.Team.RED_TEAM));
                        // Blue is chosen only when there are strictly fewer other blue goals than
                        // red ones; a tie gives red.
                        _incompleteGoal.parent.setTeam(blueGoalCount < redGoalCount ? Gameplay.Team.BLUE_TEAM : Gameplay.Team.RED_TEAM);
                        _incompleteGoal = null;
                    }
                }
            }
        }

        /// <summary>
        /// Placing requires four things. The cell is empty. A pending goal post lines up with the
        /// cell and a goal can be generated there. A spawn point has nothing directly above it.
        /// Nothing is placed directly on top of a spawn point. Example: with a spawn point at
        /// (2,3), placing at (2,4) is refused.
        /// </summary>
        public void updateCanPlace()
        {
            Vector3 tile = currentTile;
            BaseBlockClass block = _level.blockWithKey(new Vector3(tile.x, tile.y)); // remove z in order to place blocks behind each other
            bool canPlace = (block == null);

            // if there is an ongoing goal post
            if (canPlace && _incompleteGoal != null)
            {
                Vector3 dir = _incompleteGoal.parent.Direction;
                canPlace = GoalIslandClass.areIndexesAligned(_incompleteGoal.indexInLevel, currentTile) && GoalIslandClass.couldGenerateGoalAt(_level, dir, _incompleteGoal.indexInLevel, currentTile);
            }

            if (canPlace)
            {
                if (currentBlockType == BlockType.SPAWN_POINT || currentBlockType == BlockType.PICKUP_SPAWN_POINT)
                {
                    BaseBlockClass overHeadBlock = _level.blockWithKey(currentTile + Vector2.up);
                    canPlace = overHeadBlock == null;
                }
            }
            if (canPlace) // if no block was overhead then we check if we are placing a block on top of a spawn point
            {
                BaseBlockClass bottomBlock = _level.blockWithKey(currentTile + Vector2.down);
                canPlace = bottomBlock == null || (bottomBlock.typeOfBlock != BlockType.SPAWN_POINT && bottomBlock.typeOfBlock != BlockType.PICKUP_SPAWN_POINT);
            }
            // if we were unable to meet any requirements to place a block then we default to false. 
            updateCanPlace(canPlace);
        }
        public void updateCanPlace(bool value)
        {
            // Calls the marker only when the value actually changes.
            if(_marker.getCanPlace() != value)
            {
                _marker.setCanPlace(value);
            }
        }
        private void updateMarkerPosition()
        {
            AudioManager.instance.playSound(UISoundPlayer.navigationSound);
            // World position is the cell multiplied by blockSize per axis, e.g. cell (3,2) with
            // blocks of size 2 gives (6,4).
            _marker.transform.position = Vector2.Scale(new Vector2(Mathf.Round(currentTile.x), Mathf.Round(currentTile.y)), GlobalVariables.instance.blockSize);
        }
        private bool canPlaceBlock()
        {
            return _marker.getCanPlace();
        }

        private void removeBlock()
        {
            BaseBlockClass block = _level.blockWithKey(currentTile);
            // An empty cell directly above a spawn point still removes that spawn point, since a
            // spawn point keeps the cell above it clear.
            if (block == null)
            {
                // if no block was above the tile, we check if there is a spawn point and try and delete it
                BaseBlockClass spawnPoint = _level.blockWithKey(currentTile + Vector2.down);
                if(spawnPoint != null)
                {
                    if(spawnPoint.typeOfBlock == BlockType.PICKUP_SPAWN_POINT || spawnPoint.typeOfBlock == BlockType.SPAWN_POINT)
                    {
                        block = spawnPoint;
                    }
                }
            }
            if(block == null)
            {
                return; // no block to delete found :(
            }

            BaseBlockClass[] removeSet = null;
            if (block != null)
            {
                // Goal posts and goal walls remove every block of their island, so no half-built
                // goal is left behind. The list is copied first with ToArray.
                if(block.typeOfBlock == BlockType.GOAL_POST || block.typeOfBlock == BlockType.GOAL_WALL)
                {
                    removeSet = block.parent.blocks.ToArray();
                }
            }
            
            bool blockRemoved = false;
            if (removeSet == null && block != null)
            {
                blockRemoved = _level.removeBlockAt(block.indexInLevel);
            }
            else if(removeSet != null)
            {
                foreach(BaseBlockClass b in removeSet)
                {
                    // removeBlockAt is called before the || so short-circuiting never skips a
                    // removal; blockRemoved is true if any single removal succeeded.
                    blockRemoved = _level.removeBlockAt(b.indexInLevel) || blockRemoved;
                }
            }
            
            if (blockRemoved)
            {
                updateCanPlace(); // the tile is free now, but the placing rules still hold
                if (!isDirty) { isDirty = true; }
            }
        }

        private void onCurrentBlockTypeUpdated()
        {
            // Shows the display image of the new type's prefab.
            _blockTypeDisplayer.sprite = LevelClass.blockPrefabs[currentBlockType].GetComponent<BaseBlockClass>().displayImage;
            if(_incompleteGoal != null)
            {
                // Switching type abandons a pending goal post by removing its block.
                _level.removeBlockAt(_incompleteGoal.indexInLevel);
                _incompleteGoal = null;
            }
            updateCanPlace(); // update place marker visibility for the new type of block
        }
        private void previousBlockType()
        {
            // Adding Length before the modulo keeps the index non-negative: from 0 this gives (0 -
            // 1 + 6) % 6 = 5.
            _currentBlockTypeIndex = (_currentBlockTypeIndex - 1 + _availableBLockTypes.Length) % _availableBLockTypes.Length;
            onCurrentBlockTypeUpdated();
        }
        private void nextBlockType()
        {
            _currentBlockTypeIndex = (_currentBlockTypeIndex + 1) % _availableBLockTypes.Length;
            onCurrentBlockTypeUpdated();
        }

        private void nextEnvironment()
        {
            _currentEnvIndex = (_currentEnvIndex + 1) % _availableEnvironments.Length;
            _level.setEnvironment(_availableEnvironments[_currentEnvIndex]);
            // Refreshes the existing blocks so they update after the theme change.
            _level.refreshBlocks();
        }
        private void previousEnvironment()
        {
            int len = _availableEnvironments.Length;
            _currentEnvIndex = (_currentEnvIndex - 1 + len) % len;
            _level.setEnvironment(_availableEnvironments[_currentEnvIndex]);
            _level.refreshBlocks();
        }
		
		/// <summary>
		/// In the same column, the post gets left when the cell is below it and right when above.
		/// In the same row, it gets up when the cell is to its left and down when to its right. A
		/// cell that is neither gives no change.
		/// </summary>
		void updateGoalDirection()
		{
            Vector3 tileIndex = _incompleteGoal.indexInLevel;
			if(currentTile.x == tileIndex.x)
			{
				if(currentTile.y < tileIndex.y)
				{
					_incompleteGoal.parent.setDirection(Vector3.left);
				}
				else if(currentTile.y > tileIndex.y)
				{
					_incompleteGoal.parent.setDirection(Vector3.right);
				}
			}
			else if(currentTile.y == tileIndex.y)
			{
				if(currentTile.x < tileIndex.x)
				{
					_incompleteGoal.parent.setDirection(Vector3.up);
				}
				else if(currentTile.x > tileIndex.x)
				{
					_incompleteGoal.parent.setDirection(Vector3.down);
				}
				else
				{
					Debug.LogError("this cannot happen (math)");
				}
			}
		}

        void updateMarkerMinMaxValues()
        {
            // Viewport corners are taken at a depth equal to the camera's distance from the z = 0
            // plane, which is where the blocks lie.
            Vector3 minWorldValue = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, -Camera.main.transform.position.z));
            Vector3 maxWorldValue = Camera.main.ViewportToWorldPoint(new Vector3(1, 1, -Camera.main.transform.position.z));
            Vector2 blockSize = GlobalVariables.instance.blockSize;
            // Converts to tiles and moves one tile inward; with blockSize 1 and a left world edge
            // at -12, the minimum x becomes -11.
            _markerMinValue = Vector2.Scale(minWorldValue, new Vector2(1.0f / blockSize.x, 1.0f / blockSize.y)) + Vector2.one;
            _markerMaxValue = Vector2.Scale(maxWorldValue, new Vector2(1.0f / blockSize.x, 1.0f / blockSize.y)) - Vector2.one;
        }

        public void updateCameraDistance()
        {
            float distance = calculateCameraDistance();
            // The camera sits on the negative z axis, centred at x = 0, y = 0.
            Camera.main.transform.position = Vector3.back * distance;
        }

        private float calculateCameraDistance()
        {
            Camera cam = Camera.main;
            Vector3 blockSize = GlobalVariables.instance.blockSize;
            // Width in blocks divided by aspect gives the visible height. Half of it over tan(half
            // vertical FOV) is the distance to the z = 0 plane, and half a block depth is added.
            // Example: width 24, blockSize 1, aspect 2 and FOV 60 give 6 / 0.577 ≈ 10.4, plus 0.5
            // × z.
            return (_frustumBlockWidth * blockSize.x / cam.aspect * 0.5f) / Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad) + blockSize.z * 0.5f;
        }
        private float calculateViewFrustumBlockWidth()
        {
            Camera cam = Camera.main;
            Vector3 blockSize = GlobalVariables.instance.blockSize;
            // The inverse of calculateCameraDistance, using the level's initial camera offset as
            // the distance, without the half-depth term.
            return 2.0f * (-_level.initialCameraOffset.z) * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad) * cam.aspect / blockSize.x;
        }

        /// <summary>
        /// Shows the editor UI again and re-enables Update after the menu closes.
        /// </summary>
        private void OnMenuExit(Enterable menuExited_)
        {
            _ui.SetActive(true);
            enabled = true;
        }

        private void OnBlockEditorExit(Enterable editorExited_)
        {
            enabled = true;
            _ui.SetActive(true);
        }

        /// <summary>
        /// Replaces any existing level with a fresh instance of the empty prefab. It derives the
        /// zoom from that level's initial camera offset, initialises the level and its islands, and
        /// applies the current theme. The level component is left disabled, so its own Update does
        /// not run while editing.
        /// </summary>
        public void newLevel()
        {
            if(_level != null)
            {
                Destroy(_level.gameObject);
            }

            _level = Instantiate(emptyLevelPrefab.gameObject, Vector3.zero, Quaternion.identity).GetComponent<LevelClass>();
            _level.name = emptyLevelPrefab.name;
            
            _frustumBlockWidth = Mathf.RoundToInt(calculateViewFrustumBlockWidth());
            updateCameraDistance();
            _level.Awake();
            _level.loadIslandsInLevel();

            _level.enabled = false;
            _level.setEnvironment(_availableEnvironments[_currentEnvIndex]);
            // Runs last so the new level starts with no unsaved changes.
            isDirty = false;
        }
        public void LoadLevel(LevelClass level_)
        {
            // A null level is only logged, and the current level stays in place.
            if (level_ == null) { Debug.Log("tried to load null level"); return; }
            if (_level != null)
            {
                Destroy(_level.gameObject);
            }

            // Gets the level to edit from the level pool rather than by instantiating a prefab.
            _level = LevelPoolClass.Instance.LoadLevel(level_);
            _frustumBlockWidth = Mathf.RoundToInt(calculateViewFrustumBlockWidth());
            updateCameraDistance();
            _level.name = level_.name; // give it the loaded levels name
            // The loaded level's theme becomes the current one, so the environment buttons go on
            // from it and a press does not give the loaded theme again.
            _currentEnvIndex = System.Array.IndexOf(_availableEnvironments, _level.EnvironmentData);
            
            _level.loadIslandsInLevel(); // generates islands and connects them with the blocks
            // Islands are built first and block references updated afterwards; like newLevel, the
            // level is left disabled and not dirty.
            _level.updateLocalBlockReferences();
            _level.enabled = false;
            isDirty = false;
        }

        public void ExitEditor()
        {
            // Stops all music with a fade-out before loading the main menu scene.
            AudioManager.instance.stopAllMusic(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            Debug.Log("exit");
            UnityEngine.SceneManagement.SceneManager.LoadScene(GlobalVariables.MAIN_MENU_SCENE_NAME);
        }
    }
}
