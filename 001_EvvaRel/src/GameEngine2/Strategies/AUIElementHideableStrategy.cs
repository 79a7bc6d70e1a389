/*
 * Contract for a UI element that moves between a start and an end position. Showing, hiding,
 * toggling, locking and unlocking are coroutines, and the element can carry a toggle button and be
 * snapped to its start.
 */
using System.Collections;
using UnityEngine;

namespace GameEngine2.Strategies
{
    public abstract class AUIElementHideableStrategy : AUIElementStrategy
    {
        public abstract Vector3 StartPosition { get; set; }
        public abstract Vector3 EndPosition { get; set; }
        public abstract GameObject UIToggleButton { get; set; }
        public abstract IEnumerator Show();
        public abstract IEnumerator Hide();
        public abstract void ForceStartingPosition();
        public abstract IEnumerator Lock();
        public abstract IEnumerator UnLock();
        public abstract IEnumerator ToggleHidden();
    }
}
