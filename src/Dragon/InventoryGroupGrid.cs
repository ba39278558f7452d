/*
 * Treats the inventory list as a column-major grid m_gridItemHeight items tall. Up and down move
 * within a column, and left and right jump by a whole column. With a height of 3, indices 0–2 form
 * the first column, 3–5 the second, and so on.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class InventoryGroupGrid : InventoryGroup
    {
        [SerializeField]
        protected int m_gridItemHeight = 3;

        protected int gridWidth
        {
            // Integer division counts only full columns: 7 children at height 3 give 2.
            get { return transform.childCount / m_gridItemHeight; }
        }

        public override bool MoveSelectionUp()
        {
            // Stops at the top of a column: from index 3, (3-1)%3 is 2, which equals height-1, so
            // the move is refused.
            if (m_selectedItem == 0 || ((m_selectedItem - 1) % m_gridItemHeight) == (m_gridItemHeight - 1))
            {
                return false;
            }

            m_selectedItem--;

            return true;
        }

        public override bool MoveSelectionDown()
        {
            // Stops at the bottom of a column: from index 2, (2+1)%3 is 0.
            if (m_selectedItem == transform.childCount - 1 || ((m_selectedItem + 1) % m_gridItemHeight == 0))
            {
                return false;
            }

            m_selectedItem++;

            return true;
        }

        public override bool MoveSelectionLeft()
        {
            if (m_selectedItem < m_gridItemHeight)
            {
                return false;
            }

            m_selectedItem -= m_gridItemHeight;

            return true;
        }

        public override bool MoveSelectionRight()
        {
            // With 7 children and a height of 3, moving right from 4 would reach 7, which does not
            // exist, so the move is refused.
            if (m_selectedItem + m_gridItemHeight >= transform.childCount)
            {
                return false;
            }

            m_selectedItem += m_gridItemHeight;

            return true;
        }

        public override float GetCurrentItemHeight()
        {
            // Gives the row within the current column, from 0 to height-1; index 5 at height 3
            // gives 2.
            return m_selectedItem % m_gridItemHeight;
        }

        public override int GetVerticalBoxIndex()
        {
            return m_selectedItem  % m_gridItemHeight;        
        }
    }
}
