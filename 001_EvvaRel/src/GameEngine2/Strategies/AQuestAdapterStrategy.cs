/*
 * Declares the abstract quest adapter that a slot view strategy works through. It holds settable
 * quest state: symbol locations, an accumulation baseline, and flags for milestone reset and the
 * completion dialog. It asks for the current quest, whether it is active, its time left and the
 * server time. Its hooks show quest dialogs, play celebration effects, and run coroutines for
 * setup, symbol fading, dialog auto-dismissal and quest refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DorveRo.Network.Models;
using DorveRo.Utilities;
using UnityEngine;

namespace GameEngine2.Strategies
{
    public abstract class AQuestAdapterStrategy : AViewStrategy
    {
        /// <summary>
        /// Virtual so a subclass can back these with its own fields; without an override each
        /// simply holds what was last assigned.
        /// </summary>
        public virtual List<SubSymbolDefinition> SymbolLocations { get; set; }
        public virtual int CurrentQuestAccumulation { get; set; }
        public virtual bool ResetForNewMilestone { get; set; }
        public virtual bool PrepareCompletionDialog { get; set; }
        public abstract Quest CurrentQuest();
        public abstract bool CurrentQuestActive();
        public abstract TimeSpan CurrentQuestTimeLeft();
        public abstract string CurrentQuestTimeLeftString();
        public abstract TimeSpan QuestServerTime();
        public abstract GameObject GetMilestoneTransitionPrefab();
        public abstract void ShowCompletionDialog(int milestoneProgress);
        public abstract void ShowProgressDialog(string key = "");
        public abstract void PlayQuestMilestoneCompleteEffect(int milestoneProgress);
        public abstract void PlayQuestCompleteEffect(int milestoneProgress);
        public abstract IEnumerator FadeSymbol(GameObject go, float alphaVal, float duration = 0.0f);
        public abstract IEnumerator Init();
        public abstract IEnumerator AutoDismissDialog(Quest currentQuest);
        public abstract IEnumerator UpdateQuests();
        public abstract int AccumulationDifference();
        public abstract GameObject QuestSymbolGameObject(ASlotSymbolStrategy slotSymbol);
    }
}
