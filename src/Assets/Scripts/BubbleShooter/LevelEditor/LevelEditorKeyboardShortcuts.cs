/*
 * Reads editor shortcuts every frame. Holding left Ctrl or Command swaps activePaint1 to the
 * remove-bubble tool, and holding left Alt swaps it to the remove-layer tool. Each restores the
 * previous tool on release, and Ctrl takes precedence over Alt. Single presses toggle the grid (R)
 * and background camera (V), or run Randomize (Q), Redraw (E) and Test (P). W and S, and the mouse
 * wheel, move the board container by one row spacing. Scrolling up near the top also grows the
 * board by two rows.
 */
using UnityEngine;
using System.Collections;

namespace QuameVio.BubbleShooter.LevelEditor {
    public class LevelEditorKeyboardShortcuts : MonoBehaviour {
        public LevelEditor levelEditor;
        public SpriteRenderer background;

        /// <summary>
        /// These flags mark an active override, so the saved tool is restored once, on the first
        /// frame after release.
        /// </summary>
        bool holdingCtrl = false;
        bool holdingAlt = false;

        IPaintable lastPaintableBeforeCtrl;
        IPaintable lastPaintableBeforeAlt;

        public RemoveBubblePaintable m_removeBubblePaintable;

        public RemoveBubbleLayerPaintable m_removeBubbleLayerPaintable;

        /// <summary>
        /// Unity's null check also treats a destroyed component as missing, which triggers a fresh
        /// scene search.
        /// </summary>
        public RemoveBubblePaintable removeBubblePaintable {
            get {
                if (!m_removeBubblePaintable) {
                    m_removeBubblePaintable = FindObjectOfType<RemoveBubblePaintable>();
                }

                return m_removeBubblePaintable;
            }
        }

        public RemoveBubbleLayerPaintable removeBubbleLayerPaintable {
            get {
                if (!m_removeBubbleLayerPaintable) {
                    m_removeBubbleLayerPaintable = FindObjectOfType<RemoveBubbleLayerPaintable>();
                }

                return m_removeBubbleLayerPaintable;
            }
        }

        void Update() {
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.LeftCommand)) {
                // The tool is saved only when it is not already the removal tool, so holding the
                // key over many frames keeps the original tool rather than saving the removal
                // tool.
                if (levelEditor.activePaint1 != removeBubblePaintable) {
                    lastPaintableBeforeCtrl = levelEditor.activePaint1;
                }

                levelEditor.activePaint1 = removeBubblePaintable;

                holdingCtrl = true;
            } else if (holdingCtrl) {
                levelEditor.activePaint1 = lastPaintableBeforeCtrl;

                holdingCtrl = false;
            }

            // Alt is ignored while Ctrl is held, so Ctrl+Alt selects the remove-bubble tool.
            if (!holdingCtrl) {
                if (Input.GetKey(KeyCode.LeftAlt)) {
                    if (levelEditor.activePaint1 != removeBubbleLayerPaintable) {
                        lastPaintableBeforeAlt = levelEditor.activePaint1;
                    }

                    levelEditor.activePaint1 = removeBubbleLayerPaintable;

                    holdingAlt = true;
                } else if (holdingAlt) {
                    levelEditor.activePaint1 = lastPaintableBeforeAlt;

                    holdingAlt = false;
                }
            }

            if (Input.GetKeyDown(KeyCode.R)) {
                levelEditor.boardGridDrawer.isVisible = !levelEditor.boardGridDrawer.isVisible;
            }

            if (Input.GetKeyDown(KeyCode.V)) {
                levelEditor.backgroundCamera.enabled = !levelEditor.backgroundCamera.enabled;
            }

            // Held W or S repeats every frame, but canScroll spaces the steps by the cooldown.
            if (Input.GetKey(KeyCode.W) && canScroll) {
                ScrollBoardUp();
            }

            if (Input.GetKey(KeyCode.S) && canScroll) {
                ScrollBoardDown();
            }

            if (Input.GetKeyDown(KeyCode.Q)) {
                levelEditor.Randomize();
            }

            if (Input.GetKeyDown(KeyCode.E)) {
                levelEditor.Redraw();
            }

            if (Input.GetKeyDown(KeyCode.P)) {
                levelEditor.Test();
            }

            // The wheel axis is divided by 0.1, truncated and clamped to at most two steps per
            // frame. For example, 0.25 gives 2 steps up, 0.05 gives none, and -0.35 gives -3,
            // clamped to -2. Wheel steps ignore canScroll.
            float scroll = Input.GetAxis("Mouse ScrollWheel");
            int scrollAmount = (int)(scroll / .1f);
            scrollAmount = Mathf.Clamp(scrollAmount, -2, 2);

            if (scrollAmount > 0) {
                for (int i = 0; i < scrollAmount; i++) {
                    ScrollBoardUp();
                }
            }

            if (scrollAmount < 0) {
                scrollAmount = Mathf.Abs(scrollAmount);

                for (int i = 0; i < scrollAmount; i++) {
                    ScrollBoardDown();
                }
            }
        }

        /// <summary>
        /// This raises the container by one row spacing. If the board is taller than the band
        /// between minY and maxY, it stops once the board's bottom edge is above minY; otherwise it
        /// stops when the top would pass maxY. For example, 10 rows at spacing 1 with minY -5 and
        /// maxY 5 fit the band, so a top at 4.5 blocks the step.
        /// </summary>
        void ScrollBoardDown() {
            float cellDistance = levelEditor.board.verticalDistanceBetweenBubbles;
            float boardHeight = levelEditor.board.rowCount * levelEditor.board.verticalDistanceBetweenBubbles;

            float min = levelEditor.board.minY;
            float max = levelEditor.board.maxY;

            float diff = max - min;

            float bottom = levelEditor.board.bubbleContainer.position.y - boardHeight;
            float top = levelEditor.board.bubbleContainer.position.y;

            if (boardHeight > diff) {
                if (bottom > min) {
                    return;
                }
            } else {
                if (top + cellDistance > max) {
                    return;
                }
            }

            levelEditor.board.bubbleContainer.position += Vector3.up * cellDistance;

            StopCoroutine(ScrollCooldown());
            // Each scroll sets canScroll false for 60/720 seconds, about 0.083 seconds.
            StartCoroutine(ScrollCooldown());
        }

        /// <summary>
        /// This lowers the container by one row spacing. While the container sits below maxY, two
        /// rows are first inserted at index 0 and the container is raised by two spacings, so the
        /// net move in that case is one spacing up.
        /// </summary>
        void ScrollBoardUp() {
            float cellDistance = levelEditor.board.verticalDistanceBetweenBubbles;

            float max = levelEditor.board.maxY;
            float bottom = levelEditor.board.bubbleContainer.position.y;

            if (bottom < max) {
                int count = 2;
                int offset = 0;

                levelEditor.board.InsertRows(offset, count);
                levelEditor.board.bubbleContainer.position += Vector3.up * (count * levelEditor.board.verticalDistanceBetweenBubbles);
            }

            levelEditor.board.bubbleContainer.position -= Vector3.up * cellDistance;

            StopCoroutine(ScrollCooldown());
            StartCoroutine(ScrollCooldown());
        }

        bool canScroll = true;

        IEnumerator ScrollCooldown() {
            canScroll = false;

            yield return StartCoroutine(Timer(60f / 720f));

            canScroll = true;
        }

        /// <summary>
        /// This counts scaled frame time, so the wait lasts at least the delay and stretches with
        /// Time.timeScale.
        /// </summary>
        IEnumerator Timer(float delay) {
            float elapsedTime = 0f;

            while (elapsedTime < delay) {
                elapsedTime += Time.deltaTime;

                yield return null;
            }
        }
    }
}
