/*
 * Base for inventory and shop icons. It turns UI select and pointer-enter events into
 * onIconSelected for the owning menu, plays Select and DeSelect animator triggers, and fills the
 * icon and background from the entry that GetItem returns. A missing item is detected by comparing
 * against the library's NoItem entry.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Sellaren.Dragon {
    public abstract class LibraryItemDetailsBase : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IEventSystemHandler {
        protected const int NumberOfCurrencies = 3;
        [SerializeField]
        protected Image m_image;
        [SerializeField]
        private Image m_backgroundImage;
        [SerializeField]
        private Sprite m_defaultBackground;
        [SerializeField]
        private Sprite m_missingBackground;
        [SerializeField]
        private Animator m_animator;
        [SerializeField]
        private Selectable m_selectable;
        /// <summary>
        /// Group number assigned by the owning menu. InventoryMenu sets it in Awake and reads it as
        /// the selected group.
        /// </summary>
        public int index;
        protected int m_animSelectID = Animator.StringToHash("Select");
        protected int m_animDeSelectID = Animator.StringToHash("DeSelect");

        public delegate void OnIconSelected(LibraryItemDetailsBase item);

        public Selectable Selectable {
            get {
                return this.m_selectable;
            }
        }

        public virtual bool IsEquipped {
            get {
                return false;
            }
        }

        public event OnIconSelected onIconSelected;

        /// <summary>
        /// The icon is made fully opaque with the default background first. If the entry is the
        /// NoItem entry, the icon becomes fully transparent and the missing background is used.
        /// </summary>
        public virtual void SetSprite() {
            ItemLibraryEntry item = GetItem();
            m_image.sprite = item.Sprite;
            Color color = m_image.color;
            color.a = 1f;
            m_image.color = color;
            m_backgroundImage.sprite = m_defaultBackground;
            if (item == LibraryItemDetailsBase.GetNull()) {
                color.a = 0f;
                m_image.color = color;
                m_backgroundImage.sprite = m_missingBackground;
            }
            return;
        }

        /// <summary>
        /// UI selection raises onIconSelected even for non-interactable selectables.
        /// </summary>
        void ISelectHandler.OnSelect(BaseEventData eventData) {
            if (this.onIconSelected != null) {
                this.onIconSelected(this);
            }
            return;
        }

        void IDeselectHandler.OnDeselect(BaseEventData eventData) {
            this.Deselect();
            return;
        }

        /// <summary>
        /// Hovering raises onIconSelected only when the selectable is interactable.
        /// </summary>
        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData) {
            if ((this.onIconSelected != null) && this.Selectable.interactable) {
                this.onIconSelected(this);
            }
            return;
        }

        public virtual void Select() {
            this.m_animator.ResetTrigger(this.m_animDeSelectID);
            this.m_animator.SetTrigger(this.m_animSelectID);
            if (this.m_selectable != null) {
                this.m_selectable.Select();
            }
            return;
        }

        public void Deselect() {
            this.m_animator.ResetTrigger(this.m_animSelectID);
            this.m_animator.SetTrigger(this.m_animDeSelectID);
            return;
        }

        /// <summary>
        /// The base cannot be equipped and returns false, so SelectHighlightedItem leaves the group
        /// unchanged for icons that don't override this.
        /// </summary>
        public virtual bool Equip() {
            return false;
        }

        public virtual void UnEquip() {
            return;
        }

        public virtual void OnClose() {
            return;
        }

        public abstract ItemLibraryEntry GetItem();
        public abstract ItemLibraryEntry GetItem(ItemLibrary library);

        /// <summary>
        /// Sets only the sprite from the given library. Alpha and background are left as they are.
        /// </summary>
        public void SetSprite(ItemLibrary library) {
            ItemLibraryEntry item = GetItem(library);
            m_image.sprite = item.Sprite;
            return;
        }

        /// <summary>
        /// An icon counts as selectable when its entry is not the NoItem entry.
        /// </summary>
        public bool CanSelect() {
            return GetItem() != GetNull();
        }

        protected static ItemLibraryEntry GetNull() {
            return DragonGlobalAccessor.DragonGame.ItemLibrary.GetItem(LootSystem.LootItem.NoItem);
        }
    }
}
