// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): camera effects that draw
// nothing here and only hold the values the game sets.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class ColorCorrectionCurves : MonoBehaviour
    {
        public float saturation = 1f;
    }

    public class DepthOfField : MonoBehaviour
    {
    }
}
