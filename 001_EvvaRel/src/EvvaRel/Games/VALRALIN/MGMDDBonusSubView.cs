/*
 * Runs a three-rail tap-rhythm bonus round. It loads the round's prefabs, song audio and note data
 * from the game bundle, plays the song while a TapTapNotes controller sends notes down the rails,
 * grades each tap by how near its note was to a target point, and reports the score ratio to the
 * server when the song ends. PrepareView builds everything through BuildGameView, whose loads run
 * in a fixed order because later steps read SongLevel, SongName and the button objects set by
 * earlier ones. After the view appears, a chain of dialogs passes control from EnterPopUp through
 * an optional sound prompt to BeginGame, with each dialog button naming the next method of this
 * class. CheckForEndOfSong closes the round, records stars from the server reply and shows the
 * completion dialog, whose button leads to TransitionOut.
 */
using EvvaRel.Framework;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using DorveRo.Network.Models.Games.VALRALIN;
using EvvaRel.Audio;

namespace EvvaRel.Games.VALRALIN
{
    public class MGMDDBonusSubView : SubViewController
    {
        /// <summary>
        /// Rail value a tap is measured against in CalculateScore; a tapped note whose value is
        /// close to 0.845 earns the top grade.
        /// </summary>
        private const float PERFECT_TAP_POINT = 0.845f;
        /// <summary>
        /// Base points for the three hit grades; CalculateScore multiplies the chosen one by the
        /// score meter's current Multiplier, and a miss scores nothing.
        /// </summary>
        private const int SCORE_LEVEL_1 = 200;
        private const int SCORE_LEVEL_2 = 350;
        private const int SCORE_LEVEL_3 = 500;

        /// <summary>
        /// Indexed by the effect grade chosen in CalculateScore: entry 0 is the miss effect and is
        /// used as is, while entries 1 to 3 end in an underscore so CreateTapEffect can append the
        /// song level.
        /// </summary>
        static private string[] FX_PATHS = { "Prefabs/BonusGame/FX/MissEffect", "Prefabs/BonusGame/FX/OkEffect_", "Prefabs/BonusGame/FX/GoodEffect_", "Prefabs/BonusGame/FX/AwesomeEffect_" };
        /// <summary>
        /// Dialog prefab for both the tutorial and the completion popups, with the song level
        /// appended, e.g. level 2 gives LevelComplete_2.
        /// </summary>
        private const string LEVEL_COMPLETE_PATH = "Prefabs/BonusGame/LevelComplete_";
        private const string WELCOME_BACK_PATH = "Prefabs/BonusGame/WelcomeBackDialog";
        private const string ARROWS_PATH = "Prefabs/BonusGame/TutorialArrows";
        private const string BONUS_GAME_PREFAB_PATH = "Prefabs/BonusGame/DDBonus";
        private const string MESSAGE_PREFAB_PATH = "Prefabs/BonusGame/RollsMsg";
        private const string LEVEL_TEXT_PREFAB_PATH = "Prefabs/BonusGame/LevelTxt";
        /// <summary>
        /// The asterisk here is replaced by SongName at load time, and the asterisk in the audio
        /// path below is replaced by SongLevel.
        /// </summary>
        private const string SONG_TEXT_ASSET_PATH = "Prefabs/BonusGame/*.bytes";
        private const string SONG_LEVEL_PATH = "Prefabs/BonusGame/AudioSource_*";
        private const string SONG_METER_PREFAB_PATH = "Prefabs/BonusGame/ScoreMeter";
        private const string MESSAGE_QUALITY_PREFAB = "Prefabs/Effects/Message_*";

        private string SongName = string.Empty;
        /// <summary>
        /// Read from the game's MetaData in SetBonusState and read again after the server reply;
        /// its SongID picks the level.
        /// </summary>
        private SongBonusState SongBonusState;

        /// <summary>
        /// Song index 0, 1 or 2, taken from SongBonusState.SongID; it picks the button shapes, max
        /// score, song name, prefab suffixes and tutorial text.
        /// </summary>
        public int SongLevel;

        /// <summary>
        /// Keeps the ReadTaps loop running; it is cleared only in the server reply handler.
        /// </summary>
        private bool IsPlaying = true;

        private Camera BonusCamera;

        private GameObject BG;
        private GameObject ScoreTxt;
        private GameObject LevelTxt;
        private GameObject Button0;
        private GameObject Button1;
        private GameObject Button2;
        private GameObject Note;

        private GameObject AudioSong;

        private GameObject TheScoreMeter;

        private TextAsset SongBytes;

        /// <summary>
        /// The rail objects Path0, Path1 and Path2 in that order, so a list index equals the rail
        /// number passed to RemoveNote and MissedNoteCallback.
        /// </summary>
        private List<GameObject> Paths;
        /// <summary>
        /// After the server reply this refers to the shared star list held by VALRALINGameData,
        /// with one entry per level played; GameCompletePopUp reads it.
        /// </summary>
        private List<int> VALRALINStarsLocal;

        /// <summary>
        /// Created in BuildGameView as a child object; it shoots the notes and supplies the rail
        /// values that RemoveNote hands to CalculateScore.
        /// </summary>
        private TapTapNotes TapTapController;
        private Ray ray;

        /// <summary>
        /// Takes grades 0 to 3 through UpdateMeter; its Multiplier scales every hit.
        /// </summary>
        private VALRALINScoreMeter ScoreMeterData;

        /// <summary>
        /// Score that counts as a full result; CheckForEndOfSong divides Score by it.
        /// </summary>
        private int MaxScore;

        public AudioSource Level_0;
        public AudioSource Level_1;
        public AudioSource Level_2;

        /// <summary>
        /// Running total of tap points; misses add nothing.
        /// </summary>
        private int Score;

        /// <summary>
        /// Set when the player declines sound; BeginSong then starts the song with value 0 instead
        /// of 1.
        /// </summary>
        private bool muteSong = false;

        #region Override Basegame
        /// <summary>
        /// Must run before BuildGameView, because getCurrentSongLevel reads SongID from this state.
        /// </summary>
        protected void SetBonusState()
        {
            SongBonusState = ((MetaData)GameManager.GetInstance().GetMetaData()).SongBonusState;
        }

        public string GameName()
        {
            return "Valralin";
        }

        public string Bundle
        {
            get
            {
                return ConfigManager.Config.GetBundleForGame(GameName());
            }
        }

        /// <summary>
        /// Adds the shared main bundle and this game's own bundle to the base set.
        /// </summary>
        public override List<string> GetBundleDependencies()
        {
            List<string> dependencies = base.GetBundleDependencies();
            dependencies.AddRange(new List<string> { "main",
                ConfigManager.Config.GetBundleForGame(GameName())});
            return dependencies;
        }

        /// <summary>
        /// Returns true only for the header bar, chips, loyalty and level items; every other HUD
        /// item type gets false.
        /// </summary>
        public override bool IsMainViewHUDItemVisible(MainViewHUDItem.Type type)
        {
            switch (type)
            {
                case MainViewHUDItem.Type.HEADERBAR:
                case MainViewHUDItem.Type.CHIPS:
                case MainViewHUDItem.Type.LOYALTY:
                case MainViewHUDItem.Type.LEVEL:
                    return true;
                default:
                    return false;
            }
        }

        public override IEnumerator PrepareView()
        {
            SetBonusState();

            // Created before the build because SetUpView adds the three rails to this list while
            // BuildGameView runs.
            Paths = new List<GameObject>();


            yield return StartCoroutine(BuildGameView());

            // The base preparation runs only after every asset of the round has loaded.
            yield return StartCoroutine(base.Base_ViewController_PrepareView());
        }

        public override void OnViewWillAppear()
        {
            EventManager.OnLockView(true);
            EventManager.OnSuppressPopup(true);
        }

        public override void OnViewDidAppear()
        {
            base.OnViewDidAppear();
            // Starts the dialog chain; nothing in the round begins until the player dismisses the
            // tutorial.
            EnterPopUp();
        }

        public override IEnumerator PlayOpeningAnimation()
        {
            // Not awaited, so the HUD items come in while the base opening animation plays.
            StartCoroutine(ShowSubViewHUDItems());
            yield return StartCoroutine(base.Base_SubViewController_PlayOpeningAnimation());
        }
        #endregion


        /// <summary>
        /// Shows a Intro Popup so the player can set pace and properly play the game
        /// </summary>
        protected void EnterPopUp()
        {

            // Reuses the level-complete prefab for the tutorial; the callback hides its results
            // section and retitles it.
            string dialogPrefab = LEVEL_COMPLETE_PATH + SongLevel;

            Action<Dialog> onDialogCreated = delegate (Dialog dialog)
            {

                dialog.gameObject.transform.Find("Body/InnerTextBackground/LevelComplete").gameObject.SetActive(false);
                dialog.closeButtonAvailable = false;
                dialog.SetTitle(false, "TUTORIAL");

                // The shape word matches the button symbols switched on by getCurrentSongLevel:
                // triangle for level 0 and any other value, circle for 1, star for 2.
                string shape = "TRIANGLE";
                if (SongLevel == 1)
                {
                    shape = "CIRCLE";
                }
                if (SongLevel == 2)
                {
                    shape = "STAR";
                }

                dialog.SetMessage(false, "TIME YOUR\nTAPS ON THE\n" + shape + "\nSYMBOLS", null, 26, false, 0.4f);

                dialog.transform.Find("Body/NP-messageText").position += new Vector3(0, 400, 0);

                // Dismissing the tutorial sends the button to this GameObject under the name
                // CheckSoundThenClosePopUp, which decides whether the sound prompt is needed
                // before BeginGame.
                dialog.cancelButton.GetComponent<ScalingButton>().targetObject = gameObject;
                dialog.cancelButton.GetComponent<ScalingButton>().messageName = "CheckSoundThenClosePopUp";
                dialog.cancelButton.GetComponent<ScalingButton>().ClearButtonPressedEvent();
            };

            DialogManager.GetInstance().ShowDialogInAssetBundle(Bundle, dialogPrefab, onDialogCreated);

        }

        /// <summary>
        /// Shows a Outro Popup to let the player know that they completed the game
        /// </summary>

        public void GameCompletePopUp()
        {

            string dialogPrefab = LEVEL_COMPLETE_PATH + SongLevel;

            Action<Dialog> onDialogCreated = delegate (Dialog dialog)
            {
                for (var i = 0; i < VALRALINStarsLocal.Count; i++)
                {
                    // Star list entry i fills the dialog's Level i row: children 1 to n are
                    // switched on, so an entry of 2 shows stars 1 and 2.
                    var userStars = dialog.transform.Find("Body/InnerTextBackground/LevelComplete/Level" + i);
                    for (var j = 1; j <= VALRALINStarsLocal[i]; j++)
                    {
                        userStars.transform.Find(j.ToString()).gameObject.SetActive(true);

                    }
                    // default half star if no stars earned (getting the free spins anyway)
                    if (VALRALINStarsLocal[i] == 0)
                    {
                        userStars.transform.Find("half").gameObject.SetActive(true);
                    }

                    // last level entry: show the free spins
                    if (i == (VALRALINStarsLocal.Count - 1))
                    {
                        userStars.Find("text").gameObject.SetActive(true);

                        // total free spins in VALRALIN award
                        var totalFreeSpins = ((State)GameManager.GetInstance().GetMetaData().GetState("SlotsState")).FreeSpinState[0].OriginalTotalFreeSpins.Sum();
                        // The total comes from the first FreeSpinState of the slots state, summed
                        // over its OriginalTotalFreeSpins.
                        userStars.Find("text").Find("spins").GetComponent<tk2dTextMesh>().text = totalFreeSpins.ToString();

                        userStars.Find("text").Find("spins").GetComponent<tk2dTextMesh>().Commit();
                    }

                }
                dialog.closeButtonAvailable = false;
                dialog.cancelButton.GetComponent<ScalingButton>().targetObject = gameObject;
                // The completion button leads to coClosePopUpAndTransitionOut, the void wrapper
                // that starts the exit coroutine.
                dialog.cancelButton.GetComponent<ScalingButton>().messageName = "coClosePopUpAndTransitionOut";
                dialog.cancelButton.GetComponent<ScalingButton>().ClearButtonPressedEvent();
            };

            SoundManager.GetInstance().PlaySoundEffect(Bundle, SoundList.valralin_messageOnCelebrate);

            DialogManager.GetInstance().ShowDialogInAssetBundle(Bundle, dialogPrefab, onDialogCreated);
        }

        /// <summary>
        /// Shows a Popup asking the user if they want the music/sound on for the bonus game
        /// </summary>

        public void CheckSoundPopUp()
        {
            String dialogPrefab = WELCOME_BACK_PATH;

            Action<Dialog> onDialogCreated = delegate (Dialog dialog)
            {
                // Shows the dialog body for the current level, e.g. Body/Level1 for the circle
                // song.
                dialog.transform.Find("Body/Level" + SongLevel).gameObject.SetActive(true);
                dialog.closeButtonAvailable = false;
                dialog.okButton.SetActive(true);

                // With OK now shown, the cancel button is shifted 300 units right, and both its
                // text and its shadow text are relabeled NO.
                dialog.cancelButton.transform.position += new Vector3(300, 0, 0);

                dialog.cancelButton.GetComponent<ScalingButton>().targetObject = gameObject;
                dialog.okButton.GetComponent<ScalingButton>().targetObject = gameObject;

                dialog.cancelButton.transform.Find("Text").GetComponent<tk2dTextMesh>().text = "NO";
                dialog.cancelButton.transform.Find("Text").GetComponent<tk2dTextMesh>().Commit();

                dialog.cancelButton.transform.Find("Text/shadow").GetComponent<tk2dTextMesh>().text = "NO";
                dialog.cancelButton.transform.Find("Text/shadow").GetComponent<tk2dTextMesh>().Commit();

                // NO mutes the round through ClosePopUp and OK turns sound on through ToggleSound;
                // both paths end in BeginGame.
                dialog.cancelButton.GetComponent<ScalingButton>().messageName = "ClosePopUp";
                dialog.okButton.GetComponent<ScalingButton>().messageName = "ToggleSound";

                dialog.cancelButton.GetComponent<ScalingButton>().ClearButtonPressedEvent();
            };

            DialogManager.GetInstance().ShowDialogInAssetBundle(Bundle, dialogPrefab, onDialogCreated);
        }

        /// <summary>
        /// Check to see if the user has sound on, if not show popup
        /// </summary>

        public void CheckSoundThenClosePopUp()
        {
            // The tutorial dialog is dismissed first in both branches, so the sound prompt opens
            // on its own.
            DialogManager.GetInstance().DismissDialog();
            if (!SoundManager.GetInstance().IsSoundEnabled())
            {
                CheckSoundPopUp();
            }
            else
            {
                BeginGame();
            }
        }

        /// <summary>
        /// Toggles the sound and begins the game
        /// </summary>

        public void ToggleSound()
        {
            // Reached only from the sound prompt, which appears only when sound is off, so this
            // toggle turns sound on and the song plays at value 1.
            SoundManager.GetInstance().ToggleSound();
            muteSong = false;
            BeginGame();
        }

        /// <summary>
        /// Closes out the popup and begins the game
        /// </summary>

        public void ClosePopUp()
        {
            DialogManager.GetInstance().DismissDialog();
            // The player declined sound: the song still starts, so the round keeps its length, but
            // with value 0.
            muteSong = true;
            BeginGame();
        }

        /// <summary>
        /// Begins the game
        /// </summary>

        public void BeginGame()
        {
            // BeginGame does not wait on this coroutine, so its three-second pause holds nothing
            // else back.
            StartCoroutine(TurnOnTutorialArrows());

            // BeginSong rewinds and starts the AudioSource that ShootNotes is then given, and it
            // starts the end-of-song watch.
            BeginSong(SongLevel);
            StartCoroutine(TapTapController.ShootNotes(AudioSong.GetComponent<AudioSource>(), Note, SongLevel, transform));
            // UpdateMeter(1) is the same call CalculateScore makes for a grade 1 hit.
            StartCoroutine(ScoreMeterData.UpdateMeter(1));

            // Tap reading runs every frame until IsPlaying is cleared or the coroutines are
            // stopped at the end of the song.
            StartCoroutine(ReadTaps());
        }

        /// <summary>
        /// Shows the tutorial arrows on the first level, then waits a few seconds
        /// </summary>
        private IEnumerator TurnOnTutorialArrows()
        {
            // Arrows are shown only for the first song, level 0.
            if (SongLevel == 0)
            {
                AssetBundleManager.AssetLoadedCallback<GameObject> assetCallback = delegate (GameObject prefab)
                {
                    viewAnchors.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(0, 300, 0));
                };

                yield return AssetBundleManager.GetAssetFromBundle(Bundle, ARROWS_PATH, assetCallback);
            }
            yield return new WaitForSeconds(3);
        }

        /// <summary>
        /// Checks if the song is at the end or not
        /// </summary>
        /// <returns></returns>
        private IEnumerator CheckForEndOfSong()
        {
            AudioSource currentAudio = AudioSong.GetComponent<AudioSource>();
            if (currentAudio.clip != null)
            {
                // Waits frame by frame until the clip stops playing or the AudioSource is
                // destroyed; with no clip the round ends at once.
                while (currentAudio != null && currentAudio.isPlaying)
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            // Stops the note controller's own coroutines and every coroutine this view started,
            // including ReadTaps and the note and meter coroutines from BeginGame; this coroutine
            // has no later yield, so the code below still runs.
            TapTapController.StopAllCoroutines();
            StopAllCoroutines();

            float score = Score;
            float maxScore = MaxScore;
            // Ratio of Score to MaxScore, clamped to 1: 45000 of 60000 sends 0.75, and 70000 of
            // 60000 sends 1. For an unknown level MaxScore is 1, so any points at all send 1.
            float scoreToBeSent = score / maxScore;

            if (scoreToBeSent > 1)
            {
                scoreToBeSent = 1;
            }

            Action<SongGameCompleteResponseDTO> songComplete = delegate(SongGameCompleteResponseDTO response)
            {
                (GameManager.GetInstance().GetMetaData() as MetaData).SlotsState.ApplySongBonusCompletion(response);
                
                var valralinGameData = VALRALINGameData.Instance;
                // Level 0 is the first song of a run, so the star list starts over there.
                if (SongLevel == 0)
                {
                    valralinGameData.ResetStars();
                }
                
                
                // A zero-star result is appended straight to the shared list, which is created if
                // needed, while a nonzero result goes through AddStar; in both cases
                // VALRALINStarsLocal ends up referring to VALRALINStars.
                if(response.StarEarned == 0)
                {
                    if(valralinGameData.VALRALINStars == null)
                    {
                        valralinGameData.VALRALINStars = new List<int>();
                    }
                    VALRALINStarsLocal = valralinGameData.VALRALINStars;
                    VALRALINStarsLocal.Add(response.StarEarned);
                }else
                {
                    valralinGameData.AddStar(response.StarEarned);
                    VALRALINStarsLocal = valralinGameData.VALRALINStars;
                }


                StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
                GameManager.GetInstance().SetLastBonusGameWinnings(1000L);
                // Read again after ApplySongBonusCompletion has handled the reply.
                SongBonusState = ((MetaData)GameManager.GetInstance().GetMetaData()).SongBonusState;
                GameCompletePopUp();
                IsPlaying = false;
            };

            // Sends the clamped ratio; the reply handler above carries out the rest of the round's
            // close.
            DotNetMobileServer.GetInstance().VALRALIN_SongGameComplete(scoreToBeSent, songComplete, () => { });
        }

        /// <summary>
        /// Void entry point for the completion dialog's button, which names this method; it starts
        /// ClosePopUpAndTransitionOut as a coroutine.
        /// </summary>
        public void coClosePopUpAndTransitionOut()
        {
            StartCoroutine(ClosePopUpAndTransitionOut());
        }

        public IEnumerator ClosePopUpAndTransitionOut()
        {
            DialogManager.GetInstance().DismissDialog();
            TransitionOut();

            yield return new WaitForSeconds(1);
        }

        /// <summary>
        /// Build up the game view with the necessary buildup components
        /// </summary>

        protected virtual IEnumerator BuildGameView()
        {
            // Create the Dejay Bonus objects
            AssetBundleManager.AssetLoadedCallback<GameObject> assetsReady = delegate (GameObject prefab)
            {
                SetUpView(prefab);
            };

            // Must finish first, because SetUpView fills BG, the buttons, Note and the rails that
            // getCurrentSongLevel and SetupPaths use.
            yield return AssetBundleManager.GetAssetFromBundle(Bundle, BONUS_GAME_PREFAB_PATH, assetsReady);

            GameObject tmpGameObject = new GameObject("TapTapController");
            tmpGameObject.transform.parent = transform;
            tmpGameObject.AddComponent<TapTapNotes>();
            // The note controller lives on its own child object of this view.
            TapTapController = tmpGameObject.GetComponent<TapTapNotes>();

            // Grab the song level
            getCurrentSongLevel();

            // Get the score text instance and store it to show how well the user is doing
            AssetBundleManager.AssetLoadedCallback<GameObject> scoreReady = delegate(GameObject prefab)
            {
                SetUpScoreText(prefab);
            };
            yield return AssetBundleManager.GetAssetFromBundle(Bundle, MESSAGE_PREFAB_PATH, scoreReady);

            // Instantiate the level text so we can show where the user is at
            AssetBundleManager.AssetLoadedCallback<GameObject> levelTextReady = delegate(GameObject prefab)
            {
                  SetUpLevelText(prefab);
            };
            // SetUpLevelText switches on the child named for SongLevel, so this load must follow
            // getCurrentSongLevel.
            yield return AssetBundleManager.GetAssetFromBundle(Bundle, LEVEL_TEXT_PREFAB_PATH, levelTextReady);

            // Grab the song text

            string songPath = SONG_TEXT_ASSET_PATH.Replace("*", SongName);
            AssetBundleManager.AssetLoadedCallback<TextAsset> textReady = delegate(TextAsset text)
            {
                SetUpSongBytes(text);
            };
            // The path is built from the SongName set by getCurrentSongLevel, e.g. level 1 loads
            // Prefabs/BonusGame/Toxic.bytes; for an unknown level SongName stays empty.
            yield return AssetBundleManager.GetAssetFromBundle(Bundle, songPath, textReady);

            // Instantiate the song level prefab itself to show the specific song that's playing
            string songLevelPath = SONG_LEVEL_PATH.Replace("*", SongLevel.ToString());
            AssetBundleManager.AssetLoadedCallback<GameObject> songReady = delegate(GameObject prefab)
            {
                SetUpSongPrefab(prefab);
            };
            // Level 2 loads Prefabs/BonusGame/AudioSource_2; its instance holds the AudioSource
            // that BeginSong plays.
            yield return AssetBundleManager.GetAssetFromBundle(Bundle, songLevelPath, songReady);


            // Get the Song Meter and child the taptap controller to the meter
            AssetBundleManager.AssetLoadedCallback<GameObject> meterReady = delegate(GameObject prefab)
            {
                SetUpSongMeter(prefab);
            };
            yield return AssetBundleManager.GetAssetFromBundle(Bundle, SONG_METER_PREFAB_PATH, meterReady);

            // The meter wrapper needs TheScoreMeter, which is set by the load just above.
            ScoreMeterData = new VALRALINScoreMeter();
            ScoreMeterData.Setup(TheScoreMeter);

            // Setup the logic controller with all the necessary references to run and play the bonus game
            TapTapController.SetupPaths(Paths, MissedNoteCallback, SongBytes);
        }

        /// <summary>
        /// The next SetUpX functions are all callback functions when the Instantiate/GetComponent operations are called, it separates the timing between when something is loaded and
        /// when it needs to be shown
        /// </summary>
        private void SetUpView(GameObject prefab)
        {
            // Anchored at middle center, 300 units up; the camera inside it is the one ReadTaps
            // casts touch rays from.
            BG = viewAnchors.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(0, 300, 0));
            BonusCamera = BG.transform.Find("BonusCamera").GetComponent<Camera>();
            BonusCamera.gameObject.SetActive(true);

            Button0 = BG.transform.Find("Button_0").gameObject;
            Button1 = BG.transform.Find("Button_1").gameObject;
            Button2 = BG.transform.Find("Button_2").gameObject;

            Note = BG.transform.Find("Note").gameObject;

            // Rails are added in order 0 to 2, so a list index equals the rail number.
            Paths.Add(BG.transform.Find("Path0").gameObject);
            Paths.Add(BG.transform.Find("Path1").gameObject);
            Paths.Add(BG.transform.Find("Path2").gameObject);
        }

        private void SetUpScoreText(GameObject prefab)
        {
            ScoreTxt = viewAnchors.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleLeft, new Vector3(300, -250, 0));
        }

        private void SetUpLevelText(GameObject prefab)
        {
            LevelTxt = viewAnchors.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.UpperRight, new Vector3(-500, -300, 0));
            // The level text prefab holds one child per level named 0, 1 and 2; only the current
            // one is switched on.
            LevelTxt.transform.Find(SongLevel.ToString()).gameObject.SetActive(true);
        }

        private void SetUpSongBytes(TextAsset textAsset)
        {
            SongBytes = textAsset;
        }

        private void SetUpSongPrefab(GameObject prefab)
        {
            AudioSong = viewAnchors.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, Vector3.zero);
        }

        private void SetUpSongMeter(GameObject prefab)
        {
            TheScoreMeter = viewAnchors.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleRight, new Vector3(300, 0, 0));
        }

        private IEnumerator DebugTimeSamples(AudioSource target)
        {
            while (true)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Gets the current song level, and shows the appropriate butons with the appropriate background effects
        /// </summary>

        public void getCurrentSongLevel()
        {
            // Relies on SetUpView having run, since every case reaches into BG, the buttons and
            // Note.
            SongLevel = SongBonusState.SongID;

            // Each case switches on the shape child of all three buttons and of the note, sets
            // MaxScore and SongName, and enables that level's background effects.
            switch (SongLevel)
            {
                // Triangle Song ILoveRock
                case 0:
                    Button0.transform.Find("Triangle").gameObject.SetActive(true);
                    Button1.transform.Find("Triangle").gameObject.SetActive(true);
                    Button2.transform.Find("Triangle").gameObject.SetActive(true);
                    Note.transform.Find("Triangle").gameObject.SetActive(true);
                    MaxScore = 60000;
                    SongName = "ILoveRock";

                    BG.transform.Find("BonusGameEffectsLevel_0").gameObject.SetActive(true);
                    break;
                // Circle Song Toxic
                case 1:
                    Button0.transform.Find("Circle").gameObject.SetActive(true);
                    Button1.transform.Find("Circle").gameObject.SetActive(true);
                    Button2.transform.Find("Circle").gameObject.SetActive(true);
                    Note.transform.Find("Circle").gameObject.SetActive(true);
                    MaxScore = 100000;
                    SongName = "Toxic";

                    BG.transform.Find("BonusGameEffectsLevel_1").gameObject.SetActive(true);
                    break;
                // Star Song WeGotTheBeat
                case 2:
                    Button0.transform.Find("Star").gameObject.SetActive(true);
                    Button1.transform.Find("Star").gameObject.SetActive(true);
                    Button2.transform.Find("Star").gameObject.SetActive(true);
                    Note.transform.Find("Star").gameObject.SetActive(true);
                    MaxScore = 100000;
                    SongName = "WeGotTheBeat";

                    BG.transform.Find("BonusGameEffectsLevel_2").gameObject.SetActive(true);
                    break;
                // Unknown level: no shape is shown, SongName stays empty, and MaxScore is 1 so the
                // end-of-song ratio stays finite.
                default:
                    Trace.TraceError("ERROR LOG: VALRALIN Level sent was not equal to 0, 1, or 2. VALRALIN Level = " + SongLevel);
                    MaxScore = 1;
                    break;
            }
        }

        /// <summary>
        /// Begins the song and starts the Check end of song method
        /// </summary>

        private void BeginSong(int level)
        {
            // Rewinds to the first sample before playing.
            AudioSong.GetComponent<AudioSource>().timeSamples = 0;
            // The value is 0 when the player declined sound and 1 otherwise; the clip is started
            // either way, and CheckForEndOfSong relies on that to end the round.
            SoundManager.GetInstance().ForcePlaySoundEffect(value: muteSong ? 0 : 1, target: AudioSong.GetComponent<AudioSource>());

            StartCoroutine(CheckForEndOfSong());
        }

        private IEnumerator TapText(Transform target, string quality)
        {
            GameObject fx = new GameObject();
            string messageQuality = MESSAGE_QUALITY_PREFAB.Replace("*", quality);

            AssetBundleManager.AssetLoadedCallback<GameObject> qualityReady = delegate (GameObject prefab)
            {
                fx = Instantiate(prefab);
                fx.transform.parent = target;
            };
            yield return AssetBundleManager.GetAssetFromBundle(Bundle, messageQuality, qualityReady);

            yield return new WaitForSeconds(0.5f);

            Destroy(fx);
        }

        /// <summary>
        /// Create a tap effect local to each button, shows what the user's score was
        /// </summary>
        private IEnumerator CreateTapEffect(int location, int effectSeverity)
        {
            // The grade picks the effect: severity 2 at level 1 gives
            // Prefabs/BonusGame/FX/GoodEffect_1, while severity 0 always loads the shared
            // MissEffect.
            string targetEffect = FX_PATHS[effectSeverity];
            GameObject fxPrefab = null;

            if (effectSeverity > 0)
            {
                targetEffect += SongLevel.ToString();
            }

            AssetBundleManager.AssetLoadedCallback<GameObject> assetReady = delegate(GameObject prefab)
            {
                fxPrefab = prefab;
            };

            yield return AssetBundleManager.GetAssetFromBundle(Bundle, targetEffect, assetReady);

            // Runs after the load yield, so fxPrefab holds whatever the callback stored.
            InstantiateFX(location, fxPrefab);
        }

        private void InstantiateFX(int location, GameObject prefab)
        {
            GameObject fx = Instantiate(prefab);
            // Rails 0 and 1 map to their own buttons; any other rail falls to Button2.
            if (location == 0)
            {
                fx.transform.parent = Button0.transform;
            }
            else if (location == 1)
            {
                fx.transform.parent = Button1.transform;
            }
            else
            {
                fx.transform.parent = Button2.transform;
            }

            // Set after parenting, so the effect sits at the button's centre.
            fx.transform.localPosition = new Vector3(0, 0, 0);
        }

        /// <summary>
        /// Passed to the note controller in SetupPaths; it grades a miss on that rail, which shows
        /// the miss effect and updates the meter with 0, and its zero result is dropped.
        /// </summary>
        public void MissedNoteCallback(int rail)
        {
            CalculateScore(0f, rail);
        }

        /// <summary>
        /// Reads user inputs and adds score if the user taps correctly
        /// </summary>
        /// <returns></returns>
        private IEnumerator ReadTaps()
        {
            RaycastHit hit = new RaycastHit();

            while (IsPlaying)
            {
                // Every touch in the frame is checked; only a touch in its Began phase whose ray
                // hits an object named Button_ counts, so a held finger does not score again.
                foreach (Touch touch in Input.touches)
                {
                    ray = BonusCamera.ScreenPointToRay(touch.position);

                    if (Physics.Raycast(ray, out hit, 100000) && touch.phase == TouchPhase.Began && hit.transform.name.Contains("Button_"))
                    {
                        // Add the score from each button based on the current note closest to the correct symbol
                        if (hit.transform.name.Contains("0"))
                        {
                            // The digit in the hit name picks the rail; the value RemoveNote
                            // returns for that rail is graded by CalculateScore and added to
                            // Score.
                            Score += CalculateScore(TapTapController.RemoveNote(0), 0);
                        }
                        if (hit.transform.name.Contains("1"))
                        {
                            Score += CalculateScore(TapTapController.RemoveNote(1), 1);
                        }
                        if (hit.transform.name.Contains("2"))
                        {
                            Score += CalculateScore(TapTapController.RemoveNote(2), 2);
                        }

                        // Show the score
                        ScoreTxt.transform.Find("RollNum").GetComponent<tk2dTextMesh>().text = NumberFormatter.FormatNumber(Score, NumberFormatter.FORMATTING.SHORT);
                        ScoreTxt.transform.Find("RollNum").GetComponent<tk2dTextMesh>().Commit();
                    }
                }

                // Waits one frame between scans.
                yield return null;
            }
        }

        /// <summary>
        /// Calculates the score for the specified rail from the user, how close they were to the specified symbol
        /// </summary>
        private int CalculateScore(float railValue, int targetRail)
        {
            // A rail value of exactly 0 is a miss: the miss effect, a meter update of 0 and no
            // points. MissedNoteCallback always takes this path.
            if (railValue == 0f)
            {
                StartCoroutine(CreateTapEffect(targetRail, 0));
                StartCoroutine(ScoreMeterData.UpdateMeter(0));
                return 0;
            }

            // Offset from the target point; the C# remainder keeps the sign, so values above 0.845
            // give negative offsets and values below it give positive ones.
            railValue = (PERFECT_TAP_POINT - railValue) % 1;

            // Worked cases: 0.80 gives 0.045, which is outside, so grade 1 for 200 times
            // Multiplier; 0.82 gives 0.025, grade 2 for 350; 0.83 gives 0.015, inside -0.03 to
            // 0.02, grade 3 for 500. On the other side, 0.878 gives -0.033, grade 2, and 0.9 gives
            // -0.055, grade 1.
            if (railValue > 0.03f || railValue < -0.035f)
            {
                StartCoroutine(CreateTapEffect(targetRail, 1));
                StartCoroutine(ScoreMeterData.UpdateMeter(1));
                return SCORE_LEVEL_1 * ScoreMeterData.Multiplier;
            }
            else if (railValue > 0.02f || railValue < -0.03f)
            {
                StartCoroutine(CreateTapEffect(targetRail, 2));
                StartCoroutine(ScoreMeterData.UpdateMeter(2));
                return SCORE_LEVEL_2 * ScoreMeterData.Multiplier;
            }
            else
            {
                StartCoroutine(CreateTapEffect(targetRail, 3));
                StartCoroutine(ScoreMeterData.UpdateMeter(3));
                return SCORE_LEVEL_3 * ScoreMeterData.Multiplier;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// Transitions out to the basegame
        /// </summary>
        protected void TransitionOut()
        {
            GameObject wildsPopup = new GameObject();
            wildsPopup.transform.parent = ViewManager.GetInstance().GetCurrentViewController().viewAnchors.middleCenter.transform;
            wildsPopup.transform.localPosition = Vector3.zero;

            StartCoroutine(EvvaRel.Framework.SlotsEffectsManager.GetInstance().coClearAllEffects());

            // Clears slot effects, then raises the transition back to Valralin with the
            // BONUSGAME_OUT type.
            EventManager.OnTransitionToGame("Valralin", null, ViewTransition.Type.BONUSGAME_OUT);
        }
    }
}
