// Stand-in for Unity's immediate-mode GUI (IMGUI), as the developer overlays use it from OnGUI.
// Nothing is drawn; the host drives the controls instead of a mouse:
// - TextField returns the text it is given, or once the text the host set with
//   SetText(fieldIndex, text), where fieldIndex counts the text fields drawn in a frame from 0;
// - Label keeps its text in Labels (the labels drawn in the current or last frame);
// - Button returns true once for a label the host pressed with Press(buttonText).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        private static readonly Dictionary<int, string> _pendingText = new Dictionary<int, string>();
        private static readonly List<string> _pendingPresses = new List<string>();
        private static readonly List<string> _labels = new List<string>();
        private static int _frame = -1;
        private static int _fieldIndex;

        public static IList<string> Labels
        {
            get { return _labels.AsReadOnly(); }
        }

        /// <summary>Host side: the next Button drawn with this label returns true once.</summary>
        public static void Press(string buttonText)
        {
            _pendingPresses.Add(buttonText);
        }

        /// <summary>Host side: the text field drawn fieldIndex-th in a frame returns this text once.</summary>
        public static void SetText(int fieldIndex, string text)
        {
            _pendingText[fieldIndex] = text;
        }

        private static void NextControl()
        {
            if (_frame != Time.frameCount)
            {
                _frame = Time.frameCount;
                _fieldIndex = 0;
                _labels.Clear();
            }
        }

        public static string TextField(Rect position, string text)
        {
            NextControl();
            int index = _fieldIndex++;
            string set;
            if (_pendingText.TryGetValue(index, out set))
            {
                _pendingText.Remove(index);
                return set;
            }
            return text;
        }

        public static void Label(Rect position, string text)
        {
            NextControl();
            _labels.Add(text);
        }

        public static bool Button(Rect position, string text)
        {
            NextControl();
            return _pendingPresses.Remove(text);
        }
    }
}
