using UnityEngine;


using static GameEngine2.GameEvents;

namespace GameEngine2
{
    // Lets a sidebar prefab override how it is shown and hidden by supplying its own show and hide methods.
	internal class SidebarCollectionOverrideComponent : MonoBehaviour
	{
        public delegate void showDelegate();

        public delegate void hideDelegate();

        /// <summary>
        /// Either delegate may be null, and then the matching call does nothing.
        /// </summary>
        showDelegate showMethod;
        hideDelegate hideMethod;

        public void initilize(showDelegate show, hideDelegate hide)
        {
            this.showMethod = show;
            this.hideMethod = hide;
        }

        /// <summary>
        /// Returns true only when a show method was supplied and run, so the caller can fall back
        /// to its usual show.
        /// </summary>
        public bool Show()
        {

            if (this.showMethod != null)
            {
                this.showMethod();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false when no hide method was supplied, so the caller should use its own hide.
        /// </summary>
        public bool Hide()
        {
            if (this.hideMethod != null)
            {
                this.hideMethod();
                return true;
            }
            return false;
        }
	}
}
