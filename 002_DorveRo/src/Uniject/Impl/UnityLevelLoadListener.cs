/*
 * Unity component that survives scene loads and invokes one registered callback after each level
 * load. A later registration replaces an earlier one.
 */
using System;
using UnityEngine;

namespace Uniject.Impl
{
	public class UnityLevelLoadListener : MonoBehaviour, ILevelLoadListener
	{
		private Action listener;

		public void registerListener(Action action)
		{
			listener = action;
		}

		private void Start()
		{
			DontDestroyOnLoad(gameObject);
		}

		private void OnLevelWasLoaded(int level)
		{
			if (listener != null)
				listener();
		}
	}
}
