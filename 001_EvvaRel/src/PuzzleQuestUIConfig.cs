/*
 * Serializable settings for the puzzle quest dialog: per-piece art and chip counts, frame, flank
 * and background art, colours, and the three effect descriptions used in the reveal. Init copies
 * another config's values into this one, building new wrapper objects and arrays, and setEffects
 * links spawned effect objects to the effect descriptions by name.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Art and prize chip-stack count for one puzzle piece; the dialog pairs entry i with slot i.
/// </summary>
[System.Serializable]
public class PuzzleQuestUIMilestoneConfig
{
    public ColorlessSprite Image;
    public int NumberOfChipStacks;

    public PuzzleQuestUIMilestoneConfig()
    {
        Image = new ColorlessSprite();
        NumberOfChipStacks = 0;
    }

    /// <summary>
    /// Builds a new ColorlessSprite from the source's image rather than sharing the reference.
    /// </summary>
    public PuzzleQuestUIMilestoneConfig(PuzzleQuestUIMilestoneConfig config)
    {
        Image = new ColorlessSprite(config.Image);
        NumberOfChipStacks = config.NumberOfChipStacks;
    }
}

/// <summary>
/// The dialog reads missing FrameBottom or FlankingImageRight images as a request to reuse and
/// mirror the top-frame or left-flank art.
/// </summary>
[System.Serializable]
public class PuzzleQuestUIConfig : QuestUIConfig
{
    public DefaultText SubTitle;
    public ColorlessSprite Background;
    public CustomUIColor TopColor;
    public CustomUIColor BottomColor;
    public ColorlessSprite PuzzleBack;
    public ColorlessSprite PuzzleComplete;
    public PuzzleQuestUIMilestoneConfig[] Pieces;
    public ColorlessSprite FlankingImageLeftMirrored;
    public ColorlessSprite FlankingImageRight;
    public ColorlessSprite FrameTopMirrored;
    public ColorlessSprite FrameBottom;
    public CustomUIColor UnderglowColor;
    public ColorlessSprite Symbol;

    /// <summary>
    /// When true, the unlock effect flies to the piece slot before the drop effect starts.
    /// </summary>
    public bool FlyFromUnlock;

    /// <summary>
    /// Effects for a piece appearing, a piece landing in its slot, and the whole puzzle finishing;
    /// each waitTime sets how long the dialog pauses after it.
    /// </summary>
    public CompUIEffectData NewPuzzlePieceUnlock;
    public CompUIEffectData NewPuzzlePieceDrop;
    public CompUIEffectData FullPuzzleComplete;

    bool flankMirrored, borderMirrored;

    public PuzzleQuestUIConfig()
    {


    }

    /// <summary>
    /// Copies every field from config into new wrapper objects and fresh Pieces and MilestoneConfig
    /// arrays, so later edits to one config's arrays do not reach the other; QuestTitle is assigned
    /// directly.
    /// </summary>
    public void Init(PuzzleQuestUIConfig config)
    {
        this.SubTitle = new DefaultText(config.SubTitle);
        this.Background = new ColorlessSprite(config.Background);
        this.Symbol = new ColorlessSprite(config.Symbol);
        this.PuzzleBack = new ColorlessSprite(config.PuzzleBack);
        this.PuzzleComplete = new ColorlessSprite(config.PuzzleComplete);
        this.FlankingImageLeftMirrored = new ColorlessSprite(config.FlankingImageLeftMirrored);
        this.FlankingImageRight = new ColorlessSprite(config.FlankingImageRight);

        this.FrameTopMirrored = new ColorlessSprite(config.FrameTopMirrored);
        this.FrameBottom = new ColorlessSprite(config.FrameBottom);
        this.TopColor = new CustomUIColor(config.TopColor);
        this.BottomColor = new CustomUIColor(config.BottomColor);
        this.UnderglowColor = new CustomUIColor(config.UnderglowColor);

        this.NewPuzzlePieceUnlock = new CompUIEffectData(config.NewPuzzlePieceUnlock);
        this.NewPuzzlePieceDrop = new CompUIEffectData(config.NewPuzzlePieceDrop);
        this.FullPuzzleComplete = new CompUIEffectData(config.FullPuzzleComplete);

        flankMirrored = config.flankMirrored;
        borderMirrored = config.borderMirrored;

        this.Pieces = new PuzzleQuestUIMilestoneConfig[config.Pieces.Length];
        for (int i = 0; i < config.Pieces.Length; i++)
        {
            this.Pieces[i] = new PuzzleQuestUIMilestoneConfig(config.Pieces[i]);
        }
        this.MilestoneConfig = new QuestMilestoneConfig[config.MilestoneConfig.Length];
        for (int i = 0; i < config.MilestoneConfig.Length; i++)
        {
            this.MilestoneConfig[i] = new QuestMilestoneConfig(config.MilestoneConfig[i]);
        }
        this.QuestTitle = config.QuestTitle;
        this.AccumulatorConfig = new QuestAccumulatorConfig(config.AccumulatorConfig);
    }
    /// <summary>
    /// Depth-first search that checks the node itself before its children and returns the first
    /// transform whose name contains obj, or null if none matches.
    /// </summary>
    public Transform findObjectOrSelf(Transform root, string obj)
    {
        if (root.name.Contains(obj))
        {
            return root;
        }
        for (int i = 0; i < root.childCount; i++)
        {

            Transform temp = this.findObjectOrSelf(root.GetChild(i), obj);
            if (temp != null)
            {
                return temp;
            }
        }
        return null;
    }

    /// <summary>
    /// Each non-null object whose name contains "PeiceEffect" becomes the drop effect (wait 3) and
    /// each containing "PuzzleEffect" the full-puzzle effect (wait 4); later matches overwrite
    /// earlier ones, others are ignored, and the result is always true.
    /// </summary>
    public bool setEffects(List<GameObject> effects)
    {
        foreach (GameObject temp in effects)
        {
            if (temp != null)
            {
                if (temp.name.Contains("PeiceEffect"))
                {
                    NewPuzzlePieceDrop.effectRoot.Gameobject = temp;
                    NewPuzzlePieceDrop.waitTime = 3;
                }
                else if (temp.name.Contains("PuzzleEffect"))
                {
                    FullPuzzleComplete.effectRoot.Gameobject = temp;
                    FullPuzzleComplete.waitTime = 4;
                }
            }
        }
        return true;
    }
}
