/*
 * Animates a progressive jackpot number on the Counter child through a RollUpTextField that rolls
 * toward a target and can be paused. UpdateCounter takes each JackpotState, initializes on its
 * first call, and then picks one branch: a jackpot payout for this player, a raised balance read
 * as a new bet, or a lowered balance read as a win by someone else. Each branch stops the progress
 * loop, pauses the roll-up and slides a message through DisplayText before progress resumes.
 * Progress is a chain: ChangeCounterState starts a stoppable BeginProgress, which unpauses the
 * roll-up for 3–7 seconds and then calls ChangeCounterState again. Update mirrors the counter text
 * into the shadow meshes.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Jackpot;

namespace EvvaRel.Games.ValraVex {
    public class ProgressiveJackpotCounter : MonoBehaviour 
    {
        /// <summary>
        /// Units the counter moves per fixed update while sliding; starting from 0, reaching the
        /// +480 edge takes 27 steps (27 × 18 = 486).
        /// </summary>
        private const float TEXT_SCROLL_RATE = 18.0f;
        private const float TEXT_DISPLAY_TIME = 1.2f;

        /// <summary>
        /// Added to the Counter object in Awake; it holds the displayed number, its pause flag and
        /// its target, and every state change in this class goes through it.
        /// </summary>
        RollUpTextField RollUp;
        tk2dTextMesh CounterText;
        tk2dTextMesh ShadowText;
        tk2dTextMesh ShadowText2;

        bool initialized = false;

        /// <summary>
        /// Local x positions the text slides between: it leaves past +480, re-enters from −480 and
        /// stops at 0.
        /// </summary>
        Vector3 OFFSCREEN_LEFT = Vector3.left * 480.0f;
        Vector3 SCREEN_CENTER = Vector3.zero;
        Vector3 OFFSCREEN_RIGHT = Vector3.right * 480.0f;

        /// <summary>
        /// Channels are 0–255 values scaled to the 0–1 range Color expects; NumberColor is restored
        /// after each message.
        /// </summary>
        Color NumberColor = new Color(166.0f / 255.0f, 63.0f / 255.0f, 231.0f / 255.0f);
        Color JackpotWonTextColor = new Color(232.0f / 255.0f, 15.0f / 255.0f, 45.0f / 255.0f);
        Color NewBetTextColor = new Color(43.0f / 255.0f, 234.0f / 255.0f, 76.0f / 255.0f);

        /// <summary>
        /// Base target that InitializeCounter rolls toward after each reset; the start value is
        /// this times a random factor, e.g. 100000 × 0.88 = 88000.
        /// </summary>
        int JACKPOTACTUALTMP = 100000;

        /// <summary>
        /// Handle to the running BeginProgress phase so a message can stop it; ClearProgressRoutine
        /// sets it to null before each message.
        /// </summary>
        StoppableCoroutine ProgressRoutine;

        private CounterState DisplayState = CounterState.WAITING;

        /// <summary>
        /// Requires a child named Counter with a tk2dTextMesh, or Find returns null and this
        /// throws; the two shadow children are optional and stay null when absent.
        /// </summary>
        void Awake()
        {
            CounterText = transform.Find("Counter").gameObject.GetComponent<tk2dTextMesh>();
            RollUp = CounterText.gameObject.AddComponent<RollUpTextField>();

            Transform t = null;

            t = transform.Find("Counter/CounterShadow");
            if (t != null)
            {
                ShadowText = t.gameObject.GetComponent<tk2dTextMesh>();
            }

            t = transform.Find("Counter/CounterShadow2");
            if (t != null)
            {
                ShadowText2 = t.gameObject.GetComponent<tk2dTextMesh>();
            }
        }

        /// <summary>
        /// Resets the display to just below JACKPOTACTUALTMP and starts the progress loop; with the
        /// 0.85–0.91 factor the number begins between 85000 and 91000 and rolls toward 100000.
        /// </summary>
        public void InitializeCounter(){
            RollUp.SetLerpTargetTime(650);
            decimal randomFactorBetween90_95 = (decimal)UnityEngine.Random.Range(0.85f, 0.91f);
            RollUp.ForceJumpToValue(JACKPOTACTUALTMP * (randomFactorBetween90_95));

            RollUp.SetRollUpTarget(JACKPOTACTUALTMP, false);
            ChangeCounterState();
        }

        /// <summary>
        /// Initialization happens on the first call rather than in Awake, so no progress phase runs
        /// until a jackpot state arrives.
        /// </summary>
        public void UpdateCounter(JackpotState jackpotModel)
        {
            if (!initialized)
            {
                InitializeCounter();
                initialized = true;
            }

            // A player win takes precedence over any balance change in the same update; if no
            // payout is a jackpot and the balance equals the current target, nothing happens.
            bool jackpotWon = jackpotModel.Payouts.Any(x => x.IsJackpot == true);
            decimal currentTarget = RollUp.GetRollupTarget();

            // if jackpot contained in payout
            if (jackpotWon)
            {
                StartCoroutine(BeginJackpotWonByPlayerDisplay(jackpotModel));
            }    
            else if(!jackpotModel.Balance.Actual.Equals(currentTarget))
            {
                // A higher balance means the pot grew, so the target is raised before the NEW BET
                // message; a lower one is treated as a win elsewhere and the counter is reset.
                if (jackpotModel.Balance.Actual > currentTarget)
                {
                    RollUp.UpdateRollUpTarget(jackpotModel.Balance.Actual);
                    StartCoroutine(BeginNewBetDisplay());
                }
                else
                {
                    StartCoroutine(BeginJackpotWonByOtherDisplay(jackpotModel));
                }
            }
        }

        IEnumerator BeginNewBetDisplay()
        {
            // Stopping the phase first keeps its timer from calling ChangeCounterState and
            // unpausing the roll-up while the message is on screen.
            ClearProgressRoutine();

            DisplayState = CounterState.TEXTDISPLAY;
            RollUp.Paused = true;
            yield return StartCoroutine(DisplayText("NEW BET!", NewBetTextColor, TEXT_DISPLAY_TIME));

            // Starts a fresh progress phase now that the message has cleared.
            ChangeCounterState();
        }

        IEnumerator BeginJackpotWonByOtherDisplay(JackpotState jackpotModel)
        {
            ClearProgressRoutine();

            DisplayState = CounterState.TEXTDISPLAY;
            RollUp.Paused = true;
            yield return StartCoroutine(DisplayText("JACKPOT WON", JackpotWonTextColor, 2.5f));

            // Resets to the reported balance. InitializeCounter restarts the progress cycle.
            InitializeCounter();
            // These two lines override the JACKPOTACTUALTMP values that InitializeCounter just
            // set: the display jumps to 85–91% of the reported balance (50000 gives 42500–45500)
            // and rolls back up toward it.
            RollUp.ForceJumpToValue(jackpotModel.Balance.Actual * (decimal)UnityEngine.Random.Range(0.85f, 0.91f));
            RollUp.UpdateRollUpTarget(jackpotModel.Balance.Actual);
        }

        IEnumerator BeginJackpotWonByPlayerDisplay(JackpotState jackpotModel)
        {
            ClearProgressRoutine();

            DisplayState = CounterState.TEXTDISPLAY;
            RollUp.Paused = true;
            yield return StartCoroutine(DisplayText("JACKPOT WON", JackpotWonTextColor, 4.0f));

            InitializeCounter();
        }

        /// <summary>
        /// One progress phase: the roll-up runs for 3–7 seconds, then ChangeCounterState schedules
        /// the next phase, so the chain continues until ClearProgressRoutine stops it.
        /// </summary>
        IEnumerator BeginProgress()
        {
            DisplayState = CounterState.PROGRESSING;
            RollUp.Paused = false;

            yield return new WaitForSeconds(Random.Range(3.0f, 7.0f));

            ChangeCounterState();
        }

        /// <summary>
        /// Holds the roll-up paused for 10–15 seconds before handing control back to
        /// ChangeCounterState.
        /// </summary>
        IEnumerator BeginWaiting()
        {
            DisplayState = CounterState.WAITING;
            RollUp.Paused = true;

            yield return new WaitForSeconds(Random.Range(10.0f, 15.0f));

            ChangeCounterState();
        }

        void ChangeCounterState()
        {
            // When the roll-up is more than 95% of the way to its target, each phase adds 100 to
            // the lerp time (650 becomes 750), so the number creeps more slowly as it nears the
            // target.
            if (RollUp.GetCompletionRatio() > 0.95m)
            {
                RollUp.SetLerpTargetTime(RollUp.GetLerpTargetTime() + 100);
            }

            // Each of the three states maps to a new stoppable BeginProgress, so every call starts
            // a progress phase.
            switch(DisplayState)
            {
                case CounterState.PROGRESSING:
                case CounterState.WAITING:
                case CounterState.TEXTDISPLAY:
                    ProgressRoutine = BeginProgress().MakeStoppable();
                    break;
            }

            if (ProgressRoutine != null)
            {
                StartCoroutine(ProgressRoutine);
            }
        }

        void ClearProgressRoutine()
        {
            if (ProgressRoutine != null)
            {
                ProgressRoutine.Stop();
                ProgressRoutine = null;
            }
        }

        /// <summary>
        /// After initialization, every 10–15 seconds this toggles the roll-up's pause and shows the
        /// NEW BET message before each resume, applying the same slowdown past 95% completion as
        /// ChangeCounterState.
        /// </summary>
        IEnumerator JumpUpdate()
        {
            while(true)
            {
                if (initialized)
                {
                    if (RollUp.GetCompletionRatio() > 0.95m)
                    {
                        RollUp.SetLerpTargetTime(RollUp.GetLerpTargetTime() + 100);
                        Debug.Log("SLOOOOOOW DOWN!");
                    }

                    if (RollUp.Paused)
                    {
                        yield return StartCoroutine(DisplayText("NEW BET!", NewBetTextColor, TEXT_DISPLAY_TIME));
                        RollUp.Paused = false;
                    }
                    else
                    {
                        RollUp.Paused = true;
                    }
                }

                yield return new WaitForSeconds(Random.Range(10.0f, 15.0f));
            }
        }


        /// <summary>
        /// Slides the current number off to the right, swaps in the uppercased message and its
        /// color, slides it in from the left and holds it for textDisplayTime seconds, then repeats
        /// the slide with the saved number and NumberColor. On the first entry the loop stops at +6
        /// (−480 plus 27 steps of 18) and is then snapped to 0.
        /// </summary>
        IEnumerator DisplayText(string displayText, Color textColor, float textDisplayTime = TEXT_DISPLAY_TIME)
        {
            // Captured before any change, because CounterText.text is replaced by the message and
            // must be put back afterwards.
            string betText = CounterText.text;

            displayText = displayText.ToUpper();

            while (CounterText.transform.localPosition.x < OFFSCREEN_RIGHT.x)
            {
                CounterText.transform.localPosition += Vector3.right * TEXT_SCROLL_RATE;
                yield return new WaitForFixedUpdate();
            }

            tk2dTextMeshUtils.SetText(CounterText, displayText);
            CounterText.color = textColor;
            tk2dTextMeshUtils.SetText(ShadowText, displayText);
            tk2dTextMeshUtils.SetText(ShadowText2, displayText);

            CounterText.transform.localPosition = OFFSCREEN_LEFT;

            while (CounterText.transform.localPosition.x < SCREEN_CENTER.x)
            {
                CounterText.transform.localPosition += Vector3.right * TEXT_SCROLL_RATE;
                yield return new WaitForFixedUpdate();
            }

            CounterText.transform.localPosition = SCREEN_CENTER;

            yield return new WaitForSeconds(textDisplayTime);


            while (CounterText.transform.localPosition.x < OFFSCREEN_RIGHT.x)
            {
                CounterText.transform.localPosition += Vector3.right * TEXT_SCROLL_RATE;
                yield return new WaitForFixedUpdate();
            }

            // Restores the text captured on entry, not whatever value the roll-up holds now.
            tk2dTextMeshUtils.SetText(CounterText, betText);
            CounterText.color = NumberColor;
            tk2dTextMeshUtils.SetText(ShadowText, betText);
            tk2dTextMeshUtils.SetText(ShadowText2, betText);
            CounterText.transform.localPosition = OFFSCREEN_LEFT;

            while (CounterText.transform.localPosition.x < SCREEN_CENTER.x)
            {
                CounterText.transform.localPosition += Vector3.right * TEXT_SCROLL_RATE;
                yield return new WaitForFixedUpdate();
            }
        }

        /// <summary>
        /// Copies the counter text to each shadow every frame once initialized, so the shadows
        /// follow both the rolling number and any message.
        /// </summary>
        void Update()
        {
            if(initialized)
            {
                if (ShadowText != null)
                {
                    ShadowText.text = CounterText.text;
                }

                if (ShadowText2 != null)
                {
                    ShadowText2.text = CounterText.text;
                }
            }
        }

        private enum CounterState {
            PROGRESSING,
            WAITING,
            TEXTDISPLAY
        }
    }
}
