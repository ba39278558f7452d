/*
 * Asset that turns a number into a row of icon sprites for a description box. Attack ratings
 * become a bar of filled and empty slots, hearts become quarter-step heart icons, and an element
 * index picks a single sprite.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    [CreateAssetMenu(menuName = "Dragon/UI/DescriptionBox Images")]
    public class DescriptionBoxImages : ScriptableObject
    {
        [SerializeField]
        private Sprite[] m_heartImages = null;

        [SerializeField]
        private Sprite[] m_elementImages = null;

        [SerializeField]
        private Sprite[] m_attackImages = null;

        /// <summary>
        /// Row length for both the attack bar and the hearts row.
        /// </summary>
        [SerializeField]
        private int m_attackIconSlots = 10;

        public Sprite[] GetImages (DescriptionImageType type, int value)
        {
            switch (type)
            {
                case DescriptionImageType.ATTACK:
                    Sprite[] imagesArrayToUseOne = new Sprite[m_attackIconSlots];
                    for (int i = 0; i < m_attackIconSlots; ++i)
                    {
                        // Slots below value use sprite [1] and the rest use [0]; value 3 with 10
                        // slots gives three [1] then seven [0].
                        imagesArrayToUseOne[i] = (i >= value) ? m_attackImages[0] : m_attackImages[1];
                    }
                    return imagesArrayToUseOne;
                case DescriptionImageType.ELEMENT:
                    Sprite[] imagesArrayToUseTwo = new Sprite[1] { m_elementImages[value] };
                    return imagesArrayToUseTwo;
                case DescriptionImageType.HEARTS:
                    Sprite[] imagesArrayToUseThree = new Sprite[m_attackIconSlots];
                    // Each heart holds four units. Slots before value/4 get the full sprite [4],
                    // the next slot gets [value % 4], and later slots get [0]. Value 10 gives two
                    // full hearts, then [2] in slot 2, then [0] in slots 3 to 9.
                    int heartCounts = Mathf.FloorToInt(value / 4.0f);
                    for (int i = 0; i < m_attackIconSlots; ++i)
                    {
                        if (i < heartCounts)
                        {
                            imagesArrayToUseThree[i] = m_heartImages[4];
                        }
                        else if (i == heartCounts)
                        {
                            imagesArrayToUseThree[i] = m_heartImages[(value % 4)];
                        }
                        else
                        {
                            imagesArrayToUseThree[i] = m_heartImages[0];
                        }
                    }
                    return imagesArrayToUseThree;
            }
            return null;
        }
    }
}
