/*
 * Runs a football-style mode in which one ball is spawned at a random pickup spawn point and
 * driven into goal islands. OnGoalMade schedules the next ball and picks a scoring case from the
 * ball's last user: nobody, an own goal, or a real goal. It then plays shake, particles and sound,
 * and removes the ball. The ball's dispatcher destroy callback runs OnBallDestroyed, which clears
 * the ball's tracking arrow and respawns at once unless a delayed respawn is pending or the game
 * is ending. Each spawned player gets a trigger handler that forces out a swallowed ball when an
 * air burst hits them, and PlayerData holds per-player goal and own-goal counts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Gameplay;
using System.Linq;

namespace Gameplay.Gamemodes.Nootball
{
    public class NootballGamemode : Gamemode
    {
        public override GamemodeType Type
        {
            get { return GamemodeType.NOOTBALL; }
        }

        public override ScoreValues ScoreData
        {
            get { return _scoreData; }
        }

        /// <summary>
        /// Does nothing unless a ball instance exists. The ball is taken out of the level's loose
        /// objects, the scoring case is chosen from the ball's last user, and effects play before
        /// the ball is removed.
        /// </summary>
        public void OnGoalMade(GoalIslandClass goal_, FootBallPowerupClass ball_)
        {
            if (_footballInstance != null)
            {
                LevelClass.Instance.looseObjects.Remove(_footballInstance.gameObject);
                // Scheduled before the points are given, so that a goal that ends the game has it
                // cancelled by OnGameOverDetails (else the ball comes back on the game-over screen).
                Invoke("spawnNootBall", timeUntilBallRespawn);
                PlayerClass lastUser = ball_.lastUser;
                // With no last user nobody is credited, and the team opposite the goal's tag gets
                // the points.
                if (lastUser == null)
                {
                    OnNobodyMadeGoal(goal_, ball_);
                }
                else if (lastUser.playerData.team == goal_.teamTag)
                {
                    // A goal tagged with the last user's own team counts against that user.
                    OnPlayerMadeOwnGoal(lastUser, goal_, ball_);
                }
                else
                {
                    OnPlayerMadeGoal(lastUser, goal_, ball_);
                }

                Camera.main.GetComponent<CameraController>().ShakeCamera(_screenShake.first, _screenShake.second);

                //Instantiate goalMadeParticleEffect and destroy it after the activeTime
                Quaternion rot = _onGoalMadePEPrefab.transform.rotation;
                // The prefab rotation serves any other direction; down, right and up add 90, 180
                // and 270 degrees about Z.
                if (goal_.Direction == Vector2.down)
                {
                    rot *= Quaternion.Euler(0, 0, 90);
                }
                else if (goal_.Direction == Vector2.right)
                {
                    rot *= Quaternion.Euler(0, 0, 180);
                }
                else if (goal_.Direction == Vector2.up)
                {
                    rot *= Quaternion.Euler(0, 0, 270);
                }
                // The effect appears ahead of the ball along the goal's direction, 18 units with
                // the default offset.
                GameObject pe = Instantiate(_onGoalMadePEPrefab, ball_.transform.position + (Vector3)goal_.Direction * _onGoalMadePESpawnOffset, rot);
                ParticleSystem ps = pe.GetComponentInChildren<ParticleSystem>();
                // The effect lives 1.2 times its particle duration, e.g. 2.4 seconds for a
                // 2-second system. The prefab needs a ParticleSystem in its children.
                Destroy(pe, ps.duration * 1.2f);

                // If OnBallDestroyed runs for this ball, it finds spawnNootBall already pending
                // and skips an immediate respawn.
                destroyBall();
            }
        }

        private void OnPlayerMadeOwnGoal(PlayerClass player_, GoalIslandClass goal_, FootBallPowerupClass ball_)
        {
            _goalAni.SetTrigger("SelfGoal");

            // playerIndex is 1-based, so player 1 uses slot 0 of _playerDatas.
            _playerDatas[player_.playerData.playerIndex - 1].OwnGoals++;

            // Points go to the team opposite the goal's tag: a blue goal pays red, and any other
            // tag pays blue.
            LevelClass.Instance.increaseTeamScore(goal_.teamTag == Team.BLUE_TEAM ? Team.RED_TEAM : Team.BLUE_TEAM, _scoreData.PointsPerGoal);

            AudioManager.instance.playSound(_onOwnGoalMadeSoundPath);
        }

        private void OnPlayerMadeGoal(PlayerClass player_, GoalIslandClass goal_, FootBallPowerupClass ball_)
        {
            _goalAni.SetTrigger("Goal");

            int index = player_.playerData.playerIndex - 1;
            // A new streak starts only when the scorer differs from the last one. Goals by A, A,
            // B, A leave A with streaks [2, 1] and B with [1]. Own goals and unclaimed goals leave
            // _lastScorer as it is.
            if (player_ != _lastScorer)
            {
                _playerDatas[index].addGoalStreak();
                _lastScorer = player_;
            }
            _playerDatas[index].addToLatestGoalStreak(1);
            // The scorer's own points come from givePoints, not from the team score used by the
            // other two cases.
            player_.givePoints(_scoreData.PointsPerGoal);

            AudioManager.instance.playSound(_onGoalMadeSoundPath);
        }

        private void OnNobodyMadeGoal(GoalIslandClass goal_, FootBallPowerupClass ball_)
        {
            _goalAni.SetTrigger("Goal");

            LevelClass.Instance.increaseTeamScore(goal_.teamTag == Team.BLUE_TEAM ? Team.RED_TEAM : Team.BLUE_TEAM, _scoreData.PointsPerGoal);

            AudioManager.instance.playSound(_onGoalMadeSoundPath);

        }

        protected override void OnSet()
        {
            base.OnSet();

            // One stats slot per possible player, rebuilt fresh each time the mode is set.
            _playerDatas = new PlayerData[GlobalVariables.instance.maxPlayerCount];
            for (int i = 0; i < _playerDatas.Length; i++)
            {
                _playerDatas[i] = new PlayerData();
            }
            // First throws if no Animator under the GUI is tagged gamemodeUtility.
            _goalAni = LevelClass.Instance.GUI.GetComponentsInChildren<Animator>().First(x => x.tag == "gamemodeUtility");
        }

        protected override void InitializePickupHandling()
        {
            // In this mode, pickup handling spawns the first ball and nothing else.
            spawnNootBall();
        }

        protected override void OnGameOverDetails()
        {
            base.OnGameOverDetails();
            // Checked by OnBallDestroyed so that a ball removed during game over is not replaced.
            _isGameEnding = true;
            if (_footballInstance != null)
            {
                destroyBall();
            }
            // Drops a respawn still pending from OnGoalMade.
            CancelInvoke("spawnNootBall");
            LevelClass.Instance.removePlayerSpawnListener(OnPlayerSpawned);
        }

        protected override void OnGameStartDetails()
        {
            base.OnGameStartDetails();
            _isGameEnding = false;
        }

        protected override void OnGameInitDetails()
        {
            base.OnGameInitDetails();
            LevelClass.Instance.addPlayerSpawnListener(OnPlayerSpawned);

            CameraController c = Camera.main.GetComponent<CameraController>();

            foreach (BaseIslandClass island in LevelClass.Instance.Islands)
            {
                if (island.type == IslandType.GOAL_ISLAND)
                {
                    c.AddFocusPoint((island as GoalIslandClass).getPosition);
                }
            }
        }

 #region ballSpawn

        private void spawnNootBall()
        {
            // Clears any existing ball before a new one is made.
            if (_footballInstance != null)
            {
                destroyBall();
            }

            PickupSpawnBlockClass[] locations = LevelClass.Instance.getPickupSpawnPoints().ToArray();
            // Random.Range with int bounds excludes the maximum, so every spawn point can be
            // chosen; at least one must exist.
            PickupSpawnBlockClass location = locations[Random.Range(0, locations.Length)];
            GameObject ballObject = Instantiate(_footballPrefab.gameObject, location.transform.position, _footballPrefab.transform.rotation);

            _footballInstance = ballObject.GetComponent<FootBallPowerupClass>();
            CollisionMessageDispatcher cmd = ballObject.getOrAddComponent<CollisionMessageDispatcher>();

            _footballInstance.set(null);
            _footballInstance.gameObject.SetActive(true);
            _footballInstance.activate();
            // The ball takes the first tracking slot after the players' ones, and
            // removeTrackedObject in OnBallDestroyed must use the same slot.
            LevelClass.Instance.OSArrowController.AddTrackedObject(_footballInstance.getPosition, GlobalVariables.instance.maxPlayerCount);

            // Registers OnBallDestroyed on the ball's dispatcher so the mode can clear tracking
            // and respawn.
            cmd.OnMessageDispatcherDestroyCallback.AddListener(OnBallDestroyed);

            GameObject pe = Instantiate(_onBallSpawnPE, _footballInstance.transform.position, _onBallSpawnPE.transform.rotation);
            float spawnPEDuration = 1;
            ParticleSystem ps = pe.GetComponent<ParticleSystem>();
            // Falls back to one second when the effect's root object has no ParticleSystem.
            Destroy(pe, ps != null ? ps.duration : spawnPEDuration);

            AudioManager.instance.playSound(_onBallSpawnedSoundPath);
        }

        /// <summary>
        /// Returns true when a ball was removed. If an active player holds the swallowed ball, only
        /// the first such player is made to spit, and the instance reference is cleared without
        /// destroying its object. Otherwise the instance object is destroyed, and a return of false
        /// means there was no ball.
        /// </summary>
        public bool destroyBall()
        {
            // Gathers the shoot ability of every active player and keeps those whose state is
            // SWALLOWED_BALL.
            IEnumerable<ShootAbility> shootAbilities = from X in LevelClass.Instance.activePlayers
                                                       select X.getAbility<ShootAbility>(BaseAbilityClass.AbilityType.SHOOT) into x
                                                       where x.swallowedState == ShootAbility.SwallowedState.SWALLOWED_BALL
                                                       select x;
            foreach (ShootAbility shootAbility in shootAbilities)
            {
                shootAbility.clearCharge();
                shootAbility.Owner.OnSpit();
                _footballInstance = null;
                return true;
            }

            if (_footballInstance != null)
            {
                // Unity destroys the object at the end of the frame, not during this call.
                Destroy(_footballInstance.gameObject);
                _footballInstance = null;
                return true;
            }
            return false;
        }

        private void OnBallDestroyed(CollisionMessageDispatcher ball_)
        {
            _footballInstance = null;

            // Same slot index that spawnNootBall used when adding the tracker.
            LevelClass.Instance.OSArrowController.removeTrackedObject(GlobalVariables.instance.maxPlayerCount);

            // Respawns at once only when no delayed respawn is pending and the game is not ending.
            if (!IsInvoking("spawnNootBall") && !_isGameEnding)
            {
                spawnNootBall();
            }
        }

        private void OnPlayerSpawned(PlayerClass player_)
        {
            CollisionMessageDispatcher cmd = player_.gameObject.getOrAddComponent<CollisionMessageDispatcher>();
            cmd.OnTriggerEnterCallback.AddListener(OnPlayerHit);
        }

        private void OnPlayerHit(CollisionMessageDispatcher cmd_, Collider col_)
        {
            string tag = col_.tag;

            // Only these three burst tags can force a swallowed ball out.
            if (tag == "airBurst" || tag == "EnvironmentAirburst" || tag == "SuperCharge")
            {
                PlayerClass player = cmd_.GetComponent<PlayerClass>();
                ShootAbility shootAbility = player.getAbility<ShootAbility>(BaseAbilityClass.AbilityType.SHOOT);
                if (shootAbility.swallowedState == ShootAbility.SwallowedState.SWALLOWED_BALL)
                {
                    bool burp = false;
                    // Environmental bursts always work. A player's burst works when friendly fire
                    // is on, when the victim is NO_TEAM, or when the shooter is on another team. A
                    // red player hit by a red ally with friendly fire off keeps the ball.
                    if (tag != "EnvironmentAirburst")
                    {
                        AirburstClass abc = col_.GetComponent<AirburstClass>();
                        bool ff = GlobalVariables.instance.FriendlyFire;
                        if (ff || player.playerData.team == Team.NO_TEAM || player.playerData.team != abc.spawner.Owner.playerData.team)
                        {
                            burp = true;
                        }
                    }
                    if (burp || tag == "EnvironmentAirburst")
                    {
                        shootAbility.BurpUpBall();
                        // The burp also stuns the victim for _onBurpStunDuration.
                        player.Stun(_onBurpStunDuration, true);
                    }
                }
            }
        }
        #endregion

        private bool _isGameEnding;
        [SerializeField]
        private float _onBurpStunDuration;
        [SerializeField]
        private FootBallPowerupClass _footballPrefab;

        private FootBallPowerupClass _footballInstance = null;

        /// <summary>
        /// Delay in seconds between a goal and the next ball, as passed to Invoke.
        /// </summary>
        [SerializeField]
        private float timeUntilBallRespawn = 1;

        private PlayerClass _lastScorer;

        [SerializeField]
        private NootballScoreValues _scoreData;

        [SerializeField]
        private GameObject _onGoalMadePEPrefab;

        [SerializeField]
        private float _onGoalMadePESpawnOffset = 18;

        [SerializeField]
        private MyCollections.FloatyPair _screenShake;


        private Animator _goalAni;
        /// <summary>
        /// Indexed by playerIndex - 1 and sized by maxPlayerCount.
        /// </summary>
        private PlayerData[] _playerDatas;

        [SerializeField]
        private string _onGoalMadeSoundPath;

        [SerializeField]
        private string _onOwnGoalMadeSoundPath;
       
        [SerializeField]
        private string _onBallSpawnedSoundPath;

        [SerializeField]
        private GameObject _onBallSpawnPE;

    }

    /// <summary>
    /// Per-player Nootball stats: own goals as a counter, and scored goals as a list of streaks
    /// whose sum is the player's total.
    /// </summary>
    public class PlayerData
    {
        public PlayerData()
        {

        }

        public int OwnGoals
        {
            get { return _ownGoals; }
            set { _ownGoals = value; }
        }

        public void addGoalStreak()
        {
            // A new streak starts at zero and is counted up by addToLatestGoalStreak.
            _goalStreaks.Add(0);
        }

        public void addToLatestGoalStreak(int toAdd_)
        {
            // Needs at least one streak; with an empty list the index is -1 and the call throws.
            _goalStreaks[_goalStreaks.Count - 1] += toAdd_;
        }

        public int getTotalGoalsMade()
        {
            // Streaks [2, 1] give 3; own goals are not counted.
            return _goalStreaks.Sum();
        }

        private int _ownGoals = 0;
        private List<int> _goalStreaks = new List<int>();
    }
}
