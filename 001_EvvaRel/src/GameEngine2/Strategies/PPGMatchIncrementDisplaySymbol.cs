using UnityEngine;
using System.Collections;
namespace GameEngine2.Strategies
{
  /// <summary>
  /// Progressive Pick Game Match increment display symbol
  /// </summary>
  public class PPGMatchIncrementDisplaySymbol : APPGMatchIncrementDisplaySymbol
  {
    protected Transform startingParent;

    #region Getters & Setters

    public Transform StartingParent { get { return startingParent; } set { startingParent = value;}}

    #endregion Getters & Setters

    #region AGE2Strategy overrides

    /// <summary>
    /// Derived classes implement to provide specific initialization processing
    /// </summary>
    protected override void DoInit()
    {
      base.DoInit ();    

      // Read after base.DoInit so the base setup runs first. The captured parent is what
      // ResetRevealParent later restores.
      startingParent = MatchDisplaySymbolObject.transform.parent;
    }

    /// <summary>
    /// Reset this instance
    /// </summary>
    /// <returns>The reset.</returns>
    public override IEnumerator Reset()
    {
      // Reparents before the base reset runs, so that reset works on the symbol under its original
      // parent.
      ResetRevealParent ();

      yield return StartCoroutine (base.Reset ());
    }

    /// <summary>
    /// Resets the reveal parent.
    /// </summary>
    public override void ResetRevealParent()
    {
      MatchDisplaySymbolObject.transform.SetParent(startingParent);      
    }

    /// <summary>
    /// Sets the reveal parent.
    /// </summary>
    /// <param name="newParent">New parent</param>
    public override void SetRevealParent(Transform newParent)
    {
      // With worldPositionStays false the local transform values are kept, and zeroing
      // localPosition then centres the symbol on the new parent.
      MatchDisplaySymbolObject.transform.SetParent (newParent, false);
      MatchDisplaySymbolObject.transform.localPosition = Vector3.zero;
    }

    #endregion AGE2Strategy overrides
  } // PPGMatchIncrementDisplaySymbol
}// GameEngine2.Strategies
