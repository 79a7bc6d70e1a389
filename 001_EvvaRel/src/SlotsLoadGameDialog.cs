/*
 * Closes through the base dialog with false, then asks the global event manager to recheck its
 * suppressed queue.
 */
using UnityEngine;


public class SlotsLoadGameDialog : LoadGameDialog
{	
	public override void OnClose(BaseButton button)
	{
		base.OnClose(false);
		GlobalEventManager.GetInstance().CheckSupressQueue();
	}
}
