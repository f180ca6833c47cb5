// Stand-in for Unity's engine: UnityEngine.UI selectables (Selectable, Button). Nothing in src uses them,
// but their names take part in name lookup as in Unity.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
    }

    public class Button : Selectable
    {
    }
}
