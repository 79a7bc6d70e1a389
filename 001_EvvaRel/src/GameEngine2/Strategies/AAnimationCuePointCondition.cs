/*
 * Cue-point gate whose default lets every cue point through; subclasses narrow it.
 */
namespace GameEngine2.Strategies
{		
    public class AAnimationCuePointCondition : AViewStrategy
    {
        public AAnimationCuePointCondition ()
        {
        }
        public virtual bool ShouldHandleCuePoint(string cuepoint)
        {
            return true;
        }
    }
}
