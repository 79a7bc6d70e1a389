/*
 * Fills in a winner row from a Facebook id and an amount, finding its parts by the child names
 * ProfilePicture, PrizeAmount and Name. With an id, it loads the picture, shows a placeholder name
 * and asks the Facebook manager for the user, whose name arrives later through
 * SetFacebookUserInfo. With no id, it shows the default image and the name Guest.
 */
using DorveRo.MyVegas.Mobile.Meta.Social.Controllers;
using DorveRo.Social;
using UnityEngine;

public class ProgressiveWinner : MonoBehaviour
{
    /// <summary>
    /// Looked up again on every SetupWinner call.
    /// </summary>
    protected ProfilePicController winnerPortrait;

    /// <summary>
    /// Given a FBId, Amount, this will set the Winners Profile
    /// Pic, Name, and the Amount Won
    /// </summary>
    /// <param name="FBId"></param>
    /// <param name="amount"></param>
    public void SetupWinner(string FBId, long amount)
    {
        winnerPortrait = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "ProfilePicture").
            GetComponent<ProfilePicController>();

        var amountText = GameObjectUtils.GetChildGameObjectByName(
        this.gameObject, "PrizeAmount").GetComponent<tk2dTextMesh>();

        tk2dTextMeshUtils.SetText(amountText, NumberFormatter.FormatNumber(amount, NumberFormatter.FORMATTING.COMMAS_ONLY));
        // Stored before the checks, so it holds the raw id even when that id is empty or cannot be
        // parsed.
        WinnerFBId = FBId;

        if (FBId != null && FBId != string.Empty)
        {
            winnerPortrait.SetFacebookFriendInfo(FBId);
            SetName("Loading...");

            long tempFBId;
            // The user lookup needs an id that parses as a long; otherwise only an error is traced
            // and the placeholder name stays.
            if (long.TryParse(WinnerFBId, out tempFBId))
            {
                Singleton<IFacebookManager, FacebookManager>.Instance.GetFacebookUser(tempFBId, SetFacebookUserInfo);
            }
            else
            {
                System.Diagnostics.Trace.TraceError("Couldn't parse facebookID value properly with value: " +
                WinnerFBId + " please check data is valid");
            }
        }
        else
        {
            winnerPortrait.ShowDefaultUserImage();
            SetName("Guest");
        }
    }

    /// <summary>
    /// Call on elements that are part of award celebration,
    /// will set the Name or Guest
    /// </summary>
    /// <param name="name"></param>
    public void SetName(string name)
    {
        GameObject textNameObj = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Name");
        if (textNameObj != null)
        {
            tk2dTextMesh tmTextMesh = textNameObj.GetComponent<tk2dTextMesh>();
            if (tmTextMesh != null)
            {
                tk2dTextMeshUtils.SetText(tmTextMesh, name);
            }
        }
    }

    public void SetFacebookUserInfo(IFacebookUser user)
    {
        // Unity reports a destroyed component as equal to null, so a reply that arrives after the
        // row is gone is ignored.
        if (this != null)
        {
            SetName(Util.FirstNameLastInitial(user.Name, 15));
        }
    }

    public string WinnerFBId;
}
