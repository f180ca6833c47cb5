// Stand-in for Unity's engine: UI canvas and text generation (no layout engine; nothing is drawn).
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        MiddleCenter = 4
    }

    public class Canvas : Behaviour
    {
        // No layout to bring up to date.
        public static void ForceUpdateCanvases() { }
    }

    public struct UIVertex
    {
        public Vector3 position;
    }

    public class TextGenerator
    {
        // No glyphs are laid out here, so there are no vertices.
        public UIVertex[] GetVerticesArray() => new UIVertex[0];
    }
}
