// Stand-in for the engine's UI components: they hold their state and fire their events; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        float fill = 1;

        public float fillAmount
        {
            get { return fill; }
            set { fill = Mathf.Clamp01(value); }
        }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Button : MonoBehaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : MonoBehaviour
    {
        /// <summary>
        /// Unity's Toggle.isOn is a property that fires onValueChanged when it changes; in this
        /// stub it is a plain field with no event.
        /// </summary>
        public bool isOn = true;
    }

    public class Slider : MonoBehaviour
    {
        public float minValue, maxValue = 1;
        float current;

        public float value
        {
            get { return current; }
            // Unity's Slider.value setter also fires onValueChanged and rounds when wholeNumbers
            // is set; this stub only clamps.
            set { current = Mathf.Clamp(value, minValue, maxValue); }
        }
    }

    public class Dropdown : MonoBehaviour
    {
        [System.Serializable]
        public class OptionData
        {
            public string text;
            public Sprite image;

            OptionData() { }

            public OptionData(string text, Sprite image)
            {
                this.text = text;
                this.image = image;
            }
        }

        public List<OptionData> options = new List<OptionData>();
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();
        int current;

        public int value
        {
            get { return current; }
            set
            {
                if (options.Count == 0) return;
                int v = System.Math.Clamp(value, 0, options.Count - 1);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }

        public void AddOptions(List<string> texts)
        {
            foreach (string t in texts) options.Add(new OptionData(t, null));
        }

        public void AddOptions(List<OptionData> list) { options.AddRange(list); }

        public void ClearOptions()
        {
            options.Clear();
            current = 0;
        }
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        // no layout engine here: children keep the positions they were given
        public void SetLayoutVertical() { }
    }
}
