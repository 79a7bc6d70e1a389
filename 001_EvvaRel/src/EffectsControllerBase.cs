/*
 * Collects effect objects and moves them under the subview. One coroutine pass later destroys them
 * all, and subclasses can extend that pass by overriding coClearEffects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EffectsControllerBase : MonoBehaviour 
{
    List<GameObject> objectClearList = new List<GameObject>(); //Be sure to clear everything on the list on destruction!

	public IEnumerator Base_EffectsControllerBase_coClearEffects()
    {
    	// Destruction starts one frame after the coroutine begins.
    	yield return null;
		if (objectClearList != null)
		{
			foreach (GameObject obj in objectClearList)
			{
				if (obj != null)
		        {
		            Destroy(obj);
		        }
	        }
	        // A fresh list drops the references to the destroyed objects, so later additions start
	        // from empty.
	        objectClearList = new List<GameObject>();
		}
    }
    

	public virtual IEnumerator coClearEffects()
    {
        yield return StartCoroutine(Base_EffectsControllerBase_coClearEffects());
    }

    public void AddObjToClearList(GameObject objToAdd)
    {
        if (objToAdd != null)
        {
            objectClearList.Add(objToAdd);
            objToAdd.transform.parent = ScreenUtils.GetSubview();
        }
    }
}
