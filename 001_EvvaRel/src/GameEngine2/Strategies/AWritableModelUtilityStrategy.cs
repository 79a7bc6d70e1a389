/*
 * Abstract contract for strategies that clear or add values from string parameters.
 */
namespace GameEngine2.Strategies
{
    public abstract class AWritableModelUtilityStrategy : AViewStrategy
    {
        #region Public Methods

        public abstract void ClearValue(string[] parameters);
        public abstract void AddValue (string[] parameters);
        #endregion
    }
    
}
