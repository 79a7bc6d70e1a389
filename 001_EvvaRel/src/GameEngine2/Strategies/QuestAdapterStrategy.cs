/*
 * Implements the quest adapter by delegating to the quest singletons. MetaControllers'
 * QuestController answers activity, time left and dialogs, QuestManager gives the server time
 * delta, and SlotsQuestController supplies the current quest and view preparation. Init must run
 * first, since it assigns the slots controller that CurrentQuest needs and records the baseline
 * that AccumulationDifference compares against. UpdateQuests later applies the common model's
 * first quest state and raises PrepareCompletionDialog when a milestone advances or the quest
 * becomes complete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DorveRo.Network.Models;
using DorveRo.Utilities;
using UnityEngine;

namespace GameEngine2.Strategies
{
    public class QuestAdapterStrategy : AQuestAdapterStrategy
    {
        /// <summary>
        /// Null until Init runs; CurrentQuest returns null until then.
        /// </summary>
        protected SlotsQuestController slotsQuestController;
        protected bool prepareCompletionDialog;
        protected List<SubSymbolDefinition> symbolLocations = new List<SubSymbolDefinition>();

        /// <summary>
        /// Work happens only when the quest is active and the common model holds quest states;
        /// otherwise Init finishes having only fetched the controller.
        /// </summary>
        public override IEnumerator Init()
        {
            var view = ViewManager.GetInstance().GetMainController().GetSubview() as GenericView;
            slotsQuestController = SlotsMetaControllers.GetInstance().SlotsQuestController;

            if (CurrentQuestActive())
            {
                var commonModel = GE2GameManager.GetInstance()
                    .GameModel.ComponentModel.getModel<ModelStrategies.CommonModelStrategy>();

                if (commonModel != null && commonModel.Common != null && commonModel.Common.QuestStates != null)
                {
                    // Waits for the controller to prepare the quest for the main view before
                    // reading its progress.
                    yield return StartCoroutine(slotsQuestController.Base_QuestController_PrepareQuestForView(view));

                    var symbolProgress = CurrentQuest().QuestProgress as SingleSymbolQuestProgress;
                    // Baseline for AccumulationDifference: the symbol progress within the current
                    // milestone at the time the view starts.
                    CurrentQuestAccumulation = symbolProgress.CurrentMilestoneSymbolProgress();

                    var states = commonModel.Common.QuestStates;

                    // Only repeatable symbol quests get mystery boxes, wired to the manager's
                    // nodes.
                    if (CurrentQuest() is RepeatableSymbolQuest symbolQuest)
                    {
                        symbolQuest.SetupMysteryBoxes(slotsQuestController.Manager.MysteryBoxNodes);
                    }

                    slotsQuestController.UpdateQuests(states);
                }
            }
        }

        public override List<SubSymbolDefinition> SymbolLocations
        {
            get { return symbolLocations; }
            set { symbolLocations = value; }
        }

        public override bool PrepareCompletionDialog
        {
            get { return prepareCompletionDialog; }
            set { prepareCompletionDialog = value; }
        }

        public override Quest CurrentQuest()
        {
            if (slotsQuestController != null)
            {
                return slotsQuestController.GetCurrentQuest();
            }

            return null;
        }

        public override bool CurrentQuestActive()
        {
            return MetaControllers.GetInstance().QuestController.IsCurrentQuestActive();
        }

        public override TimeSpan CurrentQuestTimeLeft()
        {
            return MetaControllers.GetInstance().QuestController.CurrentQuestTimeLeft();
        }

        public override string CurrentQuestTimeLeftString()
        {
            return MetaControllers.GetInstance().QuestController.CurrentQuestTimeLeftString();
        }

        public override TimeSpan QuestServerTime()
        {
            return QuestManager.GetInstance().ServerTimeDelta;
        }

        public override GameObject GetMilestoneTransitionPrefab()
        {
            return MetaControllers.GetInstance().QuestController.GetMilestoneTransitionPrefab();
        }

        public override void ShowCompletionDialog(int milestoneProgress)
        {
            MetaControllers.GetInstance().QuestController.ShowCompletionDialog(milestoneProgress);
        }

        public override void ShowProgressDialog(string key = "")
        {
            MetaControllers.GetInstance().QuestController.ShowProgressDialog(key);
        }

        public override void PlayQuestMilestoneCompleteEffect(int milestoneProgress)
        {
            // Out-of-range indexes play nothing: with three milestones, 0 to 2 play and 3 or -1 do
            // not.
            if (milestoneProgress >= 0 && milestoneProgress < CurrentQuest().QuestMilestones.Count)
            {
                int prizeAmt = CurrentQuest().QuestMilestones[milestoneProgress].PrizeAmount;
                SlotsQuestCelebrationFactory questCelebrationFactory =
                    slotsQuestController.GetComponent<SlotsQuestCelebrationFactory>();
                StartCoroutine(questCelebrationFactory.PlayCelebrationEffect(
                                      CurrentQuest().UIConfig.MilestoneCelebrationType,
                                      prizeAmt,
                                      ViewManager.GetInstance().GetMainController().GetSubview()));
            }
        }

        /// <summary>
        /// Expects milestoneProgress to index QuestMilestones; that milestone's prize is shown with
        /// the quest-complete celebration type.
        /// </summary>
        public override void PlayQuestCompleteEffect(int milestoneProgress)
        {
            int prizeAmt = CurrentQuest().QuestMilestones[milestoneProgress].PrizeAmount;
            SlotsQuestCelebrationFactory questCelebrationFactory =
                slotsQuestController.GetComponent<SlotsQuestCelebrationFactory>();
            StartCoroutine(questCelebrationFactory.PlayCelebrationEffect(
                                  CurrentQuest().UIConfig.QuestCompleteCelebrationType,
                                  prizeAmt,
                                  ViewManager.GetInstance().GetMainController().GetSubview()));
        }

        /// <summary>
        /// Lerp takes elapsed seconds as t, and Mathf.Lerp clamps t to 0..1, so alpha reaches
        /// alphaVal after one second whatever the duration. For example, duration 2 fades over the
        /// first second and then holds. Duration 0 skips the loop entirely.
        /// </summary>
        public override IEnumerator FadeSymbol(GameObject go, float alphaVal, float duration = 0.0f)
        {
            var time = 0.0f;
            var sprite = go.GetComponent<SpriteRenderer>();
            var text = go.GetComponent<tk2dTextMesh>();
            while (time < duration)
            {
                time += Time.deltaTime;
                if (sprite != null)
                {
                    sprite.color =
                        new Color(sprite.color.r, sprite.color.g, sprite.color.b, Mathf.Lerp(1.0f, alphaVal, time));
                }

                if (text != null)
                {
                    // Text meshes fade through the _Alpha float on their renderer's material
                    // instead of a sprite color.
                    go.GetComponent<Renderer>().material.SetFloat("_Alpha", Mathf.Lerp(1.0f, alphaVal, time));
                }

                yield return null;
            }

            // Sets the exact final alpha, because a duration under one second ends the loop before
            // the lerp reaches alphaVal.
            if (sprite != null)
            {
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alphaVal);
            }

            if (text != null)
            {
                go.GetComponent<Renderer>().material.SetFloat("_Alpha", alphaVal);
            }
        }

        public override int AccumulationDifference()
        {
            var quest = CurrentQuest();
            var accumulator = quest.SymbolAccumulator;
            var currentAccumulate = CurrentQuestAccumulation;
            var questDifference = 0;
            // The accumulator turns the stored baseline into a difference;
            // CurrentQuestAccumulation itself is not changed here.
            questDifference = accumulator.ResolveAccumulatedDifference(currentAccumulate);
            return questDifference;
        }

        public override GameObject QuestSymbolGameObject(ASlotSymbolStrategy slotSymbol)
        {
            // Searches everywhere under the symbol's object; null means the symbol carries no
            // custom quest UI.
            CustomUIGameObjectController customUIController =
                slotSymbol.SlotSymbolObject.GetComponentInChildren<CustomUIGameObjectController>();
            if (customUIController != null)
            {
                return customUIController.GetInstantiatedGameObject();
            }

            return null;
        }

        public override IEnumerator AutoDismissDialog(Quest currentQuest)
        {
            float elapsedTime = 0f;
            float duration = 5.5f;

            // Repeatable quests that are already complete stay up for 8 seconds instead of 5.5.
            if (currentQuest.isRepeatable && currentQuest.IsQuestComplete())
            {
                duration = 8.0f;
            }

            while (elapsedTime < duration)
            {
                // Counts TimeManager's delta time rather than Unity's, then raises the
                // auto-dismiss event once.
                elapsedTime += TimeManager.GetInstance().DeltaTime;
                yield return null;
            }

            EventManager.OnAutoDismissDialog();
        }

        public override IEnumerator UpdateQuests()
        {
            var commonModel = GE2GameManager.GetInstance()
                .GameModel.ComponentModel.getModel<ModelStrategies.CommonModelStrategy>();

            if (commonModel != null && commonModel.Common != null)
            {
                var state = commonModel.Common.QuestStates;

                // Stops when no quest is active or no states exist; if the common model itself is
                // missing, nothing runs at all.
                if (CurrentQuestActive() == false || state == null)
                {
                    yield break;
                }

                var questEvt = CurrentQuest();

                if (questEvt == null)
                {
                    // With no current quest yet, the states start the controller instead of
                    // updating progress.
                    slotsQuestController.StartQuestController(state);
                }
                else
                {
                    // Check to see if the dialog should be shown or not.
                    if (state.Count > 0)
                    {
                        bool completedBefore = questEvt.IsQuestComplete();
                        // Progress is read before and after applying state[0]; only the first
                        // state is ever applied.
                        int priorMilestoneNumber = questEvt.QuestProgress.CurrentMilestone();

                        questEvt.UpdateQuestProgress(state[0]);

                        // Raises the flag on a milestone advance, such as 1 to 2, or on a first
                        // completion; the flag is never cleared here.
                        if ((priorMilestoneNumber < questEvt.QuestProgress.CurrentMilestone()) ||
                            (completedBefore == false && questEvt.IsQuestComplete()))
                        {
                            PrepareCompletionDialog = true;
                        }
                    }
                }

                yield return null;
            }
        }
    }
}
