/*
 * Plays a random head blendshape when players score kills. On Start it subscribes to the
 * statistics of the level's current players, and of players who hot-join later. Each "didOneKill"
 * event rolls against _onDeathTriggerChange, and on success one child head, picked at random,
 * plays its blendshape.
 */
using System.Linq;
using UnityEngine;

public class TootmoreBlendshapeController : MonoBehaviour {
  [SerializeField] private float _onDeathTriggerChange;
  private HeadBlendshapeController[] _heads;
  [SerializeField] private float _interpolationDuration;
  [SerializeField] private float _activatedDuration;

  // Use this for initialization
  private void Awake() {
    // Collected once; heads added as children later are not seen.
    _heads = GetComponentsInChildren<HeadBlendshapeController>();
  }

  private void Start() {
    var level = LevelClass.Instance;
    if (level != null) {
      level.activePlayers.ToList().ForEach(x => x.statistics.addStatisticsUpdatedListener(OnPlayerStatisticsUpdated));
      level.addPlayerHotJoinListener(OnPlayerHotJoin);
    }
  }

  private void OnPlayerHotJoin(PlayerClass player_) {
    player_.statistics.addStatisticsUpdatedListener(OnPlayerStatisticsUpdated);
  }

  private void OnPlayerStatisticsUpdated(PlayerStatistics statistics_, string eventData_) {
    // A background that LevelClass.updateEnvironment replaced stays a listener after it is
    // destroyed, and its heads are gone.
    if (this == null) {
      return;
    }
    if (eventData_.StartsWith("didOneKill")) {
      rollTrigger();
    }
  }

  private void rollTrigger() {
    // For example, a chance of 0.25 triggers on about a quarter of kills; 0 never triggers.
    if (Random.Range(0f, 1f) < _onDeathTriggerChange) {
      triggerBlendshape();
    }
  }

  private void triggerBlendshape() {
    if (_heads.Length == 0) {
      Debug.LogWarning("trying to trigger a blendshape when there are no heads");
      return;
    }
    // The integer Random.Range excludes its upper bound, so the index always falls inside _heads.
    var index = Random.Range(0, _heads.Length);
    _heads[index].triggerBlendShape(_activatedDuration, _interpolationDuration);
  }
}
