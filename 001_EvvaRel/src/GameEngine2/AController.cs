using GameEngine2.Strategies;
using DorveRo.Core;
using UnityEngine;

namespace GameEngine2
{
	// Base Controller - Used For OOP Coding Outside a MonoBehavior
	public abstract class AController 
	{
		/// <summary>
		/// Each controller unhooks its own listeners here. The base class holds no state of its
		/// own.
		/// </summary>
		public abstract void Destroy();
	}

}
