/*
 * Starts the attached particle system after a random delay of 0 to 0.2 seconds, putting copies out
 * of step.
 */
using UnityEngine;

namespace EvvaRel.Games.VALRALIN
{
    public class RandomizeParticleAnimation : MonoBehaviour
    {
        private void Start()
        {
            GetComponent<ParticleSystem>().startDelay = Random.Range(0, 0.2f);
            GetComponent<ParticleSystem>().Play();   
        }
    }
}
