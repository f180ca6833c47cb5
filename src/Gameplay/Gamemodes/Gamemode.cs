using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Gamemodes
{
    /// <summary>
    /// Base of the rules a match is played by. LevelClass makes one from the mode's prefab and drives
    /// it: set, OnGameInit, OnGameStart and OnGameOver (OnGameInit and OnGameStart again on a
    /// rematch). Modes fill in the protected hooks; by default pickups spawn over time.
    /// </summary>
    public abstract class Gamemode : MonoBehaviour
    {
        /// <summary>
        /// Each mode's prefab sits in Resources under this folder, named after its GamemodeType, e.g.
        /// "Gamemodes/NOOTBALL".
        /// </summary>
        public const string GAMEMODE_RESOURCES_PATH = "Gamemodes/";

        [SerializeField]
        private Sprite _previewImage;
        [SerializeField]
        private string _description;

        private UnityAction<PickupSpawnBlockClass, BasePowerupClass.PowerupType> _spawnPickup;

        public abstract GamemodeType Type { get; }
        public abstract ScoreValues ScoreData { get; }

        private static Gamemode getPrefab(GamemodeType type_)
        {
            return Resources.Load<Gamemode>(GAMEMODE_RESOURCES_PATH + type_);
        }

        /// <summary>
        /// Makes the mode's instance from its prefab, so it comes with the assets set on the prefab.
        /// </summary>
        public static T getGamemodeInstance<T>(GamemodeType type_) where T : Gamemode
        {
            return Instantiate(Resources.Load<T>(GAMEMODE_RESOURCES_PATH + type_));
        }

        public static Sprite getPreviewImage(GamemodeType type_)
        {
            return getPrefab(type_)._previewImage;
        }

        public static string getDescription(GamemodeType type_)
        {
            return getPrefab(type_)._description;
        }

        /// <summary>
        /// spawnPickup_ puts a pickup of the given type on the given spawn point.
        /// </summary>
        public void set(UnityAction<PickupSpawnBlockClass, BasePowerupClass.PowerupType> spawnPickup_)
        {
            _spawnPickup = spawnPickup_;
            OnSet();
        }

        public void OnGameInit()
        {
            OnGameInitDetails();
        }

        /// <summary>
        /// Runs when the countdown ends.
        /// </summary>
        public void OnGameStart()
        {
            OnGameStartDetails();
            InitializePickupHandling();
        }

        /// <summary>
        /// The pickup spawner is stopped here, since modes may skip the base OnGameOverDetails.
        /// </summary>
        public void OnGameOver()
        {
            CancelInvoke("spawnRandomPickup");
            OnGameOverDetails();
        }

        /// <summary>
        /// Called after every team score change. No crown is carried by these scripts, so there is
        /// nothing to hand over.
        /// </summary>
        public void UpdateCrownOwnerShip()
        {
        }

        void Start()
        {
            OnStart();
        }

        void Update()
        {
            // The mode only plays while the match runs, not during countdown, pause or game over.
            if (LevelClass.Instance.Status == GameStatus.RUNNING)
            {
                OnUpdate();
            }
        }

        protected virtual void OnStart() { }
        protected virtual void OnUpdate() { }
        protected virtual void OnSet() { }
        protected virtual void OnGameInitDetails() { }
        protected virtual void OnGameStartDetails() { }
        protected virtual void OnGameOverDetails() { }

        /// <summary>
        /// Spawns a pickup every minSpawnTime to maxSpawnTime seconds (GlobalVariables) on a free
        /// pickup spawn point, of a type picked from GlobalVariables.pickupPrefabs.
        /// </summary>
        protected virtual void InitializePickupHandling()
        {
            scheduleNextPickup();
        }

        private void scheduleNextPickup()
        {
            Invoke("spawnRandomPickup", Random.Range(GlobalVariables.instance.minSpawnTime, GlobalVariables.instance.maxSpawnTime));
        }

        /// <summary>
        /// When every spawn point is taken, this round spawns nothing.
        /// </summary>
        private void spawnRandomPickup()
        {
            PickupSpawnBlockClass[] spawnPoints = LevelClass.Instance.getAvailablePickupSpawnPoints();
            if (spawnPoints.Length > 0)
            {
                _spawnPickup(spawnPoints.getRandomEntry(), GlobalVariables.instance.pickupPrefabs.getRandomEntry().StoredPowerup.type);
            }
            scheduleNextPickup();
        }
    }
}
