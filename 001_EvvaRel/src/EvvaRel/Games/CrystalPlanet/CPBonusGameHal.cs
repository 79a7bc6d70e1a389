/*
 * Drives the dog character in the dig bonus. It turns the character to face a DirtSquare and runs
 * it beside or onto that square. It also plays dig or shoot sequences: these darken and push back
 * the square's Pickable sprite, show a dug or blasted overlay, and slide the character onto the
 * square. Each dig sequence fires the callback registered in Initialize once its slide ends, while
 * plain moves only return to Idle. Initialize must come first because it caches the Animator that
 * every animation change uses.
 */
using System;
using System.Collections;
using EvvaRel.Games.CrystalPlanet;
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.CrystalPlanet
{
    public class CPBonusGameHal : MonoBehaviour
    {
        /// <summary>
        /// Magnitude for the x and y scale; OrientateTo flips the sign of x to mirror the
        /// character, and z stays at .01.
        /// </summary>
        const int Scaling = 5500;
        /// <summary>
        /// Added to the square's y when the character lands after digging, so it ends 40 units
        /// below the square's centre.
        /// </summary>
        const int OFFSET = -40;
        Action CompletionAction;
        Animator CurrentAnimation;
        public void Initialize(Action Callback)
        {
            // Uses += so each Initialize call adds another subscriber, and every one is invoked
            // once per finished dig.
            CompletionAction += Callback;
            CurrentAnimation = gameObject.GetComponent<Animator>();
            transform.localScale = new Vector3(Scaling, Scaling, .01f);
        }

        public void DigDown(DirtSquare targetSquare)
        {
            ChangeAnimationTo("Dig");
            // Slide lasts 1 s and begins after the 0.7 s of fixed waits inside coDigDown.
            StartCoroutine(coDigDown(targetSquare, 1f));
        }
        public void DigHorizontal(DirtSquare targetSquare)
        {
            ChangeAnimationTo("Shoot");
            // Slide lasts .42 s and begins only after the 1.5 s of shoot waits inside
            // coDigHorizontal.
            StartCoroutine(coDigHorizontal(targetSquare, .42f));
        }

        /// <summary>
        /// Always turns to face the square, then picks at most one move. If the square is more than
        /// 25 below and more than 25 across, the character runs to the square's x. Otherwise, with
        /// a Pickable mesh 100 wide, the threshold is 150: a square 200 across triggers a stop one
        /// mesh width short, while a square 120 across leaves the character in place.
        /// </summary>
        public void MoveNextTo(DirtSquare targetSquare)
        {
            OrientateTo(targetSquare);
            if (targetSquare.transform.position.y + 25f < transform.position.y && System.Math.Abs(transform.position.x - targetSquare.transform.position.x) > 25f)
            {
                RunAnimationToSquare(targetSquare);
            }
            else if (targetSquare.Pickable.GetComponent<MeshFilter>().mesh.bounds.size.x * 2 - 50f <= System.Math.Abs(transform.position.x - targetSquare.transform.position.x))
            {
                RunAnimationToNextToSquare(targetSquare);
            }
        }
        void OrientateTo(DirtSquare targetSquare)
        {
            // The particle start speed takes the facing sign so bullets fly the way the character
            // looks.
            var Bullet = transform.Find("HAL:dog_bones/HAL:_gun/HAL:gun_root/HAL:nose/HalGunBlast/Bullet").gameObject;
            if (targetSquare.transform.position.x < transform.position.x)
            {
                Bullet.GetComponent<ParticleSystem>().startSpeed = -4000f;
                transform.localScale = new Vector3(-Scaling, Scaling, .01f);
            }
            else
            {
                Bullet.GetComponent<ParticleSystem>().startSpeed = 4000f;
                transform.localScale = new Vector3(Scaling, Scaling, .01f);
            }
        }

        void RunAnimationToNextToSquare(DirtSquare targetSquare)
        {
            Vector3 newPosition = new Vector3();
            // Stops one mesh width on the near side: the square's x minus the width when the
            // square is to the right, plus the width when it is to the left. The character's y is
            // kept.
            if (targetSquare.transform.position.x - transform.position.x > 0)
            {
                newPosition = new Vector3(targetSquare.transform.position.x - targetSquare.Pickable.GetComponent<MeshFilter>().mesh.bounds.size.x, transform.position.y, -20f);
                StartCoroutine(coMoveToPosition(newPosition, .35f));
            }
            else
            {
                newPosition = new Vector3(targetSquare.transform.position.x + targetSquare.Pickable.GetComponent<MeshFilter>().mesh.bounds.size.x, transform.position.y, -20f);
                StartCoroutine(coMoveToPosition(newPosition, .35f));
            }
        }
        void RunAnimationToSquare(DirtSquare targetSquare)
        {
            // Run target is the square's x at the character's own height.
            Vector3 newPosition = new Vector3();
            if (targetSquare.transform.position.x - targetSquare.transform.position.x > 0)
            {
                newPosition = new Vector3(targetSquare.transform.position.x, transform.position.y, -20f);
                StartCoroutine(coMoveToPosition(newPosition, .35f));
            }
            else
            {
                newPosition = new Vector3(targetSquare.transform.position.x, transform.position.y, -20f);
                StartCoroutine(coMoveToPosition(newPosition, .35f));
            }
        }

        public IEnumerator coMoveToPosition(Vector3 newPosition, float time)
        {
            ChangeAnimationTo("Run");
            float elapsedTime = 0;
            Vector3 startingPosition = transform.position;
            // Depth comes from the character, so the -20 passed by callers does not change z; only
            // x and y move.
            newPosition = new Vector3(newPosition.x, newPosition.y, transform.position.z);
            while (elapsedTime < time)
            {
                transform.position = Vector3.Lerp(startingPosition, newPosition, (elapsedTime / time));
                elapsedTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            // Idle starts without a final snap, leaving the character at its last lerped position,
            // one frame short of the target.
            ChangeAnimationTo("Idle");
        }
        /// <summary>
        /// Sequence: gun blast and sound; .4 s later the blasted overlay and the darkened,
        /// pushed-back tile; 1.1 s later the blast is turned off; then the slide of length time,
        /// the callback, Idle, and after 1 s the overlay is hidden.
        /// </summary>
        public IEnumerator coDigHorizontal(DirtSquare newPosition, float time)
        {
            ChangeAnimationTo("Shoot");
            var bullet = transform.Find("HAL:dog_bones/HAL:_gun/HAL:gun_root/HAL:nose/HalGunBlast").gameObject;
            bullet.SetActive(true);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_digbonus_doggun, 1, 0);
            yield return new WaitForSeconds(.4f);
            newPosition.transform.Find("DirtTileBlasted").gameObject.SetActive(true);
            // Tinted to 20% grey; ForceBuild rebuilds the tk2d sprite so the tint shows at once.
            newPosition.transform.Find("Pickable").GetComponent<tk2dSprite>().color = new Color(.2f, .2f, .2f);
            newPosition.transform.Find("Pickable").GetComponent<tk2dSprite>().ForceBuild();
            // Tweens the Pickable to local (0, 0, 1) over .1 s, pushing it back in depth and also
            // zeroing its local x and y.
            newPosition.transform.Find("Pickable").localPositionTo(.1f, new Vector3(0, 0, 1));
            CurrentAnimation.SetBool("shoot", true);
            yield return new WaitForSeconds(1.1f);
            bullet.SetActive(false);

            float elapsedTime = 0;
            Vector3 startingPosition = transform.position;
            while (elapsedTime < time)
            {
                transform.position = Vector3.Lerp(startingPosition, new Vector3(newPosition.transform.position.x, newPosition.transform.position.y + OFFSET, transform.position.z), (elapsedTime / time));
                elapsedTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            // The completion callback runs before the one-second hold, so callers proceed while
            // the overlay is still visible.
            if (elapsedTime >= time)
            {
                FinishedDigging();
            }
            ChangeAnimationTo("Idle");
            yield return new WaitForSeconds(1f);
            newPosition.transform.Find("DirtTileBlasted").gameObject.SetActive(false);
        }

        public IEnumerator coDigDown(DirtSquare newPosition, float time)
        {
            // Half a second passes before the sound, overlay and tile changes, then .2 s more
            // before the slide.
            yield return new WaitForSeconds(.5f);
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_digbonus_dogdig, 1, 0);
            newPosition.transform.Find("DirtTileDugInto").gameObject.SetActive(true);
            newPosition.transform.Find("Pickable").GetComponent<tk2dSprite>().color = new Color(.2f, .2f, .2f);
            newPosition.transform.Find("Pickable").GetComponent<tk2dSprite>().ForceBuild();
            newPosition.transform.Find("Pickable").localPositionTo(.1f, new Vector3(0, 0, 1));
            yield return new WaitForSeconds(.2f);

            float elapsedTime = 0;
            Vector3 startingPosition = transform.position;
            while (elapsedTime < time)
            {
                transform.position = Vector3.Lerp(startingPosition, new Vector3(newPosition.transform.position.x, newPosition.transform.position.y + OFFSET, transform.position.z), (elapsedTime / time));
                elapsedTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            if (elapsedTime >= time)
            {
                FinishedDigging();
            }
            yield return new WaitForSeconds(1f);
            newPosition.transform.Find("DirtTileDugInto").gameObject.SetActive(false);
        }
        /// <summary>
        /// Needs a callback from Initialize; with none registered the delegate is null and Invoke
        /// throws NullReferenceException.
        /// </summary>
        void FinishedDigging()
        {
            CompletionAction.Invoke();
        }
        /// <summary>
        /// Plays an Animator state by name; the names used here are Dig, Shoot, Run and Idle.
        /// </summary>
        public void ChangeAnimationTo(string targetAnimation)
        {
            CurrentAnimation.Play(targetAnimation);
        }
    }
}
