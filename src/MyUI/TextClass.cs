/*
 * Draws one string as a two-layer UI label: a front Text that is white, or yellow while selected,
 * and a second Text shifted 2 units right and down that is opaque black only while selected, so
 * selection adds a drop shadow. Each style method rewrites both layers' string, layout, colour and
 * a shared font, which is loaded once into a static field and reused by all instances. Selection
 * goes through the Selectable methods. getCharacterRects measures the glyphs of one layer, and
 * setAlpha fades both layers together with the black outlines that Awake attaches.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace MyUI
{
    public class TextClass : MonoBehaviour, Selectable
    {
        [SerializeField]
        private Text normalText;
        [SerializeField]
        private Text markedText;
        /// <summary>
        /// Created or fetched in Awake; setAlpha dereferences both, so it must not run before
        /// Awake.
        /// </summary>
        private Outline _normalTextOutline;
        private Outline _markedTextOutline;
        /// <summary>
        /// Shared by every instance; loaded on first need in setValues or Start, then assigned to
        /// both layers by each style method.
        /// </summary>
        private static Font majkFont = null;
        [SerializeField]
        private string _text;
        [SerializeField]
        private bool _previewSelected = true;
        public bool isSelected { get; private set; }
        /// <summary>
        /// Setting it writes straight to both Text components and leaves colour and layout as they
        /// are; the style methods later copy _text into them again.
        /// </summary>
        public string textValue {get{return _text;}set{_text = value;normalText.text = value;markedText.text = value;}}

        private static void loadFont()
        {
            majkFont = Resources.Load<Font>("Fonts/MajkFont");
        }

        private void setValues()
        {
            if (majkFont == null)
            {
                loadFont();
            }
            
            setNormalTextDeSelected();
            setMarkedTextDeSelected();
        }

        /// <summary>
        /// Runs in the editor when serialized fields change, so the inspector preview shows the
        /// deselected style with best-fit sizing turned on.
        /// </summary>
        private void OnValidate()
        {
            setValues();
            normalText.resizeTextForBestFit = true;
            markedText.resizeTextForBestFit = true;
        }

        void Awake()
        {
            // useGraphicAlpha is false so the outline keeps its own alpha instead of following the
            // text colour; setAlpha therefore sets the outline alpha separately.
            _normalTextOutline = normalText.gameObject.getOrAddComponent<Outline>();
            _normalTextOutline.useGraphicAlpha = false;
            _normalTextOutline.effectColor = new Color(0f, 0f, 0f, 1f);

            _markedTextOutline = markedText.gameObject.getOrAddComponent<Outline>();
            _markedTextOutline.useGraphicAlpha = false;
            _markedTextOutline.effectColor = new Color(0f, 0f, 0f, 1f);
        }

        //---Selectable implementation-----------------------

        public void Select() 
        {
            setNormalTextSelected();
            setMarkedTextSelected();

            isSelected = true;
        }

        public void DeSelect()
        {
            isSelected = false;

            setNormalTextDeSelected();
            setMarkedTextDeSelected();
        }

        public void SetSelected(bool selected_)
        {
            if(selected_)
            {
                Select();
            }
            else
            {
                DeSelect();
            }
		}

        //------------------------------------------------

        private void setNormalTextSelected()
        {
            if(normalText != null)
            {
                RectTransform tr = normalText.GetComponent<RectTransform>();

                tr.offsetMax = Vector2.zero;
                tr.offsetMin = Vector2.zero;
                tr.anchorMin = Vector2.zero;
                tr.anchorMax = Vector2.one;
                
                normalText.color = Color.yellow;
                normalText.text = _text;
                normalText.alignment = TextAnchor.MiddleCenter;
                normalText.font = majkFont;
            }
        }

        private void setMarkedTextSelected()
        {
            if(markedText != null)
            {
                RectTransform tr = markedText.GetComponent<RectTransform>();
                // Equal offsets on both corners move the rect without resizing it: with anchors
                // stretched to the parent, the layer keeps its size and sits 2 units right and 2
                // units down, behind the front layer as a shadow.
                tr.offsetMax = new Vector2(2f, -2f);
                tr.offsetMin = new Vector2(2f, -2f);
                tr.anchorMin = Vector2.zero;
                tr.anchorMax = Vector2.one;
                
                markedText.color = new Color(0f, 0f, 0f, 1f);
                markedText.text = _text;
                markedText.alignment = TextAnchor.MiddleCenter;
                markedText.font = majkFont;
            }
        }
		
		        private void setNormalTextDeSelected()
        {
            if(normalText != null)
            {
                RectTransform tr = normalText.GetComponent<RectTransform>();

                tr.offsetMax = Vector2.zero;
                tr.offsetMin = Vector2.zero;
                tr.anchorMin = Vector2.zero;
                tr.anchorMax = Vector2.one;
                
                normalText.color = Color.white;
                normalText.text = _text;
                normalText.alignment = TextAnchor.MiddleCenter;
                normalText.font = majkFont;
            }
        }

        private void setMarkedTextDeSelected()
        {
            if(markedText != null)
            {
                RectTransform tr = markedText.GetComponent<RectTransform>();
                tr.offsetMax = new Vector2(2f, -2f);
                tr.offsetMin = new Vector2(2f, -2f);
                tr.anchorMin = Vector2.zero;
                tr.anchorMax = Vector2.one;
                
                // Zero alpha hides the shadow layer while deselected; the component itself stays
                // enabled.
                markedText.color = new Color(0f, 0f, 0f, 0f);
                markedText.text = _text;
                markedText.alignment = TextAnchor.MiddleCenter;
                markedText.font = majkFont;
            }
        }
		
		
        public Rect[] getCharacterRects()
        {
            Rect[] rects = null;
            // Measures the shadow layer while selected, otherwise the front layer.
            Text t = isSelected ? markedText : normalText;
            // Forces a layout and mesh rebuild so the text generator's vertices match the current
            // string before they are read.
            Canvas.ForceUpdateCanvases();
            // Generator vertices are local to the text; adding this component's world position
            // shifts them, with no rotation or scale applied.
            Vector3[] vertices = t.cachedTextGenerator.GetVerticesArray().Select(x => x.position + transform.position).ToArray();
            // Each glyph is a quad of four vertices, so 12 vertices give 3 rects; i*0.25f below is
            // likewise the quad number i/4.
            rects = new Rect[Mathf.RoundToInt(vertices.Length * 0.25f)];
            
            for(int i = 0; i < vertices.Length; i+=4)
            {
                // The code takes v0 to v1 as the quad's top edge for the width, v0 above v3 for
                // the height, and v3 as the rect's corner; e.g. v0 (10,20), v1 (18,20) and v3
                // (10,8) give a rect at (10,8) sized 8 by 12.
                float width = vertices[i+1].x - vertices[i].x;
                float height = vertices[i].y - vertices[i+3].y;
                int idx = Mathf.RoundToInt(i*0.25f);
                rects[idx] = new Rect(vertices[i+3], new Vector2(width, height));
            }
            
            // A final rect whose min equals its max has no area and is dropped from the result.
            if(rects.Length > 0 && rects[rects.Length-1].min == rects[rects.Length-1].max)
            {
                System.Collections.Generic.List<Rect> l = new System.Collections.Generic.List<Rect>();
                l = rects.ToList();
                l.RemoveAt(l.Count-1);
                rects = l.ToArray();
            }
            return rects;
        }



        void Start ()
        {
            // Loads the font here as well because OnValidate runs only in the editor, so in a
            // build Start is where the shared font gets filled.
            if(majkFont == null)
            {
                loadFont();
            }
            normalText.font = majkFont;
            markedText.font = majkFont;
        }

        void Update () 
        {
        }

        public void hideText(bool hidden_ = true)
        {
            // Disables the graphics rather than the GameObject, so text, colour and selection
            // state are kept for when the label is shown again.
            normalText.enabled = !hidden_;
            markedText.enabled = !hidden_;
        }

        /// <summary>
        /// Overwrites the alpha of both layers and outlines (the shadow layer's only while selected,
        /// so it stays hidden otherwise); a later Select or DeSelect resets the text colours to
        /// their fixed values.
        /// </summary>
        public void setAlpha(float alpha_)
        {
            normalText.color = new Color(normalText.color.r, normalText.color.g, normalText.color.b, alpha_);
            markedText.color = new Color(markedText.color.r, markedText.color.g, markedText.color.b, isSelected ? alpha_ : 0f);


            _normalTextOutline.effectColor = new Color(_normalTextOutline.effectColor.r, _normalTextOutline.effectColor.g, _normalTextOutline.effectColor.b, alpha_);
            _markedTextOutline.effectColor = new Color(_markedTextOutline.effectColor.r, _markedTextOutline.effectColor.g, _markedTextOutline.effectColor.b, alpha_);

        }
    }//class
}//namespace
