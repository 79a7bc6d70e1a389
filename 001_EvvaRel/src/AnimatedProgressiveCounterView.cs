/*
 * Plays a winner announcement on a progressive counter when a jackpot win event matches the newest
 * recorded win for this counter's data. Initialize subscribes to the static
 * JackpotDataWrapper.NewJackpotWinner event and OnDestroy removes the handler. The handler checks
 * the event against progressiveData, and Animate then starts coAnimate. The coroutine resolves a
 * display name through the Facebook manager, then turns SpinningObject through a timed sequence
 * that swaps the counter text for the winner text and picture and back again. The playingAnim flag
 * makes runs play one at a time, so a second win waits until the first finishes.
 */
using System;
using System.Collections;
using System.Diagnostics;
using DorveRo.Network.Models;
using DorveRo.Social;
using UnityEngine;
using DorveRo.MyVegas.Mobile.Meta.Progressive;
using DorveRo.MyVegas.Mobile.Meta.Social.Controllers;

class AnimatedProgressiveCounterView : ProgressiveCounterView
{
    [SerializeField]
    private ProgressiveWinner RemoteWinner;
    [SerializeField]
    private GameObject WinnerElement;
    [SerializeField]
    private GameObject WinnerDataElement;
    [SerializeField]
    private GameObject SpinningObject;
    [SerializeField]
    private tk2dTextMesh textObject;
    
    bool playingAnim = false;
    
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The event is static, so without this removal it would keep holding a reference to this
        // destroyed view.
        JackpotDataWrapper.NewJackpotWinner -= OnNewJackpotWinner;
    }
    
    public override void Initialize(JackpotDataWrapper dataModel)
    {                        
        base.Initialize(dataModel);

        JackpotDataWrapper.NewJackpotWinner += OnNewJackpotWinner;
    }

    public void OnNewJackpotWinner(GameJackpotWinEvent newWinnerData)
    {
        // Only WinEvents[0] is compared, and the event must match both its id and its amount (the
        // amount truncated to long), otherwise nothing plays. With no recorded wins the event is
        // ignored.
        if(progressiveData.WinEvents.Count > 0)
        {
            bool checkID = newWinnerData.FacebookId == progressiveData.WinEvents[0].AppScopeID;
            bool checkAmount = (long)newWinnerData.AmountWon == progressiveData.WinEvents[0].AmountWon;

            if(checkID && checkAmount)
            {
                Animate( newWinnerData.FacebookId,(long)newWinnerData.AmountWon);
            }
        }
    }

    public void Animate(string facebookId, long Amount)
    {
        StartCoroutine(coAnimate(facebookId,Amount));
    }

    public IEnumerator coAnimate(string facebookId, long Amount)
    {

        // Later runs poll every 0.5 s while a run is playing, so overlapping wins play one after
        // another instead of together.
        while(playingAnim)
        {
            yield return new WaitForSeconds(0.5f);
        }

     
        playingAnim = true;


        RemoteWinner.SetupWinner(facebookId,Amount);

        bool nameCallbackFinished      = false;

        string amountWon = NumberFormatter.FormatNumber(Amount, NumberFormatter.FORMATTING.SHORT, 2);

        // Stays "Guest" when the id is empty, is not numeric, or the lookup never calls back.
        string userName  = "Guest";

        ProfilePicController ctrl = WinnerDataElement.GetComponentInChildren<ProfilePicController>();        
                
        if( ctrl != null)
        {
            ctrl.ShowDefaultUserImage();
            ctrl.unloadImage();
        }

        if( !String.IsNullOrEmpty( facebookId))
        {
            long fbIdLong;

            // A non-numeric id logs an error and is marked finished, so the wait loop below cannot
            // stall on it.
            if(Int64.TryParse(facebookId, out fbIdLong))
            {
                Singleton<IFacebookManager, FacebookManager>.Instance.GetFacebookUser(fbIdLong, (IFacebookUser user) =>
                {
                    nameCallbackFinished = true;
                    userName = user.Name.FirstNameLastInitial(12).ToUpper();
                });
                // A lookup made while logged out never calls back.
                nameCallbackFinished |= !Singleton<IFacebookManager, FacebookManager>.Instance.IsLoggedIn;
            }
            else
            {
                Trace.TraceError("Couldn't parse long from facebook id: " + facebookId + " please check that the data is correct");
                nameCallbackFinished = true;
            }
        }
                
        WinnerDataElement.SetActive(true);
        WinnerDataElement.SetActive(false);
    
        // Set only when the picture is already loaded at the moment the name arrives; a picture
        // that loads later is not applied in this run.
        bool didLoadImage   = false;

        // Waits each frame until the name callback has run. The loop ends as soon as the name
        // arrives, whether or not the image has loaded.
        if( !String.IsNullOrEmpty( facebookId)){
            bool shouldContinue = false;
    
            while(!shouldContinue)
            {
                if(nameCallbackFinished)
                {
                    if(ctrl != null && ctrl.isImageLoaded())
                    {
                        didLoadImage = true;
                        shouldContinue = true;
                    }
                    else if ( ctrl == null)
                    {
                        shouldContinue = true;                    
                    }
                    else
                        shouldContinue = true;
                }

                yield return new WaitForEndOfFrame();
            }
        }

        // The winner text is written only when WinnerDataElement itself carries a tk2dTextMesh.
        // The whole string is uppercased, so "won" shows as "WON".
        if(WinnerDataElement.GetComponent<tk2dTextMesh>() != null)
        {
            tk2dTextMeshUtils.SetText( WinnerDataElement.GetComponent<tk2dTextMesh>(), ( userName + " won " + amountWon).ToUpper());
        }
               
        WinnerElement.SetActive(false);
        // The turn takes 1.2 s but only 1.05 s is waited, so the winner data is swapped in while
        // the rotation is still easing out.
        GoTween tweenTwo = SpinningObject.transform.localEularAnglesTo(1.2f, new Vector3(360,0,0), true);
        tweenTwo.easeType =  GoEaseType.BackOut;    


        yield return new WaitForSeconds(1.05f);
        textObject.gameObject.SetActive(false);
        WinnerDataElement.SetActive(true);

        // The picture is applied only for a real id whose image was ready when the name arrived.
        if(didLoadImage && ctrl != null && !String.IsNullOrEmpty( facebookId))
        {
            ctrl.applyImage();
        }

        yield return new WaitForSeconds(2.5f);
        
        WinnerElement.SetActive(true);
        GoTween tweenOne = SpinningObject.transform.localEularAnglesTo(0.6f, new Vector3(180,0,0), true);
        tweenOne.easeType =  GoEaseType.BackOut;    
        yield return new WaitForSeconds(0.6f);
        yield return new WaitForSeconds(1.5f);
        textObject.gameObject.SetActive(false);
        WinnerDataElement.SetActive(true);
        GoTween tweenThree = SpinningObject.transform.localEularAnglesTo(0.6f, new Vector3(180,0,0), true);
        tweenThree.easeType =  GoEaseType.BackOut;    
        yield return new WaitForSeconds(0.6f);
               
        WinnerElement.SetActive(false);
        yield return new WaitForSeconds(2.5f);
        
        WinnerElement.SetActive(false);
        // The final -360 turn lasts 0.8 s but only 0.6 s is waited, so the counter text returns
        // before the turn settles.
        GoTween tweenFour = SpinningObject.transform.localEularAnglesTo(0.8f, new Vector3(-360,0,0), true);
        tweenFour.easeType =  GoEaseType.BackOut;    
        yield return new WaitForSeconds(0.6f);

        textObject.gameObject.SetActive(true);
        WinnerDataElement.SetActive(false);       

        yield return new WaitForSeconds(.4f);
        yield return new WaitForSeconds(1f);

        // From the end of the name wait to here the sequence takes 10.75 s (1.05 + 2.5 + 0.6 + 1.5
        // + 0.6 + 2.5 + 0.6 + 0.4 + 1). Only after this can a queued run start.
        playingAnim = false;
    }
}
