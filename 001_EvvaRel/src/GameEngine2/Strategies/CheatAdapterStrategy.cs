/*
 * Holds cheat configuration for a slots game: cheat definitions as a list and as a dictionary, the
 * available symbol names, a per-reel symbol count switch and the reel set strategy.
 * Handle_SEND_CHEAT accepts a string payload and passes it to the overridable SendStringRequest;
 * any other payload is reported as an error. The properties expose the backing fields directly, so
 * callers share the same instances.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Diagnostics;
using GameEngine2.ModelStrategies;


namespace GameEngine2.Strategies
{
    public class CheatAdapterStrategy : ACheatAdapterStrategy
    {
        protected int freeSpinCheatIndex = 0;
        
        /// <summary>
        /// Both collections start empty rather than null, so readers can enumerate them before
        /// anything assigns them; the property setters replace them wholesale.
        /// </summary>
        protected List<string> cheatDefinitions = new List<string>();
        protected Dictionary<string, string> cheatDefinitionsDictionary = new Dictionary<string, string>();

        protected string accumulatedCheat = string.Empty;
        
        /// <summary>
        /// Stays null until a caller assigns the symbol list through SlotsSymbolsAvailable.
        /// </summary>
        protected List<string> slotsSymbolsAvailable = null;
        
        protected bool useSymbolsPerReelCounts = false;
        
        protected AReelSetStrategy reelSetStrategy = null;
        
        public CheatAdapterStrategy() : base()
        {

        }

        #region IGE2ActionStrategy implementation

        public override IEnumerator Init()
        {
            yield return null;
        }

        protected void CheatButtonHandler(BaseButton button)
        {
        }
        
        #endregion

        /// <summary>
        /// Overridable target of Handle_SEND_CHEAT; a subclass decides how a cheat string is sent.
        /// </summary>
        protected virtual void SendStringRequest(string cheatString)
        {
        }
        
        protected virtual void AccumulateStringRequest(string cheatString)
        {
        }
        
        protected virtual void SendAccumulatedStringRequest()
        {
        }

        /// <summary>
        /// Only a string payload is forwarded; anything else, including null, goes to the error
        /// trace, because null does not pass the is-string test.
        /// </summary>
        protected void Handle_SEND_CHEAT(System.Object eventData)
        {
            if(eventData is string)
            {
                string str = eventData as string;

                if(str != null)
                {
                    SendStringRequest(str);
                }
            }
            else
            {
                Trace.TraceError("Event SEND_CHEAT Requires eventData in the form of a Dictionary<GameObject, eBarTypes>");
            }
        }

        public List<string> SlotsSymbolsAvailable 
        { 
            get { return slotsSymbolsAvailable; } 
            set { slotsSymbolsAvailable = value; }
        }
        
        public bool UseSymbolsPerReelCounts
        {
            get { return useSymbolsPerReelCounts; }
            set { useSymbolsPerReelCounts = value; }
        }
        
        public AReelSetStrategy ReelSetStrategy
        {
            get { return reelSetStrategy; }
            set { reelSetStrategy = value; }
        }

        /// <summary>
        /// The overrides return the backing fields themselves, so callers receive the same list and
        /// dictionary instances, not copies.
        /// </summary>
        public override List<string> CheatDefinitions 
        { 
            get { return cheatDefinitions; } 
            set { cheatDefinitions = value; }
        }

        public override Dictionary<string, string> CheatDefinitionsDictionary 
        { 
            get { return cheatDefinitionsDictionary; } 
            set { cheatDefinitionsDictionary = value; }
        }

        public void OnDestroy()
        {
        }

        #region Helper Functions
        protected string GetExclusiveSymbols(string form)
        {
            string exclusiveSymbols = string.Empty;

            return exclusiveSymbols;
        }
        #endregion
    }
}
