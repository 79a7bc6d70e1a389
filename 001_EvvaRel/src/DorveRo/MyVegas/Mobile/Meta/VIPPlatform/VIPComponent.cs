/*
 * Shows the icon for the current VIP tier in each configured parent. Init stores the status and
 * activates one SpriteRenderer child per parent, and Hide deactivates every parent.
 * SetActiveChildFromArray is shared with subclasses for this one-active-child pattern.
 */
using DorveRo.Network.Models;
using UnityEngine;

namespace DorveRo.MyVegas.Mobile.Meta.VIPPlatform {
    public class VIPComponent : MonoBehaviour {
        /// <summary>
        /// Slots that are null are skipped both when the icons are set up and when they are hidden.
        /// </summary>
        public GameObject[] VIPIconParents = new GameObject[0];

        private DorveRo.Network.Models.VIPStatus _currentStatus;

        public virtual void Init(VIPStatus status) {
            _currentStatus = status;
            SetupIcons();
        }

        public virtual void Hide() {
            for (int x = 0; x < VIPIconParents.Length; x++) {
                GameObject parent = VIPIconParents[x];
                if (parent != null) {
                    parent.SetActive(false);
                }
            }
        }

        private void SetupIcons() {
            for (int x = 0; x < VIPIconParents.Length; x++) {
                GameObject parent = VIPIconParents[x];
                if (parent != null) {
                    SpriteRenderer[] sprites = parent.GetComponentsInChildren<SpriteRenderer>(true);

                    // Maps the 1-based tier to a 0-based sprite index, capped at 6. Tier 1 gives 0
                    // and tier 9 gives 6. Tiers of 0 or below keep index 0.
                    var currentTier = _currentStatus.Tier - 1;

                    int activeSpriteIndex = 0;

                    if (currentTier >= 7) {
                        activeSpriteIndex = 6;
                    } else {
                        if (currentTier >= 0 && currentTier < 7) {
                            activeSpriteIndex = currentTier;
                        }
                    }

                    SetActiveChildFromArray(sprites, activeSpriteIndex);
                }
            }
        }

        /// <summary>
        /// Activates only the child at activeIndex and deactivates all the others. An index outside
        /// the array deactivates every child.
        /// </summary>
        protected void SetActiveChildFromArray<T>(T[] children, int activeIndex) where T : Component {
            for (int x = 0; x < children.Length; x++) {
                T thiscomp = children[x];
                if (x != activeIndex) {
                    thiscomp.gameObject.SetActive(false);
                } else {
                    thiscomp.gameObject.SetActive(true);
                }
            }
        }
    }

}
