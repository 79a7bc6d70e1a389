/*
 * Base contract for a view strategy that drives one UI GameObject. Init runs as a coroutine, and
 * subclasses may add message bars and sound names for button selection and errors.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace GameEngine2.Strategies
{
    public abstract class AUIElementStrategy : AViewStrategy
    {
        public abstract GameObject UIElement { get; set; }
        public abstract IEnumerator Init();

        public virtual List<AMessageBarStrategy> MessageBarStrategies {get;set;}
        public virtual string ButtonSelectSoundName { get; set; }
        public virtual string ButtonSelectionErrorSoundName { get; set; }
    }
}
