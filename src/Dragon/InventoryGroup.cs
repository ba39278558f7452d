/*
 * Tracks a vertical list of selectable items, one per child transform, using two indices.
 * m_selectedItem is the cursor moved by the MoveSelection methods. m_equippedItem is the item
 * chosen through SetCurrentItem, with -1 meaning none. Item details come from the serialized
 * m_childItemInfo array, which is indexed with the same indices as the children, so the two must
 * line up. Awake caches the children and marks the group initialized, and the parameterless
 * SetCurrentItem refuses to act before that. In this class, left and right moves always return
 * false.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class InventoryGroup : MonoBehaviour
    {
        [SerializeField]
        public bool m_canUnselect;
        [SerializeField]
        protected LibraryItemDetailsBase[] m_childItemInfo;
        [SerializeField]
        private LibraryItemDetailsBase m_fallbackItem;

        /// <summary>
        /// -1 means nothing is equipped; IsAnyItemSelected and GetItemFromIndex both test for it.
        /// </summary>
        protected int m_equippedItem = -1;
        protected int m_selectedItem;

        protected int m_selectAnimHash;
        protected int m_deSelectAnimHash;
        protected int m_selectionDefaultAnimStateHash;

        protected Transform[] m_childTransforms;
        private bool m_isInitialized = false;

        public LibraryItemDetailsBase FallbackItem
        {
            get
            {
                return m_fallbackItem;
            }
        }

        public void Awake()
        {
            Init();
            m_isInitialized = true;
        }

        /// <summary>
        /// Takes a snapshot of the children at call time. The move methods read
        /// transform.childCount live, so children added later can be reached by the cursor but are
        /// missing from m_childTransforms.
        /// </summary>
        public void Init()
        {
            var childItems = transform.childCount;

            m_childTransforms = new Transform[childItems];

            for (int i = 0; i < childItems; ++i)
            {
                m_childTransforms[i] = transform.GetChild(i);
            }

            m_selectAnimHash        = Animator.StringToHash("Select");
            m_deSelectAnimHash      = Animator.StringToHash("DeSelect");
            m_selectionDefaultAnimStateHash = Animator.StringToHash("Selection_default");
        }

        public virtual bool MoveSelectionUp()
        {
            if (m_selectedItem == 0)
            {
                return false;
            }

            m_selectedItem--;

            return true;
        }

        public virtual bool MoveSelectionDown()
        {
            // With 4 children the cursor stops at index 3, and the call returns false without
            // moving.
            if (m_selectedItem == (transform.childCount - 1))
            {
                return false;
            }

            m_selectedItem++;

            return true;
        }

        public virtual bool MoveSelectionLeft()
        {
            return false;
        }

        public virtual bool MoveSelectionRight()
        {
            return false;
        }


        public Vector3 GetCurrentSelectedObjectPosition()
        {
            // Falls back to Vector3.zero when Init has not run or the cursor is outside the cached
            // children.
            if (m_childTransforms != null && m_selectedItem >= 0 && m_selectedItem < m_childTransforms.Length)
            {
                return m_childTransforms[m_selectedItem].position;
            }

            return Vector3.zero;
        }
        
        public Vector3 GetCurrentEquippedObjectPosition()
        {
            if (m_childTransforms != null && m_equippedItem >= 0 && m_equippedItem < m_childTransforms.Length)
            {
                return m_childTransforms[m_equippedItem].position;
            }

            return Vector3.zero;
        }
        public bool IsAnyItemUnlocked()
        {
            for(int i = 0; i < m_childItemInfo.Length; i++)
            {
                if(m_childItemInfo[i].CanSelect())
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsCurrentItemSelected()
        {
            return m_selectedItem == m_equippedItem;
        }

        public bool IsAnyItemSelected()
        {
            return m_equippedItem != -1;
        }

        public int GetSelectedItemIndex()
        {
            return m_selectedItem;
        }

        public int GetCurrentItemIndex()
        {
            return m_equippedItem;
        }

        /// <summary>
        /// In this class the height is simply the cursor index; the grid subclass returns the row
        /// within a column.
        /// </summary>
        public virtual float GetCurrentItemHeight()
        {
            return m_selectedItem;
        }

        /// <summary>
        /// Returns the child count, not the last index: with 5 children this returns 5, while the
        /// cursor tops out at 4.
        /// </summary>
        public int GetMaxItemIndex()
        {
            return transform.childCount;
        }
        
        public void SetSelectedItemIndex(int index)
        {
            // Out-of-range indices are pulled inside the list: with 5 children, 7 becomes 4 and -2
            // becomes 0.
            m_selectedItem = Mathf.Clamp(index, 0, transform.childCount - 1);
        }

        public LibraryItemDetailsBase GetCurrentItemInfo()
        {
            return m_childItemInfo[m_selectedItem];
        }

        public LibraryItemDetailsBase GetFirstItemInfo()
        {
            return m_childItemInfo[0];
        }

        public LibraryItemDetailsBase GetItemFromIndex(int index)
        {
            // -1 and indices past the end give the fallback item, so callers can pass
            // m_equippedItem directly.
            if (index == -1 || m_childItemInfo == null || index >= m_childItemInfo.Length)
            {
                return FallbackItem;
            }
            return m_childItemInfo[index];
        }

        public LibraryItemDetailsBase[] GetAllItemInfo()
        {
            return m_childItemInfo;
        }

        /// <summary>
        /// Refreshes the sprite of each item's details each time the menu opens.
        /// </summary>
        public void OnMenuOpened()
        {
            for (int i = 0; i < m_childItemInfo.Length; ++i)
            {
                m_childItemInfo[i].SetSprite();
            }
        }

        public void OnMenuClosed()
        {
            for(int i = 0; i < m_childItemInfo.Length; i++)
            {
                m_childItemInfo[i].OnClose();
            }
        }

        public bool SetCurrentItem()
        {
            // && binds tighter than ||, so there are three refusals. The first is before Awake.
            // The second is re-pressing the equipped item in a group that cannot unselect. The
            // third is when the highlighted item's CanSelect is false.
            if (!m_isInitialized || !m_canUnselect && m_equippedItem != -1 && m_equippedItem == m_selectedItem || !m_childItemInfo[m_selectedItem].CanSelect())
            {
                return false;
            }

            // Acts as a toggle. With item 2 equipped, the cursor on 2 and m_canUnselect set, the
            // result is -1; with the cursor on 4 instead, item 4 becomes equipped.
            if (m_equippedItem == m_selectedItem)
            {
                m_equippedItem = -1;
            }
            else
            {
                m_equippedItem = m_selectedItem;
            }

            return true;
        }

        /// <summary>
        /// Sets the equipped index directly, with no initialization, CanSelect or range checks.
        /// </summary>
        public void SetCurrentItem(int index)
        {
            m_equippedItem = index;
        }

        public virtual int GetVerticalBoxIndex()
        {
            return m_selectedItem;
        }

        public bool IsInitialized()
        {
            return m_isInitialized;
        }
    }   
}
