/*
 * Runs a king-of-the-hill round: one island at a time is the hill, a team captures it by being the
 * only team standing on it, and the capturing team's players on it earn points until the hill's
 * point cap is reached, after which another island becomes the hill after a delay. Game start
 * groups players into TeamData, picks the first hill and starts a GUI timer, and each timer expiry
 * makes the pending hill current by finding its bounds, top surface, flag spot and the spawn
 * points to lock. Every update sorts players into on or off the hill using the hill's bounds and a
 * downward raycast, advances or reverses the capturing team's progress, recolours blocks and flag
 * on capture or loss, and hands out points. PlayerData records each player's stays on the hill as
 * pairs of enter and exit times.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using MyCollections;

namespace Gameplay.Gamemodes.KingOfTheHill
{
    public class KingoftheHillGamemode : Gamemode
    {
        /// <summary>
        /// Filled by generateTeams and hot joins, with one TeamData per shared team and one per
        /// player without a team; cleared at game over.
        /// </summary>
        [SerializeField]
        List<TeamData> _teams;
        /// <summary>
        /// Total points one hill hands out before the mode switches hills; also caps what
        /// stealPoints gives in a single frame.
        /// </summary>
        [SerializeField]
        float _maxPointsPerHill;
        /// <summary>
        /// Length of the ray IsPlayerOnHill casts downward from just above the player to find the
        /// block under them.
        /// </summary>
        [SerializeField]
        float _maxRaycastRange;
        [SerializeField]
        GameObject _flagPrefab;
        [SerializeField]
        Material _neutralFlagMaterial;
        /// <summary>
        /// Indexed by a player's one-based playerIndex minus one, so player 1 uses element 0; used
        /// for the flag unless the capturing team is blue or red.
        /// </summary>
        [SerializeField]
        Material[] _playerFlagMaterials;
        [SerializeField]
        Material _blackTeamFlagMaterial;
        [SerializeField]
        Material _whiteTeamFlagMaterial;
        [SerializeField]
        GameObject _flagCapturedPEPrefab;
        /// <summary>
        /// Sound event played through AudioManager when the capture handler runs for a team whose
        /// HasCaptured is still false.
        /// </summary>
        [SerializeField]
        string _flagCapturedEventPath;
        /// <summary>
        /// Seconds before the first hill appears; drives both the GUI timer and the delayed
        /// gamemodeStart call.
        /// </summary>
        [SerializeField]
        float _startDelay;
        /// <summary>
        /// Flag on the hill; its animator float "Taken" mirrors the capturing team's progress.
        /// Created once, then moved, shown and hidden as hills change.
        /// </summary>
        Animator _flagInstance;
        [SerializeField]
        KothScoreValues _scoreData;
        /// <summary>
        /// GUI timer tagged "Gamemode" that counts down to the next hill; found at game start.
        /// </summary>
        TimerClass _timer;
        /// <summary>
        /// Uncontested presence adds Time.deltaTime / _captureTime per frame, one unit of progress
        /// per _captureTime seconds; progress falls at that rate on an empty hill and twice as fast
        /// when only rivals stand on it.
        /// </summary>
        [SerializeField]
        float _captureTime;
        /// <summary>
        /// Seconds the capturing team's progress must have stood still before it starts to fall.
        /// </summary>
        [SerializeField]
        float _captureReverseTimeDelay;
        [SerializeField]
        float _nextHillDelay;
        /// <summary>
        /// Points handed out from the current hill so far; reset to zero with the hill.
        /// </summary>
        float _pointsRecievedFromCurrentHill;
        /// <summary>
        /// Hill blocks with the largest x index, smallest x index and smallest y index, set by
        /// setCurrentHill; IsPlayerOnHill builds the hill's bounding area from their positions.
        /// </summary>
        BaseBlockClass _rightMostBlock;
        BaseBlockClass _leftMostBlock;
        BaseBlockClass _bottomblock;
        /// <summary>
        /// _isCaptured is set on capture and cleared on loss or hill change; _wasCaptured holds
        /// last frame's value so the capture handler fires only on the frame the hill becomes
        /// captured.
        /// </summary>
        bool _isCaptured;
        bool _wasCaptured;
        /// <summary>
        /// Materials of the hill's blocks before recolouring, in the same order as
        /// _currentHill.blocks; null until a hill is first recoloured and again after it is
        /// restored.
        /// </summary>
        Material[] _islandOriginalMaterials;
        /// <summary>
        /// _currentHill is null between hills, which pauses OnUpdate; _nextHill is picked ahead and
        /// becomes current when the timer expires.
        /// </summary>
        BaseIslandClass _currentHill;
        BaseIslandClass _nextHill;
        /// <summary>
        /// Spawn points one to three cells above the hill's top surface, locked while the hill is
        /// current and unlocked when it is reset.
        /// </summary>
        List<SpawnBlockClass> _spawnPointsAboveCurrentHill = new List<SpawnBlockClass>();
        LayerMask _playerSupportingLayers;

        public override GamemodeType Type
        {
            get { return GamemodeType.KING_OF_THE_HILL; }
        }
        public override ScoreValues ScoreData
        {
            get { return _scoreData; }
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Layers may not be looked up while the component is constructed, so not in the field's
            // initialiser.
            _playerSupportingLayers = LayerMask.GetMask(new[] { "Tile" });
        }
        protected override void OnUpdate()
        {
            // No hill exists during the start delay or between hills, so no presence, capture or
            // points are tracked then.
            if (_currentHill == null) { return; }
            PlayerClass[] playersOnHill = getPlayersOnIsland();
            foreach (PlayerClass player in playersOnHill)
            {
                PlayerData playerData = null;
                // Finds this player's PlayerData by searching every team; the first team holding
                // the player wins.
                foreach (TeamData teamIt in _teams)
                {
                    playerData = teamIt.getPlayerData(player);
                    if (playerData != null)
                    {
                        break;
                    }
                }
                // Only the step onto the hill opens a new stay, so standing there for many frames
                // records one entry.
                if (!playerData.IsOnHill)
                {
                    playerData.OnPlayerEnterHill();
                }
            }
            List<PlayerData> playersNotOnHill = new List<PlayerData>();
            _teams.ForEach(x => playersNotOnHill.AddRange(x.getAllPlayers()));
            // Every player the teams know of, minus those standing on the hill this frame.
            playersNotOnHill = playersNotOnHill
                .Except(playersNotOnHill.Where(x => { return playersOnHill.Contains(x.Player); }))
                .ToList();
            foreach (PlayerData pData in playersNotOnHill)
            {
                // Closes the open stay only for players who were on the hill last frame.
                if (pData.IsOnHill)
                {
                    pData.OnPlayerExitHill();
                }
            }
            TeamData[] teamsOnIsland = getTeamsOnHill();
            // The capturing team is the first team with any progress above zero.
            TeamData capturingTeam = getCapturingTeam();
            if (capturingTeam == null)
            {
                // With no capturer, a team starts capturing only when it is the sole team on the
                // hill; two or more teams block each other.
                if (teamsOnIsland.Length == 1)
                {
                    capturingTeam = teamsOnIsland[0];
                    // With _captureTime 4 and a 0.02 s frame, progress rises by 0.005 per frame.
                    capturingTeam.progressCapture(Time.deltaTime / _captureTime);
                }
            }
            else
            {
                // If the capturer shares the hill with a rival, none of the branches below runs
                // and progress stays frozen.
                if (teamsOnIsland.Length == 1 && teamsOnIsland[0] == capturingTeam)
                {
                    capturingTeam.progressCapture(Time.deltaTime / _captureTime);
                    // _wasCaptured keeps the capture handler from repeating on every frame after
                    // the hill is taken.
                    if (capturingTeam.IsReigning && !_wasCaptured) { OnCapturingTeamProgressReaching1(); }
                }
                else if (!teamsOnIsland.Contains(capturingTeam) && teamsOnIsland.Length > 0 && Time.time - capturingTeam.LastTimeCaptureProgressed >= _captureReverseTimeDelay)
                {
                    capturingTeam.reverseCapture(Time.deltaTime / (_captureTime / 2));
                    if (capturingTeam.Ousted) { OnCapturingTeamProgressReaching0(); }
                }
                else if (teamsOnIsland.Length == 0 && Time.time - capturingTeam.LastTimeCaptureProgressed >= _captureReverseTimeDelay)
                {
                    capturingTeam.reverseCapture(Time.deltaTime / (_captureTime));
                    if (capturingTeam.Ousted) { OnCapturingTeamProgressReaching0(); }
                }
            }
            // Stored after the branches so a capture made in this frame counts as the previous
            // state next frame.
            _wasCaptured = _isCaptured;
            if (capturingTeam != null)
            {
                // The flag animation follows progress every frame, also while it falls.
                _flagInstance.SetFloat("Taken", capturingTeam.CaptureProgress);
                // Points flow whenever the capturing team has HasCaptured set; stealPoints also
                // covers frames when none of its players stand on the hill.
                if (capturingTeam.HasCaptured)
                {
                    stealPoints();
                }
            }
        }
        protected override void OnSet()
        {
            base.OnSet();
        }
        protected override void OnGameInitDetails()
        {
            base.OnGameInitDetails();
            // Registered here and removed again in OnGameOverDetails.
            LevelClass.Instance.addPlayerHotJoinListener(OnPlayerHotJoin);
            LevelClass.Instance.addPlayerDeathListener(OnPlayerDeath);
        }
        protected override void OnGameStartDetails()
        {
            base.OnGameStartDetails();
            TimerClass[] allTimers = LevelClass.Instance.GUI.GetComponentsInChildren<TimerClass>(true);
            // The true argument includes inactive timers, since the timer object is hidden between
            // hills; First throws if no timer is tagged "Gamemode".
            _timer = allTimers.First(x => x.CompareTag("Gamemode"));
            generateTeams();
            // The first hill is only picked here; it becomes current when the start-delay timer
            // expires.
            _nextHill = SelectNextHill();
            setTimer(_startDelay);
            // gamemodeStart reads _currentHill, so it relies on the hill having been made current
            // by then.
            Invoke("gamemodeStart", _startDelay);
        }
        protected override void OnGameOverDetails()
        {
            // Undoes game start: listeners, teams, timer, hill state and flag, and also cancels a
            // pending gamemodeStart when the game ends within the start delay.
            LevelClass.Instance.removePlayerHotJoinListener(OnPlayerHotJoin);
            LevelClass.Instance.removePlayerDeathListener(OnPlayerDeath);
            // Teams are rebuilt by generateTeams on the next start.
            _teams.Clear();
            _timer.timerExpiresCallback.RemoveListener(OnIslandSpawnTimerExpires);
            _timer.isTicking = false;
            _timer.reset();
            _timer.gameObject.SetActive(false);
            Debug.Log("game over ping!");
            // Restores block materials and unlocks spawn points while _currentHill is still set.
            resetCurrentHill();
            // As in SwitchHill; else a rematch's first hill counts as captured by nobody, so it
            // throws on colouring and can never be captured.
            _isCaptured = false;
            if (_flagInstance != null)
            {
                // Destroyed Unity objects compare equal to null, so setFlag instantiates a new
                // flag in the next game.
                Destroy(_flagInstance.gameObject);
            }
            if (IsInvoking("gamemodeStart")) { CancelInvoke("gamemodeStart"); }
            Debug.Log("game over pong!");
        }

        void gamemodeStart()
        {
            // GetHillPosition goes in as a delegate, so the off-screen arrow follows each new hill
            // without being registered again.
            _currentHill.parentLevel.OSArrowController.AddTrackedObject(GetHillPosition, GlobalVariables.instance.maxPlayerCount);
        }

        /// <summary>
        /// groups the player into teams, players with the same team in the playerdata are in the same team class. 
        /// </summary>
        void generateTeams()
        {
            foreach (PlayerClass player in LevelClass.Instance.activePlayers)
            {
                // A player with NO_TEAM always gets a new TeamData of their own; any other player
                // joins the first TeamData whose getTeam matches, and one is created when none
                // does.
                TeamData team = _teams.FirstOrDefault(x => x.getTeam() == player.playerData.team);
                if (team == null || player.playerData.team == Team.NO_TEAM)
                {
                    team = new TeamData();
                    _teams.Add(team);
                }
                team.AddPlayer(player);
            }
        }

        /// <summary>
        /// Same grouping as generateTeams, for a player who joins mid-game.
        /// </summary>
        void OnPlayerHotJoin(PlayerClass player_)
        {
            TeamData team = _teams.FirstOrDefault(x => x.getTeam() == player_.playerData.team);
            if (team == null || player_.playerData.team == Team.NO_TEAM)
            {
                team = new TeamData();
                _teams.Add(team);
            }
            team.AddPlayer(player_);
        }
        void OnPlayerDeath(PlayerClass player_)
        {
            print("player died");
            // get the playerdata of the player.
            PlayerData playerData = null;
            foreach (TeamData teamIt in _teams)
            {
                playerData = teamIt.getPlayerData(player_);
                if (playerData != null)
                {
                    break;
                }
            }
            Debug.Log("data: " + playerData + ", player: " + player_);
            // playerIndex is one-based, so index 3 reads players[2]; the record is pointed at the
            // level's current PlayerClass for that slot.
            playerData.setPlayer(LevelClass.Instance.players[player_.playerData.playerIndex - 1]);
        }
        TeamData[] getTeamsOnHill()
        {
            return _teams.Where(x => x.IsOnIsland).ToArray();
        }

        TeamData getCapturingTeam()
        {
            return _teams.FirstOrDefault(x => x.CaptureProgress > 0);
        }
        Vector3 GetHillPosition()
        {
            // Averages the hill blocks' grid indices scaled by the block size; blocks at (2,5,0)
            // and (4,5,0) with size (1,1,1) give (3,5,0). Returns zero between hills.
            if (_currentHill == null) { return Vector3.zero; }
            Vector3 pos = Vector3.zero;
            foreach (BaseBlockClass block in _currentHill.blocks)
            {
                pos += Vector3.Scale(block.indexInLevel, GlobalVariables.instance.blockSize);
            }
            return pos / _currentHill.blocks.Count;
        }

        /// <summary>
        /// Runs when the capturing team is ousted: blocks go back to the untagged look and the flag
        /// to neutral.
        /// </summary>
        void OnCapturingTeamProgressReaching0()
        {
            _isCaptured = false;
            setIslandBlockMaterials();
            Renderer[] renderers = _flagInstance.GetComponentsInChildren<Renderer>();
            foreach (var r in renderers)
            {
                r.material = _neutralFlagMaterial;
            }
        }

        /// <summary>
        /// Runs on the frame the capturing team starts reigning; sound and firework play only while
        /// the team's HasCaptured is still false, which is set afterwards.
        /// </summary>
        void OnCapturingTeamProgressReaching1()
        {
            _isCaptured = true;
            setIslandBlockMaterials();
            TeamData capturingTeam = getCapturingTeam();
            if (!capturingTeam.HasCaptured)
            {
                AudioManager.instance.playSound(_flagCapturedEventPath);
                if (_flagCapturedPEPrefab != null)// if a PE prefab is set as firework make it
                {
                    // The firework spawns at the flag's child tagged "spawn" and is skipped when
                    // there is none.
                    Transform spawn = _flagInstance.GetComponentsInChildren<Transform>().FirstOrDefault(x => x.CompareTag("spawn"));
                    if (spawn != null)
                    {
                        GameObject firework = Instantiate(_flagCapturedPEPrefab, spawn.position, _flagCapturedPEPrefab.transform.rotation);
                        float waitTime = 1.5f;
                        ParticleSystem ps = firework.GetComponentInChildren<ParticleSystem>();
                        if (ps != null)
                        {
                            // A 2 s particle system is removed after 3 s; with no particle system,
                            // after 1.5 s.
                            waitTime = ps.duration * 1.5f; // 1.5 to be sure,
                        }
                        Destroy(firework, waitTime); //destroy after seconds
                    }
                }
            }
            capturingTeam.HasCaptured = true;
            // The default flag colour comes from the team's first player's slot, e.g. playerIndex
            // 2 uses _playerFlagMaterials[1]; blue and red teams override it with the white and
            // black flag materials.
            Material flagMaterial = _playerFlagMaterials[capturingTeam.getPlayerData(0).Player.playerData.playerIndex - 1];
            if (capturingTeam.getTeam() == Team.BLUE_TEAM) { flagMaterial = _whiteTeamFlagMaterial; }
            else if (capturingTeam.getTeam() == Team.RED_TEAM) { flagMaterial = _blackTeamFlagMaterial; }
            Renderer[] renderers = _flagInstance.GetComponentsInChildren<Renderer>();
            foreach (var r in renderers)
            {
                r.material = flagMaterial;
            }
        }
        void setIslandBlockMaterials()
        {
            // Originals are saved only on a hill's first recolour, so later recolours don't
            // overwrite them with tagged materials.
            if (_islandOriginalMaterials == null)
            {
                _islandOriginalMaterials = _currentHill.blocks.Select(x => x.getMaterial()).ToArray();
            }
            Material blockMaterial = null;
            Material shootyMaterial = null;
            TeamData teamData = getCapturingTeam();
            if (_isCaptured)
            {
                // Team games colour by team; otherwise by the first player's zero-based slot,
                // playerIndex minus one.
                if (LevelClass.Instance.gameData.teamsEnabled)
                {
                    Team team = teamData.getTeam();
                    blockMaterial = _currentHill.parentLevel.EnvironmentData.getKothTaggedMaterial(team);
                    shootyMaterial = _currentHill.parentLevel.EnvironmentData.getKothTaggedShootyMaterial(team);
                }
                else
                {
                    int index = teamData.getPlayerData(0).Player.playerData.playerIndex - 1;
                    blockMaterial = _currentHill.parentLevel.EnvironmentData.getKothTaggedMaterial(index);
                    shootyMaterial = _currentHill.parentLevel.EnvironmentData.getKothTaggedShootyMaterial(index);
                }
            }
            else
            {
                blockMaterial = _currentHill.parentLevel.EnvironmentData.getKothUntaggedMaterial();
                shootyMaterial = _currentHill.parentLevel.EnvironmentData.getKothUntaggedShootyMaterial();
            }
            foreach (BaseBlockClass block in _currentHill.blocks)
            {
                if (block is ShootyBlockClass)
                {
                    block.setMaterial(shootyMaterial);
                }
                else { block.setMaterial(blockMaterial); }
            }
        }

        /// <summary>
        /// Puts the hill's blocks back as they were before recolouring; it needs the block list to
        /// still match the saved array's order, so it runs before _currentHill is cleared.
        /// </summary>
        void resetIslandMaterials()
        {
            if (_islandOriginalMaterials != null) // restore original materials if color got changed
            {
                for (int materialIndex = 0; materialIndex < _islandOriginalMaterials.Length; materialIndex++)
                {
                    // Shooty blocks take the environment's shooty material rather than the saved
                    // one.
                    if (_currentHill.blocks[materialIndex] is ShootyBlockClass)
                    {
                        _currentHill.blocks[materialIndex].setMaterial(_currentHill.parentLevel.EnvironmentData.getShootyMat());
                    }
                    else
                        _currentHill.blocks[materialIndex].setMaterial(_islandOriginalMaterials[materialIndex]);
                }
            }
            _islandOriginalMaterials = null;
        }

        void stealPoints()
        {
            float deltaTime = Time.deltaTime;
            // This frame's share is the smaller of PointsPerSec times the frame time and what is
            // left under _maxPointsPerHill, split evenly among the capturing team's players on the
            // hill.
            TeamData currentCapturingTeam = getCapturingTeam();// only one team can capture, if a team has 100%captureprogres(100%) it gets these points
            IEnumerable<PlayerClass> currentPlayersOnIsland = currentCapturingTeam.getPlayersOnHill().Select(x => x.Player);
            float pointsTillMaxPtsPerIsland = _maxPointsPerHill - _pointsRecievedFromCurrentHill;// gets points until the maximum of points that should be recieved on a island is hit
            // With a cap of 100, 99.5 already given, 10 points per second and a 0.1 s frame,
            // min(0.5, 1) = 0.5 is given, 0.25 each to two players, and the hill then switches.
            float maxAmountAtOnceToGive = Mathf.Min(pointsTillMaxPtsPerIsland, deltaTime * _scoreData.PointsPerSec);//gets the maximum amount of points * deltatime except the points recieved were more than maximum pts available from one hill, so give minimum amount.
            float maximumAmountAtOnceToAssignToEachPlayer = (maxAmountAtOnceToGive / currentPlayersOnIsland.Count());
            // Added before distribution, so the total from one hill never exceeds the cap.
            _pointsRecievedFromCurrentHill += maxAmountAtOnceToGive;
            foreach (PlayerClass player_ in currentPlayersOnIsland)
            {
                player_.givePoints(maximumAmountAtOnceToAssignToEachPlayer);
            }

            // When no team member stands on the hill, the loop gives nothing and the whole frame's
            // amount goes to the player getLastPlayerOnIsland returns.
            if (currentPlayersOnIsland.Count() == 0)
            {
                currentCapturingTeam.getLastPlayerOnIsland().Player.givePoints(maxAmountAtOnceToGive);
            }

            if (_pointsRecievedFromCurrentHill >= _maxPointsPerHill) { SwitchHill(); }
        }
        PlayerClass[] getPlayersOnIsland()
        {
            List<PlayerClass> playersOnIsland = new List<PlayerClass>();
            foreach (var player in LevelClass.Instance.activePlayers)
            {
                if (IsPlayerOnHill(player))
                {
                    playersOnIsland.Add(player);
                }
            }
            return playersOnIsland.ToArray();
        }
        /// <summary>
        /// Checks if <paramref name="player_"/> is on the hill, currentHill needs to be set.
        /// </summary>
        public bool IsPlayerOnHill(PlayerClass player_)
        {
            Vector3 blockSize = GlobalVariables.instance.blockSize;
            Vector3 playerPos = player_.transform.position;
            float bottomY = _bottomblock.transform.position.y - blockSize.y * 0.5f;
            // With 1-unit blocks, a leftmost block at x 3 and a rightmost at x 7 give bounds 2.5
            // to 7.5.
            float rightX = _rightMostBlock.transform.position.x + (blockSize.x * 0.5f);
            float leftX = _leftMostBlock.transform.position.x - (blockSize.x * 0.5f);

            Vector3 leftPoint = new Vector3(leftX, bottomY);
            Vector3 rightPoint = new Vector3(rightX, bottomY);
            // These lines only draw the bounding area in the scene view.
            Debug.DrawLine(leftPoint, rightPoint, Color.red);
            Debug.DrawLine(leftPoint, leftPoint + Vector3.up * 1000f, Color.red);
            Debug.DrawLine(rightPoint, rightPoint + Vector3.up * 1000f, Color.red);
            if (playerPos.y > bottomY && playerPos.x > leftX && playerPos.x < rightX)
            {
                RaycastHit hit;
                // Starting 0.2 above the player's position keeps a player on a block from casting
                // from inside its collider, which the ray would not hit.
                Vector3 origin = playerPos + Vector3.up * 0.2f;
                Vector3 direction = Vector3.down;
                float distance = _maxRaycastRange;
                Debug.DrawRay(origin, direction * distance);
                if (Physics.Raycast(origin, direction, out hit, distance, _playerSupportingLayers, QueryTriggerInteraction.Ignore))
                {
                    BaseBlockClass block = hit.collider.GetComponent<BaseBlockClass>();
                    // A non-solid block, or a solid block of another island, under the player does
                    // not count.
                    if (block != null && block.isSolid && _currentHill.blocks.Contains(block))
                    {
                        // player on island:
                        return true;
                    }
                }
            }
            return false;
        }

        void resetCurrentHill()
        {
            resetIslandMaterials();
            _pointsRecievedFromCurrentHill = 0;
            _teams.ForEach(x => x.OnResetCurrentHill());
            if (_flagInstance != null) { _flagInstance.gameObject.SetActive(false); }
            _currentHill = null;
            // Unlocks every spawn point that was locked above this hill.
            _spawnPointsAboveCurrentHill.ForEach(x => x.UnLock());
            _spawnPointsAboveCurrentHill.Clear();
        }
        void SwitchHill()
        {
            // The next hill is picked before the reset, so SelectNextHill can still exclude the
            // current one and fall back to it when no other island qualifies.
            _nextHill = SelectNextHill();
            resetCurrentHill();
            _isCaptured = false;
            setTimer(_nextHillDelay); // set a delay to spawn at the next randomly selected spawn.
        }
        void setCurrentHill(BaseIslandClass nextHill_)
        {
            // Makes the pending island the hill: finds its extreme blocks and top surface, locks
            // the spawn points just above it, places the flag and applies the untagged colours.
            _currentHill = nextHill_;
            _rightMostBlock = null;
            _leftMostBlock = null;
            _bottomblock = null;
            List<BaseBlockClass> topLayerBlocks = new List<BaseBlockClass>();
            BaseBlockClass[] blocks = _currentHill.blocks.ToArray();
            // An island with no blocks leaves the extremes null.
            if (blocks.Length > 0)
            {
                _rightMostBlock = blocks[0];
                _leftMostBlock = blocks[0];
                _bottomblock = blocks[0];
                foreach (BaseBlockClass block in blocks)
                {
                    Vector3 blockItIndex = block.indexInLevel;
                    // if the checked block has no block standing on it and its a solid block
                    if (!blocks.Any(x => x.indexInLevel.x == blockItIndex.x && x.indexInLevel.y > blockItIndex.y && x.isSolid) && block.isSolid)
                    {
                        // Shooty blocks aiming up are left out of the top layer, so the flag and
                        // spawn locking ignore them.
                        if (!(block is ShootyBlockClass) || (block as ShootyBlockClass).targetDirection != Vector3.up)
                        {
                            topLayerBlocks.Add(block);
                        }
                    }
                    // Extremes compare grid indices; on ties the earliest block in the list is
                    // kept.
                    if (block.indexInLevel.x < _leftMostBlock.indexInLevel.x)
                    {
                        _leftMostBlock = block;
                    }
                    if (block.indexInLevel.x > _rightMostBlock.indexInLevel.x)
                    {
                        _rightMostBlock = block;
                    }
                    if (block.indexInLevel.y < _bottomblock.indexInLevel.y)
                    {
                        _bottomblock = block;
                    }
                }
            }
            IEnumerable<SpawnBlockClass> _spawnPoints = _currentHill.parentLevel.getAllSpawns();
            _spawnPointsAboveCurrentHill.Clear();
            foreach (BaseBlockClass block in topLayerBlocks)
            {
                Vector3 index = block.indexInLevel;
                // Spawns one, two and three cells straight above each top-layer block are
                // collected for locking.
                var spawnPoint1 = _spawnPoints.FirstOrDefault(x => x.indexInLevel == index + Vector3.up);
                if (spawnPoint1 != null) { _spawnPointsAboveCurrentHill.Add(spawnPoint1); }
                var spawnPoint2 = _spawnPoints.FirstOrDefault(x => x.indexInLevel == (index + (Vector3.up * 2)));
                if (spawnPoint2 != null) { _spawnPointsAboveCurrentHill.Add(spawnPoint2); }
                var spawnPoint3 = _spawnPoints.FirstOrDefault(x => x.indexInLevel == (index + (Vector3.up * 3)));
                if (spawnPoint3 != null) { _spawnPointsAboveCurrentHill.Add(spawnPoint3); }
            }

            int pntsNotInHill = _spawnPoints.Except(_spawnPointsAboveCurrentHill).Count();
            // Spawns are locked only if at least one spawn point lies elsewhere, so a level whose
            // spawns all sit above the hill keeps them usable.
            if (pntsNotInHill > 0)
            {
                _spawnPointsAboveCurrentHill.ForEach(x => x.Lock());
            }
            // set the flag on a free block of the top layer, closest to the middle of the island
            setFlag(topLayerBlocks);
            // Before the first recolour _islandOriginalMaterials is null, so this call saves the
            // hill's original materials.
            setIslandBlockMaterials();
        }

        void setTimer(float time_)
        {
            // Subscribes OnIslandSpawnTimerExpires, which unsubscribes itself, so each expiry
            // makes exactly one hill current.
            _timer.gameObject.SetActive(true);
            _timer.setTime(time_);
            _timer.isTicking = true;
            _timer.reset();
            _timer.timerExpiresCallback.AddListener(OnIslandSpawnTimerExpires);
        }

        void OnIslandSpawnTimerExpires()
        {
            _timer.timerExpiresCallback.RemoveListener(OnIslandSpawnTimerExpires);
            _timer.gameObject.SetActive(false);
            setCurrentHill(_nextHill);
        }

        void setFlag(List<BaseBlockClass> topLayerBlocks)
        {
            if (topLayerBlocks == null || topLayerBlocks.Count() <= 0)
            {
                Debug.LogError("something went wrong when collecting the toplayer of blocks for island.");
            }
            BaseBlockClass[] levelBlocks = _currentHill.parentLevel.getLevelBlocks();
            // Tries top blocks from the one nearest their average x outward; blocks at x 2, 3, 4
            // and 7 average 4, so the order is 4, 3, 2, 7.
            float middleX = topLayerBlocks.Average(x => x.indexInLevel.x);
            topLayerBlocks = topLayerBlocks.OrderBy(x => Mathf.Abs(x.indexInLevel.x - middleX)).ToList();
            int tIndex = 0;
            // the flag needs two free blocks above its block
            while (levelBlocks.Any(x => x.indexInLevel == topLayerBlocks[tIndex].indexInLevel + Vector3.up && x.isSolid)
                || levelBlocks.Any(x => x.indexInLevel == topLayerBlocks[tIndex].indexInLevel + (Vector3.up * 2) && x.isSolid))
            {
                ++tIndex;
                if (tIndex >= topLayerBlocks.Count)
                {
                    Debug.LogError("couldn't set flag: no block in top layer suitable (blocks in the way yo)");
                    return;
                }
            }
            if (_flagInstance != null)
            {
                _flagInstance.gameObject.SetActive(true);
                _flagInstance.SetFloat("Taken", 0);
            }
            else
            {
                _flagInstance = Instantiate(_flagPrefab).GetComponent<Animator>();
            }
            // The flag stands on the block's top face at half the block depth in z and is parented
            // so it moves with the block.
            float posY = topLayerBlocks[tIndex].transform.position.y + GlobalVariables.instance.blockSize.y * 0.5f;
            float posX = topLayerBlocks[tIndex].transform.position.x;
            float posZ = GlobalVariables.instance.blockSize.z * 0.5f;
            _flagInstance.transform.position = new Vector3(posX, posY, posZ);
            _flagInstance.transform.SetParent(topLayerBlocks[tIndex].transform);
            Renderer[] renderers = _flagInstance.GetComponentsInChildren<Renderer>();
            // A reused flag may still carry a team colour, so it is set back to neutral.
            foreach (var r in renderers)
            {
                r.material = _neutralFlagMaterial;
            }
        }

        BaseIslandClass SelectNextHill()
        {
            // Picks a random island other than the current one among those with a standable
            // surface; if none qualifies, it keeps the current hill, or before the first hill
            // takes any island.
            List<BaseIslandClass> islandList = new List<BaseIslandClass>(LevelClass.Instance.Islands);
            if (_currentHill != null)
            {
                islandList.Remove(_currentHill);
            }
            BaseBlockClass[] blocksInLevel = LevelClass.Instance.getLevelBlocks();
            for (int i = 0; i < islandList.Count; i++)
            {
                if (!islandList[i].hasStandableSurface())
                {
                    islandList.Remove(islandList[i]);
                    // Stepping back keeps the loop on the element that slid into the removed slot.
                    --i;
                }
            }
            int islandCount = islandList.Count;
            if (islandCount == 0)
            {
                print("no island fullfill criteria");
                if (_currentHill != null)// a hill has already been set, keep it
                {
                    return _currentHill;
                }
                islandList = new List<BaseIslandClass>(LevelClass.Instance.Islands);
                islandCount = islandList.Count;
                print("take any at random");
            }
            // The integer Range excludes its upper bound, so indices 0 to islandCount - 1 can all
            // be drawn.
            return islandList[UnityEngine.Random.Range(0, islandCount)];
        }
    }
    /// <summary>
    /// Per-player record of stays on the hill, serialised so Unity can show it in the inspector.
    /// </summary>
    [System.Serializable]
    public class PlayerData
    {
        /// <summary>
        /// Each pair holds the enter time and the exit time, with -1 as the exit while the stay is
        /// open.
        /// </summary>
        [SerializeField]
        List<FloatyPair> _hillTimes;
        [SerializeField]
        PlayerClass _player;
        [SerializeField]
        bool _isOnHill;
        public PlayerData(PlayerClass player_)
        {
            _hillTimes = new List<FloatyPair>();
            _player = player_;
        }

        public PlayerClass Player { get { return _player; } }
        public bool IsOnHill { get { return _isOnHill; } }

        public void OnPlayerEnterHill()
        {
            _hillTimes.Add(new FloatyPair(Time.time, -1f));
            _isOnHill = true;
        }
        public void OnPlayerExitHill()
        {
            // Closes the latest stay; OnUpdate calls this only for players marked on the hill, so
            // a stay is open.
            _hillTimes.Last().second = Time.time;
            _isOnHill = false;
        }
        public float getTotalHillTime()
        {
            float sum = 0;
            // An open stay gives a negative difference and counts as zero; stays 10 to 14 and 20
            // to -1 total 4 seconds.
            _hillTimes.ForEach(x => sum += Mathf.Max(0, (x.second - x.first)));
            return sum;
        }
        public float getLastTimePlayerLeftHill()
        {
            // A team mate who never stood on the hill has no stay, and Last() would throw for him.
            return _hillTimes.Count > 0 ? _hillTimes.Last().second : float.MinValue;
        }
        /// <summary>
        /// Called from OnPlayerDeath to point this record at the level's current PlayerClass for
        /// the slot.
        /// </summary>
        public void setPlayer(PlayerClass player_)
        {
            _player = player_;
        }
    }
}
