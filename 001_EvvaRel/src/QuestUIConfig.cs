/*
 * Serialized quest UI settings: the accumulator and milestone configs, the title, and the
 * celebrations for milestone and quest completion. importImages sorts a batch of sprites into the
 * milestone configs by name. Accumulator sprites go to every milestone. MPF icon sprites go to the
 * milestone named by their numeric suffix, or fill empty slots. Both routes call
 * EnsureMilestoneConfig first, so an empty MilestoneConfig is sized from numberMilestones before
 * anything is written.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using System;

[Serializable]
public class QuestUIConfig :ScriptableObject
{
    public QuestAccumulatorConfig AccumulatorConfig;
    public QuestMilestoneConfig[] MilestoneConfig;
    public string QuestTitle = "TITLE MUST BE IN CAPS";
    public QuestCelebrationFactory.CelebrationType MilestoneCelebrationType = QuestCelebrationFactory.CelebrationType.ChipWaterfallSmall;
    public QuestCelebrationFactory.CelebrationType QuestCompleteCelebrationType = QuestCelebrationFactory.CelebrationType.ChipWaterfallBig;

    // An empty MilestoneConfig is sized to numberMilestones, and each slot gets a new config.
    private void EnsureMilestoneConfig(int numberMilestones)
    {
        // Length is read first, so MilestoneConfig must already be non-null. An array that already
        // has slots is left as it is, even if numberMilestones differs.
        if(MilestoneConfig.Length == 0)
        {
            MilestoneConfig = new QuestMilestoneConfig[numberMilestones];
            for(int i = 0; i < MilestoneConfig.Length; ++i)
            {
                MilestoneConfig[i] = new QuestMilestoneConfig();
            }
        }
    }

    public virtual bool importImages(List<Sprite> sprites, int numberMilestones)
    {
        // Allows at most one missing-size error trace per call, shared by both sprite routes.
        var ErrorSent = false;
        foreach(Sprite sprite in sprites)
        {
            if(sprite != null)
            {
                string name = "hostaccumulator";
                // The first test is case-sensitive and the second lower-cases the name, so either
                // spelling matches. A name can also match the MPF test below and be used by both
                // routes.
                if(sprite.name.Contains(name) || sprite.name.ToLower().Contains("accumulator_host")) //accumulator
                {

                    EnsureMilestoneConfig(numberMilestones);
                    // Length stays 0 only when the array was empty and numberMilestones was 0, and
                    // that is the case reported as an error.
                    if(MilestoneConfig.Length > 0)
                    {
                        foreach(QuestMilestoneConfig milestoneConfig in MilestoneConfig)
                        {
                            milestoneConfig.AccumulatorSymbol.Image.Image = sprite;
                            // A zero scale is treated as unset and becomes 1, while a scale that
                            // is already set is kept.
                            if(milestoneConfig.AccumulatorSymbol.Scale.Scale == Vector3.zero)
                            {
                                milestoneConfig.AccumulatorSymbol.Scale.Scale = new Vector3(1.0f, 1.0f, 1.0f);
                            }

                            milestoneConfig.AccumulatorSymbol.Visibility.Show = true;
                        }
                    }
                    else
                    {
                        if(!ErrorSent)
                        {
                            Trace.TraceError("Please Specify the Number of Elements in Milestone Config");
                            ErrorSent = true;
                        }
                    }
                }

                name = "milestonempf";
                if(sprite.name.Contains(name) || sprite.name.ToLower().Contains("mpf_icon"))
                {
                    // As in the accumulator branch, the slots are constructed when the array is
                    // sized here.
                    EnsureMilestoneConfig(numberMilestones);

                    int suffix;
                    // A name without an underscore, or whose last part is not an integer, goes to
                    // the unnumbered branch.
                    if(sprite.name.Contains("_") && int.TryParse(sprite.name.Substring(sprite.name.LastIndexOf("_") + 1), out suffix))
                    {
                        // The text after the last underscore is read as a 1-based milestone
                        // number, so "x_mpf_icon_3" targets index 2. A non-numeric suffix is
                        // handled as unnumbered, and a suffix of 0 gives -1, which fails the
                        // bounds check below.
                        int val = suffix - 1;
                        // An index past the configured milestones raises the same size error, at
                        // most once per call.
                        if(val >= 0 && val < MilestoneConfig.Length)
                        {
                            MilestoneConfig[val].MPFSymbol.Image.Image = sprite;
                            MilestoneConfig[val].MPFSymbol.Visibility.Show = true;
                            // The first milestone's icon also serves as the default: it fills
                            // every slot without an image and sets zero scales to 1. A later
                            // numbered sprite still replaces its own slot, so with three slots,
                            // icons _1 and _3 leave the middle slot with the _1 icon in either
                            // order.
                            if(val == 0)
                            {
                                for(int i = 0; i < MilestoneConfig.Length; ++i)
                                {
                                    if(MilestoneConfig[i].MPFSymbol.Image.Image == null)
                                    {
                                        MilestoneConfig[i].MPFSymbol.Image.Image = sprite;
                                        MilestoneConfig[i].MPFSymbol.Visibility.Show = true;
                                    }
                                    if(MilestoneConfig[i].MPFSymbol.Scale.Scale == Vector3.zero)
                                    {
                                        MilestoneConfig[i].MPFSymbol.Scale.Scale = new Vector3(1.0f, 1.0f, 1.0f);
                                    }
                                }
                            }
                        }
                        else
                        {
                            if(!ErrorSent)
                            {
                                Trace.TraceError("Please Specify the Number of Elements in Milestone Config");
                                ErrorSent = true;
                            }
                        }
                    }
                    else
                    {
                        // Unnumbered icons fill only empty slots, so the first such sprite in the
                        // list takes each slot. Numbered sprites other than the first never touch
                        // zero scales.
                        for(int i = 0; i < MilestoneConfig.Length; ++i)
                        {
                            if(MilestoneConfig[i].MPFSymbol.Image.Image == null)
                            {
                                MilestoneConfig[i].MPFSymbol.Image.Image = sprite;
                                MilestoneConfig[i].MPFSymbol.Visibility.Show = true;
                            }
                            if(MilestoneConfig[i].MPFSymbol.Scale.Scale == Vector3.zero)
                            {
                                MilestoneConfig[i].MPFSymbol.Scale.Scale = new Vector3(1.0f, 1.0f, 1.0f);
                            }
                        }
                    }
                }
            }
        }
        // Returns true in every case. Problems are reported only through Trace.
        return true;
    }
}
