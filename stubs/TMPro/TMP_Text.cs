// Stand-in for TextMesh Pro: TMPro.TMP_Text, the text component base. It holds what the code sets; nothing is drawn.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [UnityEngine.SerializeField]
        protected string m_text = string.Empty;

        [UnityEngine.SerializeField]
        protected float m_fontSize = 36f;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; }
        }

        public void SetText(string text)
        {
            this.text = text;
        }
    }
}
