/*
 * When the button on the same object is pressed, the object plays two scale steps and is then
 * destroyed.
 */
using UnityEngine;
using System.Collections;


namespace EvvaRel.Games.Atw
{
	public class AtwHiddenItem : MonoBehaviour 
	{
		public BaseButton	button;
        
		
		// Use this for initialization
		private void Start () 
		{
            button = base.gameObject.GetComponent<BaseButton>();
            button.ButtonDownEvent += 
                (BaseButton bt) => { StartCoroutine(BounceAndDie()); };
		}

		/// <summary>
		/// Each scale step gets a 0.3 second wait, so the object is destroyed about 0.6 seconds
		/// after the press.
		/// </summary>
		private IEnumerator BounceAndDie () 
		{
            base.transform.scaleTo(.3f, .6f);
            yield return new WaitForSeconds(.3f);
            base.transform.scaleTo(.3f, 1.4f);
		    yield return new WaitForSeconds(.3f);
            Destroy(base.gameObject);
		}
	}
}
