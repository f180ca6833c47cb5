using System.Collections;
using UnityEngine;

/// <summary>
/// One head of the Tootmore. A trigger blends its blendshape in, holds it and blends it out again.
/// </summary>
public class HeadBlendshapeController : MonoBehaviour {
  [SerializeField] private int _blendShapeIndex;
  private SkinnedMeshRenderer _mesh;
  // 0 is the rest pose, 1 the full blendshape.
  private float _weight;

  private void Awake() {
    _mesh = GetComponentInChildren<SkinnedMeshRenderer>();
  }

  /// <summary>
  /// Blends in over interpolationDuration_, holds for activatedDuration_, then blends out over
  /// interpolationDuration_. A trigger while one runs starts over from the current weight.
  /// </summary>
  public void triggerBlendShape(float activatedDuration_, float interpolationDuration_) {
    StopAllCoroutines();
    StartCoroutine(blend(activatedDuration_, interpolationDuration_));
  }

  private IEnumerator blend(float activatedDuration_, float interpolationDuration_) {
    while (_weight < 1) {
      setWeight(interpolationDuration_ > 0 ? _weight + Time.deltaTime / interpolationDuration_ : 1);
      yield return null;
    }
    yield return new WaitForSeconds(activatedDuration_);
    while (_weight > 0) {
      setWeight(interpolationDuration_ > 0 ? _weight - Time.deltaTime / interpolationDuration_ : 0);
      yield return null;
    }
  }

  private void setWeight(float weight_) {
    _weight = Mathf.Clamp01(weight_);
    // Blendshape weights run from 0 to 100.
    _mesh.SetBlendShapeWeight(_blendShapeIndex, _weight * 100);
  }
}
