/*
 * Button handlers for the Atw continue dialog: each finds the current subview's AtwSlotsSubView,
 * forwards the choice (continue, rewind, game over or share after game over) and then dismisses
 * the dialog.
 */
using UnityEngine;

namespace EvvaRel.Games.Atw
{
	public class ContinuePopUp : Dialog 
	{

    public void Continue() {
      Transform atwView = ScreenUtils.GetSubview ();
      // The subview responds before the dialog is dismissed, while the dialog is still on screen.
      atwView.GetComponent<AtwSlotsSubView> ().ContinueGame ();

      DialogManager.GetInstance ().DismissDialog ();
    }

    public void Rewind() {
      Transform atwView = ScreenUtils.GetSubview ();
      atwView.GetComponent<AtwSlotsSubView> ().RespondAfterRewind ();
      
      DialogManager.GetInstance ().DismissDialog ();
    }
    public void GameOver() {
      Transform atwView = ScreenUtils.GetSubview ();
      atwView.GetComponent<AtwSlotsSubView> ().RespondAfterGameOver ();
      
      DialogManager.GetInstance ().DismissDialog ();
    }
    public void Share() {
      Transform atwView = ScreenUtils.GetSubview ();
      atwView.GetComponent<AtwSlotsSubView> ().ShareRespondAfterGameOver ();
      
      DialogManager.GetInstance ().DismissDialog ();
    }

	}

}
