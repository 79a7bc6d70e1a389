/*
 * Abstract base that requires each subclass to implement a parameterless Destroy.
 */
namespace GameEngine2
{
  public abstract class AController 
  {
      public abstract void Destroy();
  }
  
}
