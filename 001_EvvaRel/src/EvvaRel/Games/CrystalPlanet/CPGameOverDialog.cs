/*
 * Handles Back on the game-over dialog: if the close button is available it calls the subview's
 * GameOver and dismisses the dialog. It returns true in both cases.
 */
using EvvaRel.Framework;
using UnityEngine;
namespace EvvaRel.Games.CrystalPlanet
{
    public class CPGameOverDialog : Dialog
    {
        protected override bool OnBackButtonPressed()
        {
            if(closeButtonAvailable)
            {
                Transform subView = ScreenUtils.GetSubview();
                subView.GetComponent<CrystalPlanetSlotsSubView>().GameOver();
                DialogManager.GetInstance().DismissDialog();
            }

            return true;
        }
    }
}
