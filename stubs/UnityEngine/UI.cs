// Stand-in for Unity's UI module, which these machines don't have: only the members that
// src/MainController.cs and the example call, each doing its plain work. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Text : Component
    {
        public string text { get; set; }
    }

    public class InputField : Component
    {
        public string text { get; set; }
    }

    public class Toggle : Component
    {
        public bool isOn { get; set; }
    }

    public class Button : Component
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Dropdown : Component
    {
        public class OptionData
        {
            public string text { get; set; }
        }

        int selected;
        public List<OptionData> options { get; } = new List<OptionData>();
        public UnityEvent<int> onValueChanged { get; } = new UnityEvent<int>();

        // Picking another option tells the listeners; picking the same one again does not.
        public int value
        {
            get => selected;
            set
            {
                if (value == selected) return;
                selected = value;
                onValueChanged.Invoke(value);
            }
        }

        public void AddOptions(List<string> texts) => texts.ForEach(text => options.Add(new OptionData { text = text }));
    }
}
