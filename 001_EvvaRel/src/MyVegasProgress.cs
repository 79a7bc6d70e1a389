/*
 * Shows the player's progress dialog: Awake resolves text meshes, the profile picture and the
 * hidden content group by path under this object. Start hides the content behind an animated
 * loading label and requests the strip state from the server. Once the state arrives, it is fed to
 * the player progress manager, the content is revealed, the label animation stops, and the star
 * tallies and highest challenge are filled in. The Facebook name and picture are filled in
 * independently when a current user exists.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Meta.Social.Controllers;
using DorveRo.Social;
using DorveRo.Network.DtoExtensions.Strip;

public class MyVegasProgress : Dialog {

  const string playerNamePath = "Body/PlayerName";
  const string challengePath = "Body/Hidden/DynamicChallengeText";
  const string bronzeTextPath = "Body/Hidden/StarText/BronzeStarTallyText";
  const string silverTextPath = "Body/Hidden/StarText/SilverStarTallyText";
  const string goldTextPath = "Body/Hidden/StarText/GoldStarTallyText";
  const string hiddenObjectPath = "Body/Hidden";
  const string loadingTextPath = "Body/LoadingText";
  const string profilePicPath = "Body/ProfilePicture";

  tk2dTextMesh playerName;
  tk2dTextMesh challenge;
  tk2dTextMesh bronzeTallyText;
  tk2dTextMesh silverTallyText;
  tk2dTextMesh goldTallyText;

  ProfilePicController profilePic;

  GameObject thisGO;
  GameObject HiddenObject;
  tk2dTextMesh LoadingText;
  string transformName;

  protected override void Awake() {
    base.Awake();
    transformName = transform.name;
    thisGO = gameObject;
    playerName = GameObjectUtils.GetComponentInHierarchy<tk2dTextMesh>(thisGO, transformName, playerNamePath);
    challenge = GameObjectUtils.GetComponentInHierarchy<tk2dTextMesh>(thisGO, transformName, challengePath);
    bronzeTallyText = GameObjectUtils.GetComponentInHierarchy<tk2dTextMesh>(thisGO, transformName, bronzeTextPath);
    silverTallyText = GameObjectUtils.GetComponentInHierarchy<tk2dTextMesh>(thisGO, transformName, silverTextPath);
    goldTallyText = GameObjectUtils.GetComponentInHierarchy<tk2dTextMesh>(thisGO, transformName, goldTextPath);
    profilePic = GameObjectUtils.GetComponentInHierarchy<ProfilePicController>(thisGO, transformName, profilePicPath);

    HiddenObject = GameObjectUtils.GetObjectInHierarchy(thisGO, transformName, hiddenObjectPath);
    LoadingText = GameObjectUtils.GetComponentInHierarchy<tk2dTextMesh>(thisGO, transformName, loadingTextPath);
  }

  protected override void Start() {
    base.Start();

    //hide our UI items until the state has been updated.
    if(HiddenObject != null) {
      HiddenObject.SetActive(false);
    }

    if(LoadingText != null) {
      LoadingText.gameObject.SetActive(true);
    }

    // Started by name so the success callback can stop it with StopCoroutine using the same name.
    StartCoroutine("LoadingTextUpdate");

    DotNetMobileServer.GetInstance().Strip_GetState((state) => {
      PlayerProgressManager.GetInstance().ProcessNewStripState(state);

      if(HiddenObject != null) {
        HiddenObject.SetActive(true);
      }

      if(LoadingText != null) {
        LoadingText.gameObject.SetActive(false);
      }

      StartCoroutine(SetChallengeTotals());

      StopCoroutine("LoadingTextUpdate");
    }, () => {
      // On failure only an error is traced; the content stays hidden and the loading label keeps
      // animating.
      System.Diagnostics.Trace.TraceError("Failure getting strip state");
    }, true);

    //get our fb player info
    if(FacebookManager.Instance.CurrentUser != null) {
      profilePic.SetPlayerFacebookInfo(FacebookManager.Instance.CurrentUser, PlayerProgressManager.GetInstance().currentLevel);
      // The name is fitted within a 780 by 150 box.
      tk2dTextMeshUtils.SetTextInBounds(playerName, FacebookManager.Instance.CurrentUser.Name, new Vector2(780, 150));
    }
  }

  public IEnumerator SetChallengeTotals() {
    // Waits one frame before reading the totals from the progress manager.
    yield return null;

    int bronzeTotal = 0;
    int silverTotal = 0;
    int goldTotal = 0;
    PlayerProgressManager.GetInstance().GetStarsCompleted(out bronzeTotal, out silverTotal, out goldTotal);

    tk2dTextMeshUtils.SetText(bronzeTallyText, bronzeTotal.ToString());
    tk2dTextMeshUtils.SetText(silverTallyText, silverTotal.ToString());
    tk2dTextMeshUtils.SetText(goldTallyText, goldTotal.ToString());

    var challengeData = PlayerProgressManager.GetInstance().GetHighestChallenge();
    if (challengeData != null) {
      string challengeString = string.Empty;

      // Challenge id 0 shows a fixed unlock message instead of a challenge name; with no highest
      // challenge the text is left unchanged.
      if(challengeData.ChallengeId == 0) {
        challengeString = "UNLOCKING THE STRIP!";
      }
      else {
        challengeString = challengeData.GetFullChallengeName();
      }

      tk2dTextMeshUtils.SetText(challenge, challengeString);
    }

    
  }

  public IEnumerator LoadingTextUpdate() {
    float numSeconds = 0f;

    int currentTotalDots = 0;

    while(true) {
      numSeconds += Time.unscaledDeltaTime;
      // Whole elapsed seconds modulo 3 give 0 to 2 dots: at 4.5 seconds, 4 % 3 is 1, so the label
      // reads "Loading.". Unscaled time keeps the animation running when the time scale is
      // changed.
      int totalDots = (int)numSeconds % 3;

      // Text is only rewritten when the dot count changes; since the count starts at 0, the label
      // keeps its initial text for the first second.
      if(totalDots != currentTotalDots) {
        string currentLoadingString = "Loading";

        for(int i = 0; i < totalDots; i++) {
          currentLoadingString += ".";
        }

        tk2dTextMeshUtils.SetText(LoadingText, currentLoadingString);
        currentTotalDots = totalDots;
      }

      yield return null;
    }
  }
}
