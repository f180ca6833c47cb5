using UnityEngine;
using UnityEngine.UI;
using MyUI;
using MyInput;
using Button = MyInput.Button;

namespace Player.Scenes
{
    /// <summary>
    /// Builders for the game's MyUI widgets and texts, in their plainest working form: the child
    /// objects and serialized fields each widget looks up, set the way Unity's deserializer would.
    /// Each widget is built inactive and activated last, so it awakens with its fields set whether
    /// or not it is built inside a scene builder. Positions are local; neighbours come from them.
    /// </summary>
    public static class Ui
    {
        /// <summary>A UI object (with a RectTransform) under parent, at local x, y.</summary>
        public static GameObject Node(string name, Transform parent, float x = 0, float y = 0)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }

        /// <summary>AddComponent, then the defaults Unity's deserializer gives serialized fields.</summary>
        public static T Add<T>(GameObject go) where T : Component
        {
            T c = go.AddComponent<T>();
            Fields.FillDefaults(c);
            return c;
        }

        /// <summary>A plain UI Text.</summary>
        public static Text Text(Transform parent, string name, string text, float x = 0, float y = 0)
        {
            Text t = Node(name, parent, x, y).AddComponent<Text>();
            t.text = text;
            return t;
        }

        /// <summary>A blank Image.</summary>
        public static Image Image(Transform parent, string name, float x = 0, float y = 0)
        {
            return Node(name, parent, x, y).AddComponent<Image>();
        }

        /// <summary>An Animator that holds the given bool parameters (false at start).</summary>
        public static Animator Animator(GameObject go, params string[] bools)
        {
            Animator ani = go.AddComponent<Animator>();
            foreach (string b in bools)
            {
                ani.SetBool(b, false);
            }
            return ani;
        }

        /// <summary>TextClass: the text, drawn by two Text layers (the marked one is the shadow behind).</summary>
        public static TextClass Label(Transform parent, string name, string text, float x = 0, float y = 0)
        {
            GameObject go = Node(name, parent, x, y);
            go.SetActive(false);
            Text marked = Text(go.transform, "Marked", text);
            Text normal = Text(go.transform, "Normal", text);
            TextClass label = Add<TextClass>(go);
            Fields.Set(label, "normalText", normal);
            Fields.Set(label, "markedText", marked);
            Fields.Set(label, "_text", text);
            go.SetActive(true);
            return label;
        }

        /// <summary>TextButtonClass with its TextClass child.</summary>
        public static TextButtonClass TextButton(Transform parent, string name, string text, float x = 0, float y = 0)
        {
            GameObject go = Node(name, parent, x, y);
            go.SetActive(false);
            Label(go.transform, "Label", text);
            TextButtonClass button = Add<TextButtonClass>(go);
            go.SetActive(true);
            return button;
        }

        /// <summary>
        /// A TextButtonClass prefab (an asset), for SwipeMenuClass._dataValuePrefab.
        /// </summary>
        public static GameObject TextButtonPrefab(string name)
        {
            using (EngineHost.BuildingAssets())
            {
                return TextButton(null, name, "").gameObject;
            }
        }

        /// <summary>
        /// A LoadLevelPreviewClass prefab (an asset), one cell of a level grid: border, screenshot
        /// (named previewName) and the level's name at nameY.
        /// </summary>
        public static GameObject LevelPreviewPrefab(string previewName, float nameY)
        {
            using (EngineHost.BuildingAssets())
            {
                GameObject go = Node("LevelPreview", null);
                go.SetActive(false);
                Image border = Image(go.transform, "Border");
                Image preview = Image(go.transform, previewName);
                TextClass name = Label(go.transform, "LevelName", "", 0, nameY);
                LoadLevelPreviewClass cell = Add<LoadLevelPreviewClass>(go);
                Fields.Set(cell, "_border", border);
                Fields.Set(cell, "_preview", preview);
                Fields.Set(cell, "_previewText", name);
                Fields.Set(cell, "_selectedBorder", GameAssets.sprite("SelectedBorder"));
                Fields.Set(cell, "_normalBorder", GameAssets.sprite("NormalBorder"));
                go.SetActive(true);
                return go;
            }
        }

        /// <summary>
        /// AnimatedImageButtonClass: an Image with an Animator holding Highlighted/Normal/Hidden,
        /// and a caption Text as the art would show it.
        /// </summary>
        public static AnimatedImageButtonClass AnimatedImageButton(Transform parent, string name, string caption, float x = 0, float y = 0)
        {
            GameObject go = Node(name, parent, x, y);
            go.SetActive(false);
            go.AddComponent<Image>();
            Animator(go, "Highlighted", "Normal", "Hidden");
            Text(go.transform, "Caption", caption);
            AnimatedImageButtonClass button = Add<AnimatedImageButtonClass>(go);
            go.SetActive(true);
            return button;
        }

        /// <summary>
        /// SliderClass: a filled bar (fillAmount is the value, 0..1) and a TextButtonClass label whose
        /// component is disabled (nothing calls set on it).
        /// </summary>
        public static SliderClass Slider(Transform parent, string name, string caption, float sliderSpeed, float x = 0, float y = 0)
        {
            GameObject go = Node(name, parent, x, y);
            go.SetActive(false);
            TextButtonClass label = TextButton(go.transform, "Label", caption, -200);
            label.enabled = false;
            Image bar = Image(go.transform, "Bar", 200);
            bar.fillAmount = 1;
            SliderClass slider = Add<SliderClass>(go);
            Fields.Set(slider, "sliderBar", bar);
            Fields.Set(slider, "_text", label);
            Fields.Set(slider, "sliderSpeed", sliderSpeed);
            go.SetActive(true);
            return slider;
        }

        /// <summary>
        /// SwipeMenuClass: a TextClass caption as its descriptive text and one TextButtonClass per
        /// value under its data-values parent. Right/left (stick or dpad) step it while entered.
        /// valuePrefab is needed only when the game fills it with set(string[]).
        /// </summary>
        public static SwipeMenuClass SwipeMenu(Transform parent, string name, string caption, string[] values, bool wrap,
            GameObject valuePrefab = null, float x = 0, float y = 0)
        {
            GameObject go = Node(name, parent, x, y);
            go.SetActive(false);
            TextClass label = Label(go.transform, "Caption", caption, -200);
            RectTransform valuesParent = Node("Values", go.transform, 200).GetComponent<RectTransform>();
            for (int i = 0; i < values.Length; i++)
            {
                TextButton(valuesParent, values[i], values[i]);
            }
            SwipeMenuClass swipe = Add<SwipeMenuClass>(go);
            Fields.Set(swipe, "_positiveDirection", MyInput.Action.MOVE_RIGHT);
            Fields.Set(swipe, "_negativeDirection", MyInput.Action.MOVE_LEFT);
            Fields.Set(swipe, "_altPositiveDirection", Button.DPAD_RIGHT);
            Fields.Set(swipe, "_altNegativeDirection", Button.DPAD_LEFT);
            Fields.Set(swipe, "_wrapSelection", wrap);
            Fields.Set(swipe, "_dataValuesParent", valuesParent);
            Fields.Set(swipe, "_dataValuePrefab", valuePrefab);
            Fields.Set(swipe, "_descriptiveTextsParent", label.transform);
            go.SetActive(true);
            return swipe;
        }

        /// <summary>
        /// CounterClass showing its value as text (TextNumberHolderClass), with a caption button as
        /// its text. Increase/decrease: right/left (stick or dpad). A valueHolder given (built and
        /// awakened before) becomes its first child instead of the text value.
        /// </summary>
        public static CounterClass Counter(Transform parent, string name, string caption, int startingValue, int lowerBound, int upperBound,
            float x = 0, float y = 0, NumberHolderClass valueHolder = null)
        {
            GameObject go = Node(name, parent, x, y);
            go.SetActive(false);
            if (valueHolder != null)
            {
                valueHolder.transform.SetParent(go.transform, false);
            }
            GameObject texts = Node("Texts", go.transform, -200);
            TextButton(texts.transform, "Caption", caption);
            if (valueHolder == null)
            {
                GameObject value = Node("Value", go.transform, 200);
                value.SetActive(false);
                TextClass valueText = Label(value.transform, "Text", "" + startingValue);
                TextNumberHolderClass holder = Add<TextNumberHolderClass>(value);
                Fields.Set(holder, "_valueHolder", valueText);
                Fields.Set(holder, "_ani", Animator(value, "Highlighted", "Normal"));
                value.SetActive(true);
                valueHolder = holder;
            }
            CounterClass counter = Add<CounterClass>(go);
            Fields.Set(counter, "_enableLowerBound", true);
            Fields.Set(counter, "_lowerBound", lowerBound);
            Fields.Set(counter, "_enableUpperBound", true);
            Fields.Set(counter, "_upperBound", upperBound);
            Fields.Set(counter, "_increaseValue", MyInput.Action.MOVE_RIGHT);
            Fields.Set(counter, "_decreaseValue", MyInput.Action.MOVE_LEFT);
            Fields.Set(counter, "_altIncreaseValue", Button.DPAD_RIGHT);
            Fields.Set(counter, "_altDecreaseValue", Button.DPAD_LEFT);
            Fields.Set(counter, "_valueHolder", valueHolder);
            Fields.Set(counter, "_textParent", texts);
            Fields.Set(counter, "timeUntilRepeat", 0.5f);
            Fields.Set(counter, "startingValue", startingValue);
            go.SetActive(true);
            return counter;
        }

        /// <summary>
        /// DialogClass with its query text, and the confirm button left of (and before) the cancel
        /// button. It must be active at load: its Awake wires the buttons and hides it.
        /// </summary>
        public static DialogClass Dialog(Transform parent, string name, float x = 0, float y = 0)
        {
            GameObject go = Node(name, parent, x, y);
            go.SetActive(false);
            TextClass query = Label(go.transform, "Query", "", 0, 100);
            TextButtonClass confirm = TextButton(go.transform, "Confirm", "Ok", -150, -100);
            TextButtonClass cancel = TextButton(go.transform, "Cancel", "Cancel", 150, -100);
            DialogClass dialog = Add<DialogClass>(go);
            Fields.Set(dialog, "_queryText", query);
            Fields.Set(dialog, "_confirmButton", confirm);
            Fields.Set(dialog, "_cancelButton", cancel);
            go.SetActive(true);
            return dialog;
        }
    }
}
