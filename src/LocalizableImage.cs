/*
 * Replaces the Image sprite on this object with a localized sprite looked up by ID, and resizes
 * the rect to the sprite's pixel width and height. Start does this automatically unless
 * m_autoTranslate is off.
 */
using UnityEngine;

namespace Sellaren {
    public class LocalizableImage : MonoBehaviour {

        [SerializeField]
        private string m_ID;
        [SerializeField]
        private bool m_autoTranslate = true;

        // Use this for initialization
        void Start()
        {
            Translate();
        }

        public void Translate()
        {
            if(m_autoTranslate)
                Translate(m_ID);
        }

        public void Translate(int n)
        {
            // The number is appended to the ID, so "icon" with 2 looks up "icon2"; this path
            // ignores m_autoTranslate.
            Translate(m_ID + n);
        }

        public void Translate(string id)
        {
            Sprite sprite = TextUtils.TranslateImage(id);

            // When no sprite is found, the current image and its size stay as they were.
            if (sprite)
            {
                UnityEngine.UI.Image image = GetComponent<UnityEngine.UI.Image>();
                image.sprite = sprite;
                image.rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
            }

        }

    }
}
