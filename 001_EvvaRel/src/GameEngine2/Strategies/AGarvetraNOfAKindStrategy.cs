namespace GameEngine2.Strategies
{
    using static GameEngine2.GameEvents;
    using UnityEngine;

    /// <summary>
    /// Base N-of-a-kind strategy.
    /// </summary>
    public abstract class AGarvetraNOfAKindStrategy : ANOfAKindStrategy
    {
        /// <summary>
        /// Gets or sets the name of the win multiple model.
        /// </summary>
        /// <value>The name of the win multiple model.</value>
        public abstract string WinMultipleModelName { get; set; }
    }
}
