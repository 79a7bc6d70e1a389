/*
 * Replaces both chip waterfall celebrations with the win celebration controller's quest-win
 * coroutine, started on this component. Both methods return no CelebrationEffect, and the decimal
 * amount is truncated to int.
 */
using System;
using UnityEngine;

public class SlotsQuestCelebrationFactory : QuestCelebrationFactory
{
    protected override CelebrationEffect GetChipWaterfallSmall(decimal amount, SubViewController view)
    {
        StartCoroutine(EffectsManager.GetInstance().WinCelebrationEffectsCtrller.coShowQuestWin((int)amount, Int64.MinValue));
        return null;
    }

    protected override CelebrationEffect GetChipWaterfallBig(decimal amount, SubViewController view)
    {
        StartCoroutine(EffectsManager.GetInstance().WinCelebrationEffectsCtrller.coShowQuestWin((int)amount, Int64.MinValue));
        return null;
    }
}
