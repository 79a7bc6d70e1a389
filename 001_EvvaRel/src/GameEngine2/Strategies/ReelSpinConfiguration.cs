using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace GameEngine2.Strategies
{
	public class ReelSpinConfiguration : AViewStrategy
	{
		/// <summary>
		/// These statics are shared by every reel and configuration, so one instance writing them
		/// changes padding everywhere.
		/// </summary>
		public static int SpinResultPaddingBeforeCount = 1;

        public static int SpinResultPaddingAfterCount = 2;

        /// <summary>
        /// Static; defaults to the fixed padding counts above rather than counts supplied at
        /// runtime.
        /// </summary>
        public static bool UsePaddingConstants = true;

        // <summary>
        // The configured beginning spin time.
        // <summary>
        protected float beginningSpinTime = 0f;

        // <summary>
        // The configured middle spin time.
        // <summary>
        protected float middleSpinTime = 0f;

        // <summary>
        // The configured ending spin time.
        // <summary>
        protected float endingSpinTime = 0f;

        // <summary>
        // The configured ending spin delay time.
        // <summary>
        protected float endingDelayTime = 0f;

        // <summary>
        // The symbol position delta that should be changed. When the slot symbols are iterated, this
        // determines how far the position should move.
        // <summary>
        protected float symbolPositionDelta = 0f;

        // <summary>
        // The beginning easing adjustment. Determines how much of the easing should
        // be adjusted in the beginning spin method.
        // <summary>
        protected float beginningEasingAdjustment = 1.70158f;

        // <summary>
        // The ending easing adjustment. Determines how much of the easing should
        // be adjusted in the ending spin method.
        // <summary>
        protected float endingEasingAdjustment = 1.70158f;

        // <summary>
        // The time to complete the slot symblol position move for symbol position intro.
        // <summary>
        protected float introTime = 0.4f;

        // <summary>
        // The tall symbol digit separator. Symbols that are in a set of characters separated
        // by this value will not be spun or move on the reels.
        // <summary>
        protected string tallSymbolDigitSeparator = "_";

        // <summary>
        // Determines if the outcome algorithm will use the configured back end
        // padding that is provided by back end systems.
        // <summary>
        protected bool useBackEndPadding = true;
        
        // <summary>
        // The nudge time.
        // <summary>
        protected float nudgeTime = 0.4f;
        
        // <summary>
        // The name of the sound to play when nudging down.
        // <summary>
        protected string nudgeDownSoundName = "Nudge";
        
        // <summary>
        // The name of the sound to play when nudging up.
        // <summary>
        protected string nudgeUpSoundName = "Nudge";
        
        // <summary>
        // The sound volume multiplier for the nudge audio.
        // <summary>
        protected float nudgeSoundVolume = 0.5f;



        public float BeginningSpinTime
        {
            set 
            { 
                this.beginningSpinTime = value;
            }
            get 
            { 
                return this.beginningSpinTime; 
            }
        }

        /// <summary>
        /// Instance accessor for a static so it can be set through configuration; setting it on any
        /// instance affects all of them.
        /// </summary>
        public bool UsePaddingConstantsSetter
        {
            set
            {
                ReelSpinConfiguration.UsePaddingConstants = value;
            }
            get
            {
                return ReelSpinConfiguration.UsePaddingConstants;
            }
        }

        public float BeginningEasingAdjustment
        {
            set 
            { 
                this.beginningEasingAdjustment = value;
            }
            get 
            { 
                return this.beginningEasingAdjustment; 
            }
        }

        public float MiddleSpinTime
        {
            set 
            { 
                this.middleSpinTime = value;
            }
            get 
            { 
                return this.middleSpinTime; 
            }
        }

        public float EndingSpinTime
        {
            set 
            { 
                this.endingSpinTime = value;
            }
            get 
            { 
                return this.endingSpinTime; 
            }
        }

        public float EndingDelayTime
        {
            set 
            { 
                this.endingDelayTime = value;
            }
            get 
            { 
                return this.endingDelayTime; 
            }
        }

        public float EndingEasingAdjustment
        {
            set 
            { 
                this.endingEasingAdjustment = value;
            }
            get 
            { 
                return this.endingEasingAdjustment; 
            }
        }

        public float SymbolPositionDelta
        {
            set 
            { 
                this.symbolPositionDelta = value;
            }
            get 
            { 
                return this.symbolPositionDelta; 
            }
        }

        public float IntroTime
        {
            set 
            { 
                this.introTime = value;
            }
            get 
            { 
                return this.introTime; 
            }
        }

        public string TallSymbolDigitSeparator
        {
            set 
            { 
                this.tallSymbolDigitSeparator = value;
            }
            get 
            { 
                return this.tallSymbolDigitSeparator; 
            }
        }

        public bool UseBackEndPadding
        {
            set 
            { 
                this.useBackEndPadding = value;
            }
            get 
            { 
                return this.useBackEndPadding; 
            }
        }

        public float NudgeTime
        {
            set 
            { 
                this.nudgeTime = value;
            }
            get 
            { 
                return this.nudgeTime; 
            }
        }

        public string NudgeDownSoundName
        {
            set 
            { 
                this.nudgeDownSoundName = value;
            }
            get 
            { 
                return this.nudgeDownSoundName; 
            }
        }

        public string NudgeUpSoundName
        {
            set 
            { 
                this.nudgeUpSoundName = value;
            }
            get 
            { 
                return this.nudgeUpSoundName; 
            }
        }

        public float NudgeSoundVolume
        {
            set 
            { 
                this.nudgeSoundVolume = value;
            }
            get 
            { 
                return this.nudgeSoundVolume; 
            }
        }



        private List<AReelSpinSubStrategy> commonSubStrategies;

        public List<AReelSpinSubStrategy> CommonSubStrategies
        {
            set 
            { 
                this.commonSubStrategies = value; 
            }
            get 
            { 
                return this.commonSubStrategies; 
            }
        }



        // <summary>
        // Reset any static configuration that we shouldn't retain
        // as a configurable setting.
        // <summary>
        public void OnDestroy()
        {
            // These restore the static defaults so a later scene does not inherit this scene's
            // padding settings.
            ReelSpinConfiguration.SpinResultPaddingBeforeCount = 1;

            ReelSpinConfiguration.SpinResultPaddingAfterCount = 2;

            // Only this instance field is reset; other timings keep their values while the object
            // is being destroyed.
            this.beginningSpinTime = 0;

            ReelSpinConfiguration.UsePaddingConstants = true;
            
		}
	}
}
