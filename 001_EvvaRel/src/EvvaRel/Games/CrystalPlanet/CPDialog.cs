/*
 * A dialog whose back-button override does nothing but return true.
 */
using EvvaRel.Games.CrystalPlanet;
using UnityEngine;

namespace EvvaRel.Games.CrystalPlanet
{
    public class CPDialog : Dialog
    {
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
