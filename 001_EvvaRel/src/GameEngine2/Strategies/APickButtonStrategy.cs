/*
 * Declares a pickable button view that ties a scene object and its button component to a slot
 * symbol. Init takes the press handler, and Picked reports false unless overridden.
 */
using GameEngine2.Strategies;
using UnityEngine;

namespace GameEngine2.Strategies
{
    public abstract class APickButtonStrategy : AViewStrategy
    {
        public virtual GameObject ButtonObject { get; set; }
        public virtual BaseButton ButtonComponent { get; set; }
        public virtual ASlotSymbolStrategy SlotSymbol { get; set; }
        public virtual bool Picked { get { return false; } }

        public abstract void Init(BaseButton.ButtonHandlerDelegate buttonPressedHandler);

        public abstract void Enable();

        public abstract void Disable();
    }
}
