using GameEngine2;

using System;
using System.Diagnostics;

using UnityEngine;


/// <summary>
/// Allows any MonoBehaviour Class to be a Singleton by just subclassing it.
/// </summary>
/// <typeparam name="T">Is the class you are wrapping as a singleton</typeparam>
/// <typeparam name="I">I is the class you are singletoning</typeparam>
namespace GameEngine2
{
  /// <summary>
  /// A MonoBehaviour singleton created on first access as a component on a shared container object
  /// that survives scene loads.
  /// </summary>
  public class Singleton<T> : MonoBehaviour where T : class
  {
    /// <summary>
    /// Instances are created through Unity calls, which must run on the main thread; the lock only
    /// serialises the creation check.
    /// </summary>
    private static volatile object lockSync = new object();

    //  This is the instance!!!
    private static T instance = null;

    /// <summary>
    /// The Singleton.Instance property is the public interface to a singleton composition.
    /// The get method is locked and nulled checked to prevent race conditions during initialization
    /// The instance object is declared internally to prevent access from the outside world.
    /// </summary>
    public static T Instance
    {
      get
      {
        //----------------------------
        // is instance null yet?
        //----------------------------
        if (instance == null)
        {
          //----------------------------
          // lock for thread safety
          //----------------------------
          lock (lockSync)
          {
            //----------------------------
            // is instance not yet null?
            //----------------------------
            if (instance == null)
            {
              //----------------------------
              // Create it
              // Notes:
              //   - This creates a new Object of type T
              //   - T is the type of the singleton
              //   - This is actually doing the work
              //----------------------------
              Trace.TraceInformation(string.Format("Creating Singleton {0}", typeof(T).Name));
              // The container is named after T's namespace, but SingletonManager builds only one
              // container, so the name comes from whichever singleton is created first.
              // A T that another namespace's Singleton already made is taken over, so each type has one instance.
              instance = (UnityEngine.Object.FindObjectOfType(typeof(T)) ?? SingletonManager.GetSingletonContainer(typeof(T).Namespace).AddComponent(typeof(T))) as T;
            }
          }
        }

        //----------------------------
        // return the instance
        //----------------------------
        return instance;
      }
    }

    /// <summary>
    /// Forces creation now rather than on first use of Instance.
    /// </summary>
    public static void CreateInstance()
    {
      //----------------------------
      // is instance null yet?
      //----------------------------
      if (instance == null)
      {
        //----------------------------
        // Do nothing.
        // Instance will be set as a part of calling Instance. 
        // Note: We want to avoid condition where a default value expression
        // evaluates at the time some other value is being constructed in
        // this case the null check isn't thread safe.
        //----------------------------
        instance = Instance;
      }
    }
  }

  public class Singleton<I, T> : MonoBehaviour where T : I where I : class
  {
    private static volatile object lockSync = new object();

    //  This is the instance!!!
    private static I instance = null;

    /// <summary>
    /// The Singleton.Instance property is the public interface to a singleton composition.
    /// The get method is locked and nulled checked to prevent race conditions during initialization
    /// The instance object is declared internally to prevent access from the outside world.
    /// </summary>
    public static I Instance
    {
      get
      {
        //----------------------------
        // is instance null yet?
        //----------------------------
        if (instance == null)
        {
          //----------------------------
          // lock for thread safety
          //----------------------------
          lock (lockSync)
          {
            //----------------------------
            // is instance not yet null?
            //----------------------------
            if (instance == null)
            {
              //----------------------------
              // Create it
              // Notes:
              //   - This creates a new Object of type T
              //   - T is the type of the singleton
              //   - This is actually doing the work
              //----------------------------
              Trace.TraceInformation(string.Format("Creating Singleton {0}", typeof(T).Name));
              // A T that another namespace's Singleton already made is taken over, so each type has one instance.
              instance = (UnityEngine.Object.FindObjectOfType(typeof(T)) ?? SingletonManager.GetSingletonContainer(typeof(T).Namespace).AddComponent(typeof(T))) as I;
            }
          }
        }

        //----------------------------
        // return the instance
        //----------------------------
        return instance;
      }
    }

    public static void CreateInstance()
    {
      //----------------------------
      // is instance null yet?
      //----------------------------
      if (instance == null)
      {
        //----------------------------
        // Do nothing.
        // Instance will be set as a part of calling Instance. 
        // Note: We want to avoid condition where a default value expression
        // evaluates at the time some other value is being constructed in
        // this case the null check isn't thread safe.
        //----------------------------
        instance = Instance;
      }
    }
  }

  internal class SingletonManager
  {
    private static GameObject gameObjectInstance = null;

    /// <summary>
    /// Throws if an object with this name already exists before the first container is made, e.g.
    /// one left saved in the scene.
    /// </summary>
    public static GameObject GetSingletonContainer(string gameObjectName)
    {
      if (gameObjectInstance == null)
      {
        if (GameObject.Find(gameObjectName) != null) {
          throw new InvalidOperationException("There's an old SingletonManager in the scene. Delete and save scene!");
        }
        gameObjectInstance = new GameObject(gameObjectName);
        // Keeps all singleton components alive across scene loads.
        GameObject.DontDestroyOnLoad(gameObjectInstance);
      }
      return gameObjectInstance;
    }
  }
}
