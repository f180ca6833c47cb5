/*
 * Shows the level editor's placement marker: setCanPlace keeps the flag in step with green for
 * placeable and red for not, starting green.
 */
using UnityEngine;

public class LevelEditorMarkerClass : MonoBehaviour {
  [SerializeField] private GameObject _redMarker;
  [SerializeField] private GameObject _greenMarker;

  private bool _canPlace = true;

  // Use this for initialization
  private void Start() {
    setCanPlace(true);
  }

  public void setCanPlace(bool value_) {
    _canPlace = value_;
    _greenMarker.SetActive(value_);
    _redMarker.SetActive(!value_);
  }

  public bool getCanPlace() {
    return _canPlace;
  }
}
