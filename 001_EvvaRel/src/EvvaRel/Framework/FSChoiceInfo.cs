/*
 * Marks a choice button with the position passed to ContinueFS.
 */
using UnityEngine;

namespace EvvaRel.Framework
{
	public class FSChoiceInfo : MonoBehaviour 
	{
		public int position;
	}
}
