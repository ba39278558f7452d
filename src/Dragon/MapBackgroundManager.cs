/*
 * Fills the map background for one scene with an opened-over-total chest count such as "3 / 10"
 * and the scene's localized title; each UI reference is optional and is skipped when unassigned.
 */
using UnityEngine;
using TMPro;

namespace Sellaren.Dragon
{
    public class MapBackgroundManager : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI m_chestText;
        [SerializeField] private Canvas m_chestCanvas;
        [SerializeField] private TextMeshProUGUI m_titleText;

        public void SetValues(SceneLoader.Scene mapScene)
        {
            if( m_chestCanvas != null)
            {
                // Makes this canvas use its own sorting order instead of inheriting the parent
                // canvas's.
                m_chestCanvas.overrideSorting = true;
            }

            if(m_chestText != null)
            {
                m_chestText.text = DragonGlobalAccessor.PlayerProgress.GetOpenedChestCount(mapScene) + " / " + DragonGlobalAccessor.DragonGame.ChestsLibrary.GetChestCount(mapScene);
            }

            if( m_titleText != null )
            {
                m_titleText.text = SceneLoader.GetSceneLocalizationNameFromScene(mapScene);
            }
        }
    }
}
