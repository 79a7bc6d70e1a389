using System.Collections;
using UnityEngine;

namespace EvvaRel.Games.Atw
{
    /// <summary>
    /// Zoom of the hidden-object board: keeps the board's fitted scale and position, zooms it in
    /// or out over time, and lets the player's zoom be paused while a dialog is up.
    /// </summary>
    public class PinchZoom
    {
        private NinePointAnchor anchors;
        private GameObject board;
        private Vector3 fittedScale;
        private Vector3 fittedPosition;

        public bool IsPaused { get; private set; }
        public float Zoom { get; private set; }
        public float MinZoom { get; private set; }
        public float MaxZoom { get; private set; }

        public PinchZoom()
        {
            Zoom = MinZoom = MaxZoom = 1f;
        }

        /// <summary>
        /// Takes the board at its fitted scale and position as zoom 1.
        /// </summary>
        public void setup(NinePointAnchor viewAnchors, GameObject target)
        {
            anchors = viewAnchors;
            board = target;
            fittedScale = target.transform.localScale;
            fittedPosition = target.transform.position;
            Zoom = 1f;
        }

        public void PauseControls(bool paused)
        {
            IsPaused = paused;
        }

        /// <summary>
        /// Zooms the target from fromZoom to toZoom over duration, and keeps later zooms between
        /// fromZoom and maxZoom.
        /// </summary>
        public IEnumerator HandleZoomAndTranslate(GameObject target, float fromZoom, float toZoom, float maxZoom, float duration)
        {
            if (target != board)
            {
                setup(anchors, target);
            }
            MinZoom = fromZoom;
            MaxZoom = maxZoom;
            for (float t = 0f; t < duration; t += Time.deltaTime)
            {
                SetZoom(Mathf.Lerp(fromZoom, toZoom, t / duration));
                yield return null;
            }
            SetZoom(toZoom);
        }

        /// <summary>
        /// Puts the board back at its fitted scale and position.
        /// </summary>
        public void ResetAll()
        {
            IsPaused = false;
            MinZoom = MaxZoom = 1f;
            if (board != null)
            {
                SetZoom(1f);
                board.transform.position = fittedPosition;
            }
        }

        private void SetZoom(float zoom)
        {
            Zoom = Mathf.Clamp(zoom, MinZoom, MaxZoom);
            board.transform.localScale = fittedScale * Zoom;
        }
    }
}
