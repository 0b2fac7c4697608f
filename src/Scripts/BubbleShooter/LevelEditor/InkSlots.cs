/*
 * Shows the level editor's two active paint selections in two UI image slots. Start subscribes one
 * handler to each of the editor's ActivePaint1Changed and ActivePaint2Changed events, and
 * OnDestroy removes them again. Each handler looks up the paintable's icon in the editor's icon
 * database, then either shows its slot with that sprite or clears and hides the slot.
 */
using UnityEngine;
using UnityEngine.UI;
using FullInspector;

namespace QuameVio.BubbleShooter.LevelEditor
{
    [SelectionBase]
    public class InkSlots : MonoBehaviour
    {
        public LevelEditor levelEditor;

        public Image slot1Image;
        public Image slot2Image;

        // Use this for initialization
        void Start()
        {
            // Subscribing in Start means a selection change raised before this component's Start
            // is not reflected in the slots.
            levelEditor.ActivePaint1Changed += OnActivePaint1Changed;
            levelEditor.ActivePaint2Changed += OnActivePaint2Changed;
        }

        void OnDestroy()
        {
            // The Unity null check skips unsubscribing when the editor object has already been
            // destroyed, for example when both are torn down together.
            if (levelEditor)
            {
                levelEditor.ActivePaint1Changed -= OnActivePaint1Changed;
                levelEditor.ActivePaint2Changed -= OnActivePaint2Changed;
            }
        }

        void OnActivePaint1Changed(IPaintable paintable)
        {
            // A null paintable means the slot has no selection, so the sprite is cleared as well
            // as hidden and no old icon lingers.
            if (paintable == null)
            {
                //hide slot
                slot1Image.sprite = null;
                slot1Image.gameObject.SetActive(false);
            }
            else
            {
                Sprite icon = levelEditor.iconDatabase.GetIcon(paintable.iconKey);
                // A paintable whose icon key has no icon in the database is hidden exactly like a
                // null paintable, so a slot is shown only when it has a real sprite.
                if (icon != null)
                {
                    slot1Image.sprite = icon;
                    slot1Image.gameObject.SetActive(true);
                }
                else
                {
                    slot1Image.sprite = null;
                    slot1Image.gameObject.SetActive(false);
                }
            }
        }

        void OnActivePaint2Changed(IPaintable paintable)
        {
            // Same rule as slot 1: null clears and hides the slot.
            if (paintable == null)
            {
                //hide slot
                slot2Image.sprite = null;
                slot2Image.gameObject.SetActive(false);
            }
            else
            {
                Sprite icon = levelEditor.iconDatabase.GetIcon(paintable.iconKey);
                // Same rule as slot 1: a missing icon hides the slot instead of showing an empty
                // image.
                if (icon != null)
                {
                    slot2Image.sprite = icon;
                    slot2Image.gameObject.SetActive(true);
                }
                else
                {
                    slot2Image.sprite = null;
                    slot2Image.gameObject.SetActive(false);
                }
            }
        }
    }
}
