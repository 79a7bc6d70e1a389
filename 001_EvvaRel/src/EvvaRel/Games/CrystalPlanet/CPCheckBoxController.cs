/*
 * Controls one chat box. Initialize finds five character portraits under Character/ and the text
 * mesh under BG/TextMesh, adding a typewriter to the text mesh. ChangeCharacter hides all
 * portraits, shows the chosen one and records it as active. BeginTalking plays that portrait's
 * sprite animation while the typewriter writes the text, and the typewriter's completion calls
 * StopTalking to halt the animation. Calls must follow the order Initialize, ChangeCharacter,
 * BeginTalking; the destroyed flag keeps StopTalking away from portraits once the box is gone.
 */
using UnityEngine;

namespace EvvaRel.Games.CrystalPlanet
{
    public class CPCheckBoxController : MonoBehaviour
    {
        public enum Characters
        {
            RUBY,
            HAL,
            FLINT,
            AMETHYST,
            JASPER

        };

        /// <summary>
        /// Holds RUBY, the enum's first value, until ChangeCharacter sets it.
        /// </summary>
        Characters ActiveCharacter;
        GameObject Hal, Ruby, Flint, Amethyst, Jasper;
        Tk2dTextBoxTypewriter Typewriter;
        /// <summary>
        /// HasBeenInitialized gates ChangeCharacter; IsDestroyed is set only by OnDestroy.
        /// </summary>
        bool HasBeenInitialized, IsDestroyed;

        // Use this for initialization
        public void Initialize()
        {
            HasBeenInitialized = true;

            // A missing child only logs a warning and leaves the matching field null; the same
            // pattern repeats for each portrait and the text mesh.
            if (transform.Find("Character/RUBY") == null)
            {
                System.Diagnostics.Trace.TraceWarning("The GameObject RUBY cannot be found in the Crystal Planet Chat Box.");
            }
            else
            {
                Ruby = transform.Find("Character/RUBY").gameObject;
            }

            if (transform.Find("Character/HAL") == null)
            {
                System.Diagnostics.Trace.TraceWarning("The GameObject HAL cannot be found in the Crystal Planet Chat Box.");
            }
            else
            {
                Hal = transform.Find("Character/HAL").gameObject;
            }

            if (transform.Find("Character/FLINT") == null)
            {
                System.Diagnostics.Trace.TraceWarning("The GameObject FLINT cannot be found in the Crystal Planet Chat Box.");
            }
            else
            {
                Flint = transform.Find("Character/FLINT").gameObject;
            }

            if (transform.Find("Character/AMETHYST") == null)
            {
                System.Diagnostics.Trace.TraceWarning("The GameObject AMETHYST cannot be found in the Crystal Planet Chat Box.");
            }
            else
            {
                Amethyst = transform.Find("Character/AMETHYST").gameObject;
            }

            if (transform.Find("Character/JASPER") == null)
            {
                System.Diagnostics.Trace.TraceWarning("The GameObject JASPER cannot be found in the Crystal Planet Chat Box.");
            }
            else
            {
                Jasper = transform.Find("Character/JASPER").gameObject;
            }

            if (transform.Find("BG/TextMesh") == null)
            {
                System.Diagnostics.Trace.TraceWarning("The GameObject TextMesh cannot be found in the Crystal Planet Chat Box.");
            }
            else
            {
                // The typewriter is added at runtime, so each Initialize call adds another one to
                // the text mesh.
                Typewriter = transform.Find("BG/TextMesh").gameObject.AddComponent<Tk2dTextBoxTypewriter>();
            }
        }

        /// <summary>
        /// HAL is the fallback for any value not matched, including out-of-range enum casts.
        /// </summary>
        GameObject GetCharacterGameObject(Characters target)
        {
            if (target == Characters.AMETHYST)
            {
                return Amethyst;
            }
            else if (target == Characters.RUBY)
            {
                return Ruby;
            }
            else if (target == Characters.FLINT)
            {
                return Flint;
            }
            else if (target == Characters.JASPER)
            {
                return Jasper;
            }
            else
            {
                return Hal;
            }


        }

        public void BeginTalking(string SomeString, float TimeBetweenCharacters)
        {
            // The portrait's AnimatedSprite child is played, and StopTalking is handed to the
            // typewriter as its completion callback; CPDialogController passes .02 s per
            // character.
            GetCharacterGameObject(ActiveCharacter).transform.Find("AnimatedSprite").gameObject.GetComponent<tk2dSpriteAnimator>().Play();
            Typewriter.Write(SomeString, TimeBetweenCharacters, StopTalking);
        }

        public void OnDestroy()
        {
            IsDestroyed = true;
        }

        public void StopTalking()
        {
            // The typewriter can finish after the box has been destroyed; the flag skips the
            // lookup of children that no longer exist.
            if (!IsDestroyed)
            {
                GetCharacterGameObject(ActiveCharacter).transform.Find("AnimatedSprite").gameObject.GetComponent<tk2dSpriteAnimator>().Stop();
            }
        }

        //Used for switching active characters in the check box.
        public void ChangeCharacter(Characters character)
        {
            // Before Initialize this logs an error and changes nothing, so ActiveCharacter keeps
            // its old value.
            if (HasBeenInitialized)
            {
                // All five are hidden first so at most one portrait is visible afterwards.
                Ruby.SetActive(false);
                Hal.SetActive(false);
                Flint.SetActive(false);
                Amethyst.SetActive(false);
                Jasper.SetActive(false);

                ActiveCharacter = character;

                switch (character)
                {
                    case Characters.AMETHYST:
                        Amethyst.SetActive(true);
                        break;
                    case Characters.FLINT:
                        Flint.SetActive(true);
                        break;
                    case Characters.HAL:
                        Hal.SetActive(true);
                        break;
                    case Characters.JASPER:
                        Jasper.SetActive(true);
                        break;
                    case Characters.RUBY:
                        Ruby.SetActive(true);
                        break;
                    default:
                        // Reached only by undefined enum values: every portrait stays hidden, but
                        // ActiveCharacter is still set.
                        System.Diagnostics.Trace.TraceWarning("In CPCheckBoxController, an invalid ActiveCharacter was chosen during ChangeCharacter");
                        break;
                }
            }
            else
            {
                System.Diagnostics.Trace.TraceError("CPCheckBoxController has not been initialized!");
            }
        }
    }
}
