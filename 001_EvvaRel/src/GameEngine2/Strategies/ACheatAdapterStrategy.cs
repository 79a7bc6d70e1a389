/*
 * Declares the cheat adapter contract: a coroutine Init and overridable properties that hold cheat
 * definitions both as a list and as a string-keyed dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
    public abstract class ACheatAdapterStrategy : AViewStrategy
    {
        public abstract IEnumerator Init();

        public virtual List<string> CheatDefinitions { get; set;}
        public virtual Dictionary<string, string> CheatDefinitionsDictionary { get; set;}
    }
}
