/*
 * Runs named network requests: it looks up a strategy component and a method on it by name, runs
 * that method as a coroutine, then waits for the strategy to report success for that request name.
 * Initialize creates the strategy and delegate tables and registers three strategies, so it must
 * run before any request or addNetworkStrategy call. Reflection binding is done once per strategy
 * and request pair and cached under a "Strategy::Request" key. Results come back through the
 * strategy's success and data caches, which this controller reads after the coroutine ends.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using GameEngine2.NetworkStrategies;
using DorveRo.Network;

namespace GameEngine2 {
 	public class NetworkController : Manager {
		
		/// <summary>
		/// Holds a bound strategy method and whether it takes a string[] argument, so the
		/// reflection lookup is not repeated.
		/// </summary>
		public class CachedDelegateContainer
		{
			public Delegate cachedDelegateInstance;
			public bool hasParams;
		}
		
		private static NetworkController instance;
		public static NetworkController GetInstance() {
			return GetInstance<NetworkController> (ref instance);
		}
		
		public NetworkController () {
		}

		protected Dictionary<string,ANetworkStrategy> networkStrategies;
		protected Dictionary<string,CachedDelegateContainer> cachedNetworkDelegates;
		
		/// <summary>
		/// Holds the outcome of the last request that reached the success check. Requests that
		/// found no strategy or bound method leave it unchanged.
		/// </summary>
		public bool lastEventDidFail = false;

		
		/// <summary>
		/// These overloads pass no callbacks, so a failed request falls through to
		/// defaultFailureCondition.
		/// </summary>
		public IEnumerator processRequest(string strategyName, string requestName) {
			yield return StartCoroutine(processRequest(strategyName, requestName, null, null, null));
		}
		
		public IEnumerator processRequest(string strategyName, string requestName, string[] stringParams) {
			yield return StartCoroutine(processRequest(strategyName, requestName, stringParams, null, null));
		}

		public IEnumerator processRequest(string strategyName, string requestName, string[] stringParams, Action<GE2Transaction> successCallback, Action failureCallback) {
			
			CachedDelegateContainer delegateToUse = null;
			ANetworkStrategy networkStrategy = null;
			
			// A cache hit still fetches the strategy instance, because the bound delegate is
			// started as a coroutine on that component.
			if(cachedNetworkDelegates.ContainsKey(strategyName + "::" + requestName))
			{
				delegateToUse = cachedNetworkDelegates[strategyName + "::" + requestName];
				if(networkStrategies.ContainsKey(strategyName))
				{
					networkStrategy = networkStrategies[strategyName];
				}
			}
			else if(networkStrategies.ContainsKey(strategyName))
			{	
				networkStrategy = networkStrategies[strategyName];
				MethodInfo theMethodInfo = networkStrategy.GetType().GetMethod(requestName);
				
				if(theMethodInfo == null)
				{
					PSLog.LogError("Method Refrenced in Strategy does not exist on Strategy: [" + strategyName + "::" + requestName + "]");
				}
				
				Type FuncType = null;
			
				CachedDelegateContainer cachedMethodContainer = new CachedDelegateContainer();
				
				// Only methods returning IEnumerator are bound. Any method with one or more
				// parameters is bound as Func<string[],IEnumerator>, so it must take exactly one
				// string array. Otherwise FuncType stays null, CreateDelegate throws, the
				// exception is logged and nothing is cached.
				if(theMethodInfo != null && theMethodInfo.ReturnType == typeof(IEnumerator))
				{
					
					if(theMethodInfo.GetParameters().Length > 0)
					{
						FuncType = typeof(Func<string[],IEnumerator>);
						cachedMethodContainer.hasParams = true;
					}
					else
					{
						FuncType = typeof(Func<IEnumerator>);
						cachedMethodContainer.hasParams = false;
					}
				}
			
				try {
					cachedMethodContainer.cachedDelegateInstance = Delegate.CreateDelegate(FuncType, networkStrategy, theMethodInfo);
				}
				catch(Exception e)
				{
					PSLog.LogError("Method: [" + strategyName + "::" + requestName + "] Cound not be bound. Exception: " + e.Message);
				}
				
				if(cachedMethodContainer.cachedDelegateInstance != null)
				{
					cachedNetworkDelegates[strategyName + "::" + requestName] = cachedMethodContainer;
					delegateToUse = cachedMethodContainer;
				}
				
			}
			else
			{	
				PSLog.LogError("Could not find network strategy by name [" + strategyName + "] in networkStrategies list, have you added this network strategy in your JSON file?");
			}
			
			if(delegateToUse != null && networkStrategy != null)
			{
				// Parameterless requests still get an empty array, so a bound
				// Func<string[],IEnumerator> is never handed null.
				if(stringParams == null)
				{
					stringParams = new string[]{};
				}
				
				
				
				Coroutine co = null;
				if(delegateToUse.cachedDelegateInstance != null && delegateToUse.hasParams)
				{
					co = networkStrategy.StartCoroutine(delegateToUse.cachedDelegateInstance.DynamicInvoke(new object[]{stringParams}) as IEnumerator);
				}
				else if(!delegateToUse.hasParams)
				{
					co = networkStrategy.StartCoroutine(delegateToUse.cachedDelegateInstance.DynamicInvoke(new object[]{}) as IEnumerator);
				}
				
				if(co != null)
				{
					yield return co;
				}
				
				// After the request coroutine ends, this polls the strategy's success flag every
				// half second. Because 0.5 adds exactly in float, the total reaches 10.0 after 20
				// polls and the wait gives up after ten seconds.
				float totalTimeWaited = 0f;
				
				while(!networkStrategy.getCachedSuccess(requestName))
				{
					yield return new WaitForSeconds(.5f);
					totalTimeWaited += .5f;
					if(totalTimeWaited == 10.0f)
					{
						break;
					}
				}
				
				
				// On success the caller gets the strategy's cached transaction for this request
				// name, which is null if none was stored.
				if(networkStrategy.getCachedSuccess(requestName))
				{
					lastEventDidFail = false;
					
					if(successCallback != null)
					{
						successCallback(networkStrategy.getCachedData(requestName));
					}
				}
				else
				{
					lastEventDidFail = true;
					
					if(failureCallback != null)
					{
						failureCallback();
					}
					else
					{
						// Without a failure callback, the default handler runs instead.
						defaultFailureCondition();
					}
				}
			}
			yield return null;
		}


		public void defaultFailureCondition()
		{
		}

		/// <summary>
		/// Strategies are found by type name inside the GameEngine2.NetworkStrategies namespace.
		/// Type.GetType with a name that is not assembly-qualified searches only the calling
		/// assembly and the core library. Each strategy gets its own new GameObject named after it,
		/// because a strategy is a MonoBehaviour. A name that is already registered is ignored.
		/// </summary>
		public void addNetworkStrategy(string strategyName)
			{
			if(!networkStrategies.ContainsKey(strategyName))
			{
				Type strategyType = Type.GetType("GameEngine2.NetworkStrategies." + strategyName);

				if (strategyType != null) 
				{
					GameObject temp = new GameObject();
					temp.name = strategyName;

					ANetworkStrategy networkStrategy = null;

					if(strategyType.IsSubclassOf(typeof(ANetworkStrategy)))
					{
						networkStrategy = temp.AddComponent(strategyType) as ANetworkStrategy;
						networkStrategies[strategyName] = networkStrategy;
					}
					else
					{
						PSLog.LogError("NetworkStrategy [" + strategyName + "] is not a child of type [ANetworkStrategy] - this is a required base class for all network strategies");
					}
				}
				else
				{	
					PSLog.LogError("NetworkStrategy [" + strategyName + "] has not been placed under the namespace [GameEngine2.NetworkStrategies] - this is a required namespace for all network strategies");
				}
			}
		}
		
		
		/// <summary>
		/// Replaces both tables, so calling it again drops any previously registered strategies and
		/// cached delegates from this controller.
		/// </summary>
		public void Initialize() {
			networkStrategies = new Dictionary<string,ANetworkStrategy>();
			cachedNetworkDelegates = new Dictionary<string,CachedDelegateContainer>();

			addNetworkStrategy("MetaDataNetworkStrategy");
			addNetworkStrategy("SpinNetworkStrategy");
			addNetworkStrategy("CheatNetworkStrategy");
		}
	}
}
