/*
 * Each step binds one view-strategy method to a typed delegate when built; callMethod later
 * invokes it, starting a coroutine on the strategy when the method returns IEnumerator, while
 * isStarted and isCompleted track progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Reflection;
using GameEngine2.Strategies;

namespace GameEngine2
{
	public class SequenceViewModel {
		/// <summary>
		/// These are used to process each sequence - i imagine this doesn't really need to be a 
		/// vm but it's here to preserve original architecture.
		/// </summary>
		public List<SingleSequenceViewModel> sequenceList = new List<SingleSequenceViewModel>();
	}

	/// <summary>
	/// Single sequence view model.
	/// </summary>
	public class SingleSequenceViewModel
	{
		public string unparsedSequence;
		public EvaluationType evaluationType;
		public AViewStrategy strategyObject;
		public MethodInfo methodInstance;
		public Delegate cachedMethodInstance;
		public string inheritedBase;
		public bool isStarted;
		public bool isCompleted;
		public bool isIEnum;
		public bool hasParams;
		public object[] paramList;

		public SingleSequenceViewModel(EvaluationType Type, AViewStrategy Strategy, MethodInfo Method, string[] Params, string Sequence = null, string inheritedBase = "")
		{
			this.evaluationType = Type;
			this.strategyObject = Strategy;
			this.methodInstance = Method;
			this.unparsedSequence = Sequence;
			this.inheritedBase = inheritedBase;
			if(Params != null && Params.Length > 0)
			{
				// The whole array becomes one element so DynamicInvoke passes it as the single
				// string[] argument: Params {"a","b"} gives paramList {{"a","b"}}, not two
				// arguments.
				this.paramList = new object[] {Params};
			}
			else
			{
				this.paramList = new object[0];
			}
			
			System.Type type = null;
			// The delegate shape depends on the return type (IEnumerator or void) and on whether
			// the method has any parameter, which is taken to be string[].
			if (this.methodInstance.ReturnType == typeof(IEnumerator))
			{
				this.isIEnum = true;
				if(this.methodInstance.GetParameters().Length > 0)
				{
					this.hasParams = true;
					type = typeof(Func<string[], IEnumerator>);
				}
				else
				{
					type = typeof(Func<IEnumerator>);
				}
			}
			else if (this.methodInstance.GetParameters().Length > 0)
			{
				this.hasParams = true;
				type = typeof(Action<string[]>);
			}
			else
			{
				type = typeof(Action);
			}
			
			//cache the method info for later
			try
			{
				// With throwOnBindFailure set, a mismatched signature throws here; the error is
				// logged and cachedMethodInstance stays null.
				cachedMethodInstance = Delegate.CreateDelegate(type, Strategy, Method, true);
			}
			catch (Exception e)
			{
				PSLog.LogError("Method: [" + Strategy.GetType().Name + "::" + Method.Name + "] Cound not be bound. Exception: " + e.Message);
			}
		}
		
		/// <summary>
		/// Returns the started Coroutine for IEnumerator methods, or null once a plain method has
		/// finished and been marked completed.
		/// </summary>
		public Coroutine callMethod()
		{
			Coroutine retCo = null;
			if (isIEnum)
			{
				if (hasParams)
				{
					retCo = strategyObject.StartCoroutine(cachedMethodInstance.DynamicInvoke(paramList) as IEnumerator);
				}
				else
				{
					retCo = strategyObject.StartCoroutine(cachedMethodInstance.DynamicInvoke(new object[0]) as IEnumerator);
				}
			}
			else
			{
				if (hasParams)
				{
					cachedMethodInstance.DynamicInvoke(paramList);
				}
					else
				{
					cachedMethodInstance.DynamicInvoke(new object[0]);
				}
				this.isCompleted = true;
			}
			return retCo;
		}
	}
}
