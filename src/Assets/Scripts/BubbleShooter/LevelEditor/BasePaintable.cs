/*
 * Abstract base for level-editor tools that act on board cells. A pointer click on the tool's own
 * object is sorted by mouse button and raised as LeftClickEvent or RightClickEvent with this
 * instance as the argument. Editing is done through the abstract OnClick and hover methods, which
 * receive the editor and a grid position. The base hover methods keep isHovering in step. An
 * optional preview object is built from previewPrefab on first use and hidden in Awake, so
 * subclasses show it only when they activate it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using System;

namespace QuameVio.BubbleShooter.LevelEditor {
    /// <summary>
    /// Unity adds an EventTrigger automatically when this component is attached to an object that
    /// has none.
    /// </summary>
    [RequireComponent(typeof(EventTrigger))]
    [SelectionBase]
    public abstract class BasePaintable : MonoBehaviour, IPaintable, IPointerClickHandler, INeedLevelEditorIcon {
        public event Action<BasePaintable> LeftClickEvent;
        public event Action<BasePaintable> RightClickEvent;

        [SerializeField]
        protected GameObject previewPrefab;

        [SerializeField]
        protected string m_iconKey;

        [SerializeField]
        protected bool m_clickOnly = false;

        /// <summary>
        /// Stays null until the preview property is first read with a prefab assigned.
        /// </summary>
        GameObject m_preview;

        public string iconKey {
            get {
                return m_iconKey;
            }
        }

        public bool clickOnly {
            get {
                return m_clickOnly;
            }
        }

        /// <summary>
        /// Reading preview here creates the instance early when a prefab is set, and then hides it.
        /// </summary>
        protected virtual void Awake() {
            if (preview) {
                preview.SetActive(false);
            }
        }

        /// <summary>
        /// Returns null when previewPrefab is unset, so subclasses that call SetActive on it need a
        /// prefab assigned in the inspector.
        /// </summary>
        protected GameObject preview {
            get {
                if (m_preview == null && previewPrefab != null) {
                    m_preview = Instantiate(previewPrefab);
                }

                return m_preview;
            }
        }

        protected virtual void OnRightClick(PointerEventData eventData) {
            if (RightClickEvent != null) {
                RightClickEvent(this);
            }
        }

        protected virtual void OnLeftClick(PointerEventData eventData) {
            if (LeftClickEvent != null) {
                LeftClickEvent(this);
            }
        }

        /// <summary>
        /// Only the left and right buttons are handled; a middle click does nothing.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) {
            if (eventData.button == PointerEventData.InputButton.Left) {
                OnLeftClick(eventData);
            } else if (eventData.button == PointerEventData.InputButton.Right) {
                OnRightClick(eventData);
            }
        }

        public abstract void OnClick(LevelEditor levelEditor, GridPosition gridPosition);

        /// <summary>
        /// Only the base OnHoverEnter and OnHoverExit set this, so overrides must call base to keep
        /// it accurate.
        /// </summary>
        public bool isHovering { get; protected set; }

        public virtual void OnHoverEnter(LevelEditor levelEditor, GridPosition gridPosition) {
            isHovering = true;
        }

        public abstract void OnHoverStay(LevelEditor levelEditor, GridPosition gridPosition);

        public virtual void OnHoverExit(LevelEditor levelEditor) {
            isHovering = false;
        }
    }
}
