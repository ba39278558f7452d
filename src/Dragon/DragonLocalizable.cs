/*
 * Keeps one TextMeshPro label set to the localized text of its ID. The text refreshes when the
 * component is enabled and whenever the input method changes. That lets the sprites in the text
 * match the current input device.
 */
using UnityEngine;
using TMPro;

namespace Sellaren.Dragon
{
    public class DragonLocalizable : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI m_text;
        [SerializeField] private string m_textID;
        [SerializeField] private LocalizationType m_localizationType;

        private void OnEnable()
        {
            // Subscribed only while enabled and removed in OnDisable, so a disabled label does not
            // refresh.
            GlobalAccessor.InputManager.OnInputMethodChangedEvent += OnInputMethodChanged;
            RefreshText();
        }

        private void OnDisable()
        {
            GlobalAccessor.InputManager.OnInputMethodChangedEvent -= OnInputMethodChanged;
        }

        private void OnInputMethodChanged()
        {
            RefreshText();
        }

        private void RefreshText()
        {
            m_text.text = m_textID.TranslateWithSprites(m_localizationType);
        }
    }
}
