// Stand-in for Unity's UI components (UnityEngine.UI), written for this project: they keep their values;
// Text.preferredHeight is its number of lines times its font size. Nothing is drawn.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
        public float preferredHeight => text.Length == 0 ? 0 : text.Split('\n').Length * fontSize;
    }

    public class Image : Graphic { }

    public class Button : MonoBehaviour { }
}
