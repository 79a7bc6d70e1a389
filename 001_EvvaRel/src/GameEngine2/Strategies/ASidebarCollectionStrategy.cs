/*
 * Declares the contract for a sidebar collection view. Subclasses supply coroutines to initialize,
 * show, hide instantly or animated, and add tags, plus plain calls to force-show by tag and to
 * lock or unlock items. The four bar lists, Timing and Magnitude are virtual settings that
 * subclasses may override.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameEngine2.ModelStrategies;


namespace GameEngine2.Strategies
{
    public abstract class ASidebarCollectionStrategy : AViewStrategy
    {
        /// <summary>
        /// Protected maps from a GameObject to a Vector3, left for subclasses to fill; keys are
        /// unique, so an object appears at most once in each map.
        /// </summary>
        protected Dictionary<GameObject, Vector3> HideList = new Dictionary<GameObject, Vector3>();
        protected Dictionary<GameObject, Vector3> ShowList = new Dictionary<GameObject, Vector3>();
        protected List<string> LockedObjects;

        public abstract IEnumerator Init();
        public abstract IEnumerator Show();
        public abstract void ForceShowByTag(string[] stringParams);
        public abstract IEnumerator HideInstant();
        public abstract IEnumerator Hide();
        public abstract void LockItems(string[] stringParams);
        public abstract void UnlockAllItems();
        public abstract IEnumerator AddTag(string[] stringParam);

        public virtual List<GameObject> TopBar { get; set; }

        public virtual List<GameObject> LeftBar { get; set; }

        public virtual List<GameObject> RightBar { get; set; }
        
        public virtual List<GameObject> BottomBar { get; set; }

        public virtual float Timing { get; set; }

        public virtual float Magnitude { get; set; }

    }
}
