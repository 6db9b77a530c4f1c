// Stand-in for TextMesh Pro: TMP_Text with its UI form (TextMeshProUGUI) and the colour-gradient
// asset. The text keeps what the scripts set; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_ColorGradient : ScriptableObject
    {
    }

    // Not abstract here (unlike TextMesh Pro), so a text field that nothing wired gets a placeholder.
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField]
        protected string m_text = "";
        protected TMP_ColorGradient m_fontColorGradientPreset;

        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }

        public TMP_ColorGradient colorGradientPreset
        {
            get { return m_fontColorGradientPreset; }
            set { m_fontColorGradientPreset = value; }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
