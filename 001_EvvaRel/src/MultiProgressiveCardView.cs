/*
 * Passes each jackpot data model to the counter view at the same index. Null models and models
 * beyond the number of views are skipped, and with no assigned view array it logs an error and
 * does nothing.
 */
using System.Collections.Generic;
using DorveRo.Network.Models;
using DorveRo.MyVegas.Mobile.Meta.Progressive;
using UnityEngine;
using System.Diagnostics;
using System.Collections;

public class MultiProgressiveCardView : MonoBehaviour
{
	[SerializeField]
	private ProgressiveCounterView[] ProgressiveCounterViews;

	public void Initialize(IList<JackpotDataWrapper> dataModel)
    {
        if(ProgressiveCounterViews == null)
        {
            Trace.TraceError("Unable to initialize multi level progressive card view, unassigned progressive counters");
            return;
        }
        // For example, three models and two views initialize views 0 and 1 only.
        for(int x = 0; x < dataModel.Count; x++) 
        {
            if(dataModel[x] != null && x < ProgressiveCounterViews.Length)
            {
                ProgressiveCounterViews[x].Initialize(dataModel[x]);                
            }
        }
    }
}
