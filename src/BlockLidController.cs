using UnityEngine;

public class BlockLidController : MonoBehaviour {
  [SerializeField] private GameObject _straightLid;
  [SerializeField] private GameObject _singleLid;
  [SerializeField] private GameObject _endingLid;

  /// <summary>
  /// Same neighbour order as setMesh: top, right, bottom, left; exactly one lid variant ends up
  /// visible, or none at all.
  /// </summary>
  public void setLid(BaseBlockClass parent_, BaseBlockClass[] neighbours_) {
    var topBlock = neighbours_[0];
    var rhsBlock = neighbours_[1];
    var btmBlock = neighbours_[2];
    var lhsBlock = neighbours_[3];

    var topFree    = topBlock == null || !BaseBlockClass.canConnect(parent_, topBlock);
    // A shooty block to the right or left that fires upward counts as free for the lid, even
    // though it may still connect for the mesh.
    var rightFree  = rhsBlock == null || !BaseBlockClass.canConnect(parent_, rhsBlock) || (rhsBlock is ShootyBlockClass && ( (ShootyBlockClass)rhsBlock).targetDirection == Vector3.up );
    var bottomFree = btmBlock == null || !BaseBlockClass.canConnect(parent_, btmBlock);
    var leftFree   = lhsBlock == null || !BaseBlockClass.canConnect(parent_, lhsBlock) || (lhsBlock is ShootyBlockClass && ( (ShootyBlockClass)lhsBlock).targetDirection == Vector3.up );

    var topAndBottomFree = topFree && bottomFree;
    var sidesFree        = leftFree && rightFree;
    // A connected top neighbour hides every lid piece.
    if (!topFree) {
      _endingLid.SetActive(false);
      _straightLid.SetActive(false);
      _singleLid.SetActive(false);
    }
    else if (sidesFree) {
      _endingLid.SetActive(false);
      _straightLid.SetActive(false);
      _singleLid.SetActive(true);
    }
    else if (!leftFree && !rightFree) {
      _endingLid.SetActive(false);
      _straightLid.SetActive(true);
      _singleLid.SetActive(false);
    }
    else {
      if (leftFree) {
        _endingLid.transform.localRotation = Quaternion.LookRotation(Vector3.left);
      }
      else {
        _endingLid.transform.localRotation = Quaternion.LookRotation(Vector3.right);
      }

      _endingLid.SetActive(true);
      _straightLid.SetActive(false);
      _singleLid.SetActive(false);
    }
  }

  private void Start() {
  }

  private void Update() {
  }
}
