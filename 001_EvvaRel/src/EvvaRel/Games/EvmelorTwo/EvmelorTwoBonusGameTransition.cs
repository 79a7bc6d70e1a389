/*
 * Runs the dialog bubble and sounds for entering and leaving the Evmelor2 bonus round, on top of
 * the shared BonusGameTransition flow. On the way in, the title and rules text appear only when
 * the current game is the dice bonus of its base game. On the way out, the bubble shows the last
 * bonus winnings. coShowTransition and coEndTransition set the shared metadata flag
 * transitionOutOfBonus before handing off to the base coroutines, so other code reading it sees
 * false while the transition shows and true once it ends.
 */
using System.Collections;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.EvmelorTwo
{
public class EvmelorTwoBonusGameTransition : BonusGameTransition
{
    protected override IEnumerator PrepareToLoad()
    {
        return this.Base_BonusGameTransition_PrepareToLoad();
    }

    public int numberOfFreeSpins
    { get; set; }

    public long freeSpinWinTotal
    { get; set; }

    #region Abstracted Base Methods

    protected override void SetDialogBubbleGameText()
    {
        var baseGame = ConfigManager.Config.GetBaseGameName(this.gameName);

        string gameTitleText = string.Empty;

        // Any transition type other than these two leaves the title empty.
        switch (TransitionType)
        {
            case Type.BONUSGAME_IN:

                if (this.gameName == ConfigManager.Config.GetGameName(baseGame, CommonConfig.CommonGameTypes.DiceBonus))
                {
                    gameTitleText = "ROCK 'N ROLL";
                }
                
                // This sound plays on every bonus-in transition, whether or not the game is the
                // dice bonus.
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor2"), SoundList.SFX_evmelor2_transitionToBonus, .5f);
                break;

            case Type.BONUSGAME_OUT:
                // gameTitleText stays empty on this path, so the SetText below clears the text a
                // second time.
                this.dialogBubbleGameText.text = string.Empty;
                break;
        }

        tk2dTextMeshUtils.SetText(dialogBubbleGameText, gameTitleText);
        dialogBubbleGameText.Commit();
    }

    protected override void SetDialogBubbleMessageText()
    {
        var baseGame = ConfigManager.Config.GetBaseGameName(this.gameName);
        
        string messageText = string.Empty;

        switch (TransitionType)
        {
            case Type.BONUSGAME_IN:
                if (this.gameName == ConfigManager.Config.GetGameName(baseGame, CommonConfig.CommonGameTypes.DiceBonus))
                {
                    messageText = "ROLL UNTIL YOU GET A 7 OR COMPLETE 10 ROLLS";
                }
                break;

            case Type.BONUSGAME_OUT:

                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor2"), SoundList.SFX_evmelor2_TransitionIn, .5f);
                
                // Shows the winnings of the bonus just finished, taken from GameManager in the
                // short number format, on a line below TOTAL WIN.
                messageText = "TOTAL WIN" + "\n" + NumberFormatter.FormatNumber(GameManager.GetInstance().GetLastBonusGameWinnings(), NumberFormatter.FORMATTING.SHORT, 2);
                break;
        }

        tk2dTextMeshUtils.SetText(dialogBubbleMessageText, messageText);
    }

    public override IEnumerator coShowTransition()
    {
        // This is a direct cast, so metadata of any other type throws InvalidCastException before
        // the transition starts.
        var metaData = (MetaData)GameManager.GetInstance().GetMetaData();
        metaData.transitionOutOfBonus = false;

        return this.Base_BonusGameTransition_coShowTransition();
    }
    public override IEnumerator coEndTransition()
    {
        var metaData = (MetaData)GameManager.GetInstance().GetMetaData();

        // The flag is set before the base end coroutine is created, so it is already true while
        // the base code runs.
        metaData.transitionOutOfBonus = true;
        
        return this.Base_BonusGameTransition_coEndTransition();
    }

    protected override void SetCharacterPose()
    {
    }

    #endregion
}
}
