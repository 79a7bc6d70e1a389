/*
 * Game-over dialog whose back button, when the close button is available, ends the game on the
 * current sub view and dismisses itself; it always reports the press as handled.
 */
using UnityEngine;

namespace EvvaRel.Games.VALRALIN 
{
	public class VALRALINGameOverDialog : Dialog
	{
		protected override bool OnBackButtonPressed()
		{
			if (closeButtonAvailable == true)
			{
                Transform holder = ScreenUtils.GetSubview();
                holder.GetComponent<ValralinSlotsSubView>().GameOver();														
                DialogManager.GetInstance().DismissDialog();
			}
            return true;
		}
	}

}
