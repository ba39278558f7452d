/*
 * Sets the objectives banner to the menu translation of the player's next-objective string ID, if
 * the banner text is assigned.
 */
using UnityEngine;
using TMPro;

namespace Sellaren.Dragon
{
    public class MapObjectiveManager : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI m_ObjectivesBannerText;

        public void SetValues()
        {
            if(m_ObjectivesBannerText != null)
            {
                m_ObjectivesBannerText.text = TextUtils.Translate( DragonGlobalAccessor.PlayerProgress.GetStringIDFromNextObjective(), LocalizationType.Menu);
            }
        }
    }
}
