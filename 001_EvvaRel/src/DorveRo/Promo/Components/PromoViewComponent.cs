/*
 * Indexes every descendant GameObject by name, so callers can fetch parts of a view by name
 * without searching the hierarchy each time.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;


namespace DorveRo.Promo.Components
{
	public class PromoViewComponent : MonoBehaviour
	{
		/// <summary>
		/// Filled lazily, from Awake or the first lookup; it is never rebuilt, so children added
		/// later are not found.
		/// </summary>
		protected Dictionary<string, GameObject> _internalObjects;
		bool _isActive = true;

		public bool IsActive {
			get { return _isActive; }
			set {
				_isActive = value;
				gameObject.SetActive(_isActive);
			}
		}

		void Awake()
		{
			if (_internalObjects == null)
			{
				SetUp();
			}
		}

		public GameObject GetObjectByName(string name)
		{
			GameObject obj = null;

			if (_internalObjects == null)
			{
				SetUp();
			}

			if (_internalObjects != null && !_internalObjects.TryGetValue(name, out obj))
			{
				Trace.TraceWarning(name + " is NOT A VALID OBJECT, returning null");
			}

			return obj;
		}

		void SetUp()
		{
			_internalObjects = new System.Collections.Generic.Dictionary<string, GameObject>();

			// GetComponentsInChildren without includeInactive skips inactive descendants.
			var children = gameObject.GetComponentsInChildren<Transform>();

			for (int i = 0; i < children.Length; i++)
			{

				if (children[i].gameObject != gameObject)
				{
					// On duplicate names, the later one in the list overwrites the earlier.
					_internalObjects[children[i].name] = children[i].gameObject;

				}
			}
		}
	}
}
