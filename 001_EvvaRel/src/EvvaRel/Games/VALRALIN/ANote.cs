using EvvaRel.Framework;
using UnityEngine;

namespace EvvaRel.Games.VALRALIN
{
    /// <summary>
    /// Holds per-note state for the tapping bonus and has no behaviour itself.
    /// </summary>
    public class ANote : MonoBehaviour
    {
	    public float RailValue; // Number representing which rail the note will start on
	    public bool CanBeTapped;
        public int timeSamplePlace;
        public int OnRail = -1;
        public bool HasBeenTapped;
    }
}
