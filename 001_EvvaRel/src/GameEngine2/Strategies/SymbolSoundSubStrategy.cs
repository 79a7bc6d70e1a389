/*
 * Plays sounds tied to one target symbol. ShowHighlight plays AnimateSound1 when the highlighted
 * symbol's current name equals TargetSymbol. HideHighlight then stops AnimateSound1 and plays
 * AnimateSound2. Sound names are looked up in the current stage metadata's SoundList, whose
 * entries are lists of strings; an unknown name only logs a warning.
 */
using UnityEngine;
using EvvaRel.Audio;

namespace GameEngine2.Strategies
{
    public class SymbolSoundSubStrategy : ASlotSymbolSubStrategy
    {

        public SymbolSoundSubStrategy()
        {
        }

        public ASlotSymbolStrategy SlotSymbol
        {
            get;
            set;
        }

        public string TargetSymbol
        {
            get;
            set;
        }

        public string AnimateSound1
        {
            get;
            set;
        }

        public string AnimateSound2
        {
            get;
            set;
        }

        public void PlaySoundEffect(string soundName)
        {
            // Fixed settings: half volume, no delay and play once.
            float soundVolume = 0.5f;
            float playDelay = 0.0f;
            bool playOnce = true;
            if (GE2GameManager.GetInstance().getCurrentStage().MetaData.SoundList.ContainsKey(soundName))
            {
                System.Collections.Generic.List<string> soundData = GE2GameManager.GetInstance().getCurrentStage().MetaData.SoundList[soundName];
                // Each SoundList entry needs at least three strings; the second and third are
                // joined for the second argument.
                SoundManager.GetInstance().PlaySoundEffect(soundData[0], soundData[1]+soundData[2], soundVolume, playDelay, false, playOnce);
            }
            else
            {
                System.Diagnostics.Trace.TraceWarning("Sound: [" + soundName + "] Not Found in soundlist");
            }
        }

        public void StopSoundEffect(string soundName)
        {
            if (GE2GameManager.GetInstance().getCurrentStage().MetaData.SoundList.ContainsKey(soundName))
            {
                System.Collections.Generic.List<string> soundData = GE2GameManager.GetInstance().getCurrentStage().MetaData.SoundList[soundName];
                // Stopping uses only the third string, the same one that ended the joined value
                // passed when playing.
                SoundManager.GetInstance().StopSoundEffect(soundData[2]);
            }
            else
            {
                System.Diagnostics.Trace.TraceWarning("Sound: [" + soundName + "] Not Found in soundlist");
            }
        }

        public override void Init(ASlotSymbolStrategy slotSymbolStrategy)
        {
            SlotSymbol = slotSymbolStrategy;
        }

        public override System.Collections.IEnumerator ShowHighlight(ASlotSymbolStrategy slotSymbol)
        {
            // Stored from the argument, so the name test uses the symbol being highlighted rather
            // than the one given to Init.
            SlotSymbol = slotSymbol;

            if (!string.IsNullOrEmpty(TargetSymbol) && SlotSymbol.CurrentSymbolName == TargetSymbol && !string.IsNullOrEmpty(AnimateSound1))
            {
                PlaySoundEffect(AnimateSound1);
            }

            yield return null;
        }

        public override System.Collections.IEnumerator HideHighlight(ASlotSymbolStrategy slotSymbol)
        {
            SlotSymbol = slotSymbol;

            // Requires AnimateSound2 to be set; AnimateSound1 is then stopped before AnimateSound2
            // starts.
            if (!string.IsNullOrEmpty(TargetSymbol) && SlotSymbol.CurrentSymbolName == TargetSymbol && !string.IsNullOrEmpty(AnimateSound2))
            {
                StopSoundEffect(AnimateSound1);
                PlaySoundEffect(AnimateSound2);
            }

            yield return null;
        }
    }
}
