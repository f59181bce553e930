// Stand-in for TextMesh Pro's labels: TMP_Text (the base, which holds the text; not abstract here, so
// that the builder can fill a field of this type) and TextMeshProUGUI (the UI label). Nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";
        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
