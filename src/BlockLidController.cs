using UnityEngine;

public class BlockLidController : MonoBehaviour {
  [SerializeField] private GameObject _straightLid;
  [SerializeField] private GameObject _singleLid;
  [SerializeField] private GameObject _endingLid;

  /// <summary>
  /// Same neighbour order as setMesh: left, right, top, bottom; exactly one lid variant ends up
  /// visible, or none at all.
  /// </summary>
  public void setLid(BaseBlockClass parent_, BaseBlockClass[] neighbours_) {
    var lhsBlock = neighbours_[0];
    var rhsBlock = neighbours_[1];
    var topBlock = neighbours_[2];
    var btmBlock = neighbours_[3];

    var leftFree   = lhsBlock == null || !BaseBlockClass.canConnect(parent_, lhsBlock);
    // A shooty block to the right or below that fires upward counts as free for the lid, even
    // though it may still connect for the mesh.
    var rightFree  = rhsBlock == null || !BaseBlockClass.canConnect(parent_, rhsBlock) || (rhsBlock is ShootyBlockClass && ( (ShootyBlockClass)rhsBlock).targetDirection == Vector3.up );
    var topFree    = topBlock == null || !BaseBlockClass.canConnect(parent_, topBlock);
    var bottomFree = btmBlock == null || !BaseBlockClass.canConnect(parent_, btmBlock) || (btmBlock is ShootyBlockClass && ( (ShootyBlockClass)btmBlock).targetDirection == Vector3.up );

    var topIsFree    = leftFree && topFree;
    var bottomIsFree = bottomFree && rightFree;
    // A connected left neighbour hides every lid piece.
    if (!leftFree) {
      _endingLid.SetActive(false);
      _straightLid.SetActive(false);
      _singleLid.SetActive(false);
    }
    else if (bottomIsFree) {
      _endingLid.SetActive(false);
      _straightLid.SetActive(false);
      _singleLid.SetActive(true);
    }
    else if (!bottomFree && !rightFree) {
      _endingLid.SetActive(false);
      _straightLid.SetActive(true);
      _singleLid.SetActive(false);
    }
    else {
      if (bottomFree) {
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
