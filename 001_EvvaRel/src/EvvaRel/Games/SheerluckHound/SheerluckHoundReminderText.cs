/*
 * Loops the reminder text: it slides in to the origin at z -200 over 3 seconds, rests, then after
 * 7 seconds slides out to y 900. One full cycle takes 14 seconds. BeginAnimation must run before
 * EndAnimation, because EndAnimation uses the stored coroutine and the current tween. EndAnimation
 * stops the loop, destroys the tween and snaps the text to the hidden position.
 */
using System.Collections;
using UnityEngine;

namespace EvvaRel.Games.SheerluckHound
{
    public class SheerluckHoundReminderText : MonoBehaviour
    {
        GoTween tween;
        IEnumerator Target;

        public IEnumerator AnimationLoop()
        {
            while (true)
            {
                tween = this.transform.localPositionTo(3f, new Vector3(0, 0, -200f));
                tween.easeType = GoEaseType.BackOut;
                tween.play();
                yield return new WaitForSeconds(7f);
                tween = this.transform.localPositionTo(3f, new Vector3(0, 900f, -200f));
                tween.easeType = GoEaseType.BackIn;
                tween.play();
                yield return new WaitForSeconds(7f);
            }
        }

        public void BeginAnimation()
        {
            Target = AnimationLoop();
            StartCoroutine(Target);
        }

        public void EndAnimation()
        {
            StopCoroutine(Target);
            tween.destroy();
            this.transform.localPosition = new Vector3(0, 900f, -200f);
        }

    }
}
