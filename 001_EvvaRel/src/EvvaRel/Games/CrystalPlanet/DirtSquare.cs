/*
 * Drives one tile of a dig bonus grid. It shows one of twelve child wall sprites, tinted with the
 * planet colour and chosen from four side flags. The tile forwards taps to a callback only while
 * Active is set, and it can reveal a coal or crystal prize. The prize coroutines load prefabs from
 * the game's asset bundle, place a greyed image on the tile, show an award label on a copy and
 * hand that copy to a fly script. Initialize must run first, because every other method uses the
 * child objects, button and colour it stores. At game over the tile picks a random prize image.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.CrystalPlanet
{
    /// <summary>
    /// Each member after Initialize reads fields that Initialize assigns. The GameObject also needs
    /// a BoxCollider, which DisableButton, ActivateButton and TurnOffAll fetch on every call.
    /// </summary>
    public class DirtSquare : MonoBehaviour
    {
        /// <summary>
        /// Added to this GameObject by Initialize. MakeButtonActive subscribes to its
        /// ButtonPressedEvent and MakeButtonInactive unsubscribes from it.
        /// </summary>
        BaseButton buttonRef;
        /// <summary>
        /// Every branch of SetWallSprite passes this colour to ChangeSquareTo.
        /// </summary>
        Color PlanetColor;
        GameObject Center;
        GameObject TopRight;
        GameObject TopLeft;
        GameObject TopCenter;
        GameObject CenterRight;
        GameObject CenterLeft;
        GameObject BottomRight;
        GameObject BottomLeft;
        GameObject BottomCenter;
        GameObject LeftRight;
        GameObject Left;
        GameObject Right;
        /// <summary>
        /// tmp and pickMe form the highlight that MakeButtonActive shows. pickMe is the child of
        /// tmp named after the planet ID, so planetId 3 finds "tmp/3".
        /// </summary>
        GameObject tmp;
        GameObject pickMe;
        /// <summary>
        /// Holds only the most recent prize image made by FoundCoal, FoundCrystal or
        /// coGameOverReveal, since each call overwrites it, so TurnOffCrystals removes just that
        /// last image.
        /// </summary>
        GameObject CrystalImage;
        /// <summary>
        /// FoundCoal and FoundCrystal move this to local z 0.25, while both prize images go to 0.5.
        /// </summary>
        public GameObject Pickable;
        /// <summary>
        /// The burst effect prefab loaded by FoundCoal or FoundCrystal. It is handed to the fly
        /// script and not instantiated here.
        /// </summary>
        GameObject itemBurst;

        int PlanetID;

        /// <summary>
        /// A multicast delegate that Initialize adds to with +=. Calling Initialize twice would
        /// make each accepted tap run the handler twice.
        /// </summary>
        Action<DirtSquare> OnClicked;

        /// <summary>
        /// SetWallSprite reads these four flags and ResetWallReferences clears them. They must be
        /// set before SetWallSprite for the shape to match.
        /// </summary>
        public bool North;
        public bool South;
        public bool East;
        public bool West;
        /// <summary>
        /// Gate checked by OnButtonClicked. While it is false, presses still reach the tile but
        /// stop before OnClicked.
        /// </summary>
        public bool Active;
        public bool DugInto;
        public bool IsWall;

        /// <summary>
        /// Thirteen shapes map onto twelve child sprites, because TopBottom shares the Left sprite.
        /// </summary>
        public enum DirtSquareType
        {
            Center,
            TopRight,
            TopLeft,
            TopCenter,
            CenterRight,
            CenterLeft,
            BottomRight,
            BottomLeft,
            BottomCenter,
            TopBottom,
            LeftRight,
            Left,
            Right
        }

        /// <summary>
        /// Every child looked up here must exist under this transform, including "tmp/&lt;planetId&gt;".
        /// A missing child makes .gameObject throw. The collider starts disabled, so the tile
        /// ignores taps until ActivateButton enables it.
        /// </summary>
        public void Initialize(Action<DirtSquare> onClicked, Color color, int planetId)
        {
            buttonRef = this.gameObject.AddComponent<BaseButton>();
            OnClicked += onClicked;
            PlanetColor = color;
            PlanetID = planetId;
            Center = transform.Find("Center").gameObject;
            TopRight = transform.Find("TopRight").gameObject;
            TopCenter = transform.Find("TopCenter").gameObject;
            TopLeft = transform.Find("TopLeft").gameObject;
            CenterRight = transform.Find("CenterRight").gameObject;
            CenterLeft = transform.Find("CenterLeft").gameObject;
            BottomRight = transform.Find("BottomRight").gameObject;
            BottomLeft = transform.Find("BottomLeft").gameObject;
            BottomCenter = transform.Find("BottomCenter").gameObject;
            LeftRight = transform.Find("LeftRight").gameObject;
            Left = transform.Find("Left").gameObject;
            Right = transform.Find("Right").gameObject;
            tmp = transform.Find("tmp").gameObject;
            pickMe = transform.Find("tmp/" + PlanetID).gameObject;
            Pickable = transform.Find("Pickable").gameObject;
            DisableButton();
        }

        public void MakeButtonActive()
        {
            // Each call adds another subscription, so two calls with no MakeButtonInactive between
            // them run OnButtonClicked twice per press. The collider is untouched, so taps arrive
            // only after ActivateButton.
            buttonRef.ButtonPressedEvent += OnButtonClicked;
            tmp.GetComponent<tk2dSprite>().color = Color.yellow;
            tmp.SetActive(true);
            pickMe.SetActive(true);
        }

        public void MakeButtonInactive()
        {
            // Removes one subscription and hides tmp. pickMe sits under tmp, so it disappears too,
            // although its own active flag stays true.
            buttonRef.ButtonPressedEvent -= OnButtonClicked;
            tmp.SetActive(false);
        }

        public void OnButtonClicked(BaseButton baseButton)
        {
            if (Active)
            {
                // The BaseButton argument is ignored. The tile passes itself so the handler can
                // tell which square was tapped.
                OnClicked(this);
            }
        }

        public void ResetWallReferences()
        {
            // Only the flags are cleared. The visible shape stays until SetWallSprite or
            // ChangeSquareTo runs again.
            North = false;
            South = false;
            East = false;
            West = false;
        }

        /// <summary>
        /// Picks the wall sprite from which sides are set. Order matters: the four-, three- and
        /// two-side cases must be tested before the fewer-side ones, or a broader match would be
        /// shadowed. For example, North and East with South and West clear gives BottomLeft. North
        /// alone, South alone, East alone and no flags all fall through to Left, and North with
        /// South (TopBottom, which has no sprite of its own) shows Left as well.
        /// </summary>
        public void SetWallSprite()
        {
            if (North 
                && South 
                && East
                && West){
                    ChangeSquareTo(DirtSquareType.Center, PlanetColor);
                }
                else if (South 
                && East
                && West)
                {
                    // South, East and West with North clear gives TopCenter. This test runs only
                    // after the four-side test fails, so exactly one side is missing here.
                    ChangeSquareTo(DirtSquareType.TopCenter, PlanetColor);
                }
                else
                if (North 
                && East
                && West)
                {
                    ChangeSquareTo(DirtSquareType.BottomCenter, PlanetColor);
                }
                else
                if (North 
                && South
                && West)
                {
                    ChangeSquareTo(DirtSquareType.CenterRight, PlanetColor);
                }
                else
                if (North 
                && South
                && East)
                {
                    ChangeSquareTo(DirtSquareType.CenterLeft, PlanetColor);
                }
                else
                if (North 
                && South)
                {
                    // TopBottom has no sprite of its own; ChangeSquareTo shows Left for it.
                    ChangeSquareTo(DirtSquareType.TopBottom, PlanetColor);
                }
                else
                if (North 
                && East)
                {
                    ChangeSquareTo(DirtSquareType.BottomLeft, PlanetColor);
                }
                else
                if (North 
                && West)
                {
                    ChangeSquareTo(DirtSquareType.BottomRight, PlanetColor);
                }
                else
                if (South 
                && East)
                {
                    ChangeSquareTo(DirtSquareType.TopLeft, PlanetColor);
                }
                else
                if (South 
                && West)
                {
                    ChangeSquareTo(DirtSquareType.TopRight, PlanetColor);
                }
                else
                if (East 
                && West)
                {
                    ChangeSquareTo(DirtSquareType.LeftRight, PlanetColor);
                }
                else
                if (West)
                {
                    // Every pair that includes West is matched above, so this branch is reached
                    // only when West is the only flag set.
                    ChangeSquareTo(DirtSquareType.Right, PlanetColor);
                }
                else
                {
                    ChangeSquareTo(DirtSquareType.Left, PlanetColor);
                }
                
            

        }

        public void DisableButton(){
            // Only the collider is switched off. Event subscriptions and the visible shape stay as
            // they are.
            gameObject.GetComponent<BoxCollider>().enabled = false;
        }

        public void ActivateButton(){
            // TurnOffAll disables the collider itself, so enabling must come after it. In the
            // reverse order the tile would stay untappable.
            TurnOffAll();
            gameObject.GetComponent<BoxCollider>().enabled = true;
        }

        public void TurnOffAll(){
            Center.SetActive(false);
            TopRight.SetActive(false);
            TopCenter.SetActive(false);
            TopLeft.SetActive(false);
            CenterRight.SetActive(false);
            CenterLeft.SetActive(false);
            BottomRight.SetActive(false);
            BottomLeft.SetActive(false);
            BottomCenter.SetActive(false);
            LeftRight.SetActive(false);
            Left.SetActive(false);
            Right.SetActive(false);
            // Because this disables the collider as well, ChangeSquareTo and SetWallSprite leave
            // the tile untappable until ActivateButton runs.
            gameObject.GetComponent<BoxCollider>().enabled = false;
        }

        /// <summary>
        /// Shows exactly one shape tinted with color. TopBottom, which has no sprite of its own,
        /// shows Left.
        /// </summary>
        public void ChangeSquareTo(DirtSquareType target, Color color)
        {
            // Clearing first means at most one shape stays visible. A value outside the enum
            // matches no case and leaves every shape hidden.
            TurnOffAll();
            switch (target)
            {
                case DirtSquareType.BottomCenter:
                    BottomCenter.GetComponent<tk2dSprite>().color = color;
                    BottomCenter.SetActive(true);
                    break;
                case DirtSquareType.Center:
                    Center.GetComponent<tk2dSprite>().color = color;
                    Center.SetActive(true);
                    break;
                case DirtSquareType.TopRight:
                    TopRight.GetComponent<tk2dSprite>().color = color;
                    TopRight.SetActive(true);
                    break;
                case DirtSquareType.TopCenter:
                    TopCenter.GetComponent<tk2dSprite>().color = color;
                    TopCenter.SetActive(true);
                    break;
                case DirtSquareType.TopLeft:
                    TopLeft.GetComponent<tk2dSprite>().color = color;
                    TopLeft.SetActive(true);
                    break;
                case DirtSquareType.CenterRight:
                    CenterRight.GetComponent<tk2dSprite>().color = color;
                    CenterRight.SetActive(true);
                    break;
                case DirtSquareType.CenterLeft:
                    CenterLeft.GetComponent<tk2dSprite>().color = color;
                    CenterLeft.SetActive(true);
                    break;
                case DirtSquareType.BottomRight:
                    BottomRight.GetComponent<tk2dSprite>().color = color;
                    BottomRight.SetActive(true);
                    break;
                case DirtSquareType.BottomLeft:
                    BottomLeft.GetComponent<tk2dSprite>().color = color;
                    BottomLeft.SetActive(true);
                    break;
                case DirtSquareType.LeftRight:
                    LeftRight.GetComponent<tk2dSprite>().color = color;
                    LeftRight.SetActive(true);
                    break;
                case DirtSquareType.TopBottom:
                case DirtSquareType.Left:
                    Left.GetComponent<tk2dSprite>().color = color;
                    Left.SetActive(true);
                    break;
                case DirtSquareType.Right:
                    Right.GetComponent<tk2dSprite>().color = color;
                    Right.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// Meant to be yielded on. It loads the coal prefab and burst, places an image and a flying
        /// copy, waits 2 s, plays the win sound, shows the chip award, starts the flight and waits
        /// 1.5 s. That adds up to 3.5 s beyond load time.
        /// </summary>
        public IEnumerator FoundCoal(long chips, NinePointAnchor viewAnchors, Vector3 dooberTarget, Action checkGameOver)
        {
            // Each yield waits for its bundle load. The callback sets CrystalImage, and the steps
            // after the second load rely on it already being assigned.
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
                             ConfigManager.Config.GetBundleForGame("CrystalPlanet"),
                             "prefabs/DigBonus/Coal",
                             (prefab) =>
                             {
                                 CrystalImage = viewAnchors.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(0f, 0f, 0f));
                                 
                             },
                             false, false, false, true);
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
                ConfigManager.Config.GetBundleForGame("CrystalPlanet"),
                "prefabs/FX/CoalBurst",
                (efx) =>
                {
                    itemBurst = efx;
                },
                false, false, false, true);

            transform.Find("Pickable").localPosition = new Vector3(0f, 0f, 0.25f);

            CrystalImage.transform.parent = this.gameObject.transform;
            CrystalImage.transform.localPosition = new Vector3(0f, 0f, 0.5f);
            // doober is a separate instance cloned from CrystalImage as it stands now.
            // CrystalImage stays on the tile and is dimmed below, while doober is the one that
            // flies.
            GameObject doober = viewAnchors.InstantiateAndAnchorPrefab(CrystalImage, NinePointAnchor.Location.MiddleCenter, new Vector3(0f, 0f, 0f));

            doober.transform.parent = this.gameObject.transform;
            doober.transform.localPosition = new Vector3(0f, 0f, 0.5f);

            yield return new WaitForSeconds(2f);
            SoundManager.GetInstance().PlaySoundEffect(
                ConfigManager.Config.GetBundleForGame("CrystalPlanet"),
                SoundList.crystal_planet_SuperBonusWin,
                1f, 0f, false, true,
                null);

            Transform text = doober.transform.Find("COALFOUND");
            text.gameObject.SetActive(true);
            // The Num text under the doober's COALFOUND child gets the formatted chip count.
            // Commit rebuilds the tk2d mesh so the new text appears.
            text.Find("Num").GetComponent<tk2dTextMesh>().text = NumberFormatter.FormatNumber(chips, NumberFormatter.FORMATTING.SHORT, 2) + " CHIPS AWARDED";
            text.Find("Num").GetComponent<tk2dTextMesh>().Commit();

            doober.transform.Find("CoalGlow").gameObject.SetActive(true);
            // Dims the image left on the tile to 0.45 on red, green and blue.
            CrystalImage.GetComponent<tk2dSprite>().color = new Color(0.45f, 0.45f, 0.45f);

            CPBonusGameDooberFlyScript dooberFlyScript = doober.AddComponent<CPBonusGameDooberFlyScript>();
            // Vector3.back is (0, 0, -1), so a target of (100, 50, 0) becomes (100, 50, -10).
            // checkGameOver is passed on to the fly script, not called here.
            dooberFlyScript.InitParams(dooberTarget + (Vector3.back * 10), null, itemBurst, checkGameOver);
            yield return new WaitForSeconds(1.5f);

        }
        /// <summary>
        /// Runs the same sequence as FoundCoal, but the prefab is named by Crystal: "Crystal3"
        /// loads prefabs/DigBonus/Crystal3. It uses the CrystalBurst effect and shows a free spin
        /// count.
        /// </summary>
        public IEnumerator FoundCrystal(int freeSpins, NinePointAnchor viewAnchors, Vector3 dooberTarget, Action checkGameOver, string Crystal)
        {
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
                             ConfigManager.Config.GetBundleForGame("CrystalPlanet"),
                             "prefabs/DigBonus/" + Crystal,
                             (prefab) =>
                             {
                                 CrystalImage = viewAnchors.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(0f, 0f, 0f));
                             },
                             false, false, false, true);
            // Renamed after loading and before doober is cloned from it.
            CrystalImage.name = "Crystal";

            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
                             ConfigManager.Config.GetBundleForGame("CrystalPlanet"),
                             "prefabs/FX/CrystalBurst",
                             (efx) =>
                             {
                                 itemBurst = efx;
                             },
                             false, false, false, true);

            transform.Find("Pickable").localPosition = new Vector3(0f, 0f, 0.25f);

            CrystalImage.transform.parent = this.gameObject.transform;
            CrystalImage.transform.localPosition = new Vector3(0f, 0f, 0.5f);
            GameObject doober = viewAnchors.InstantiateAndAnchorPrefab(CrystalImage, NinePointAnchor.Location.MiddleCenter, new Vector3(0f, 0f, 0f));

            doober.transform.parent = this.gameObject.transform;
            doober.transform.localPosition = new Vector3(0f, 0f, 0.5f);

            yield return new WaitForSeconds(2f);

            SoundManager.GetInstance().PlaySoundEffect(
                ConfigManager.Config.GetBundleForGame("CrystalPlanet"),
                SoundList.crystal_planet_SuperBonusWin,
                1f, 0f, false, true,
                null);

            // The crystal prefab is searched through the same COALFOUND child as coal, so it must
            // contain that child and also a CrystalGlow child.
            Transform text = doober.transform.Find("COALFOUND");
            text.gameObject.SetActive(true);
            // Plain integer text, so 5 shows "5 FREE SPINS AWARDED".
            text.Find("Num").GetComponent<tk2dTextMesh>().text = freeSpins + " FREE SPINS AWARDED";
            text.Find("Num").GetComponent<tk2dTextMesh>().Commit();

            doober.transform.Find("CrystalGlow").gameObject.SetActive(true);
            CrystalImage.GetComponent<tk2dSprite>().color = new Color(0.45f, 0.45f, 0.45f);

            CPBonusGameDooberFlyScript dooberFlyScript = doober.AddComponent<CPBonusGameDooberFlyScript>();
            dooberFlyScript.InitParams(dooberTarget + (Vector3.back * 10), null, itemBurst, checkGameOver);
            yield return new WaitForSeconds(1.5f);

        }
        public void GameOverReveal()
        {
            // Runs on this component, so Unity stops the reveal if the tile's GameObject is
            // deactivated or destroyed before the load finishes.
            StartCoroutine(coGameOverReveal());
        }

        IEnumerator coGameOverReveal()
        {
            string Crystal = "Coal";
            // Range with int bounds excludes the top, giving 0 to 99. The branches split those 100
            // values: 96-99 Crystal6 (4), 89-95 Crystal5 (7), 81-88 Crystal4 (8), 71-80 Crystal3
            // (10), 61-70 Crystal2 (10), 46-60 Crystal1 (15), 0-45 Coal (46). For example, 90
            // gives Crystal5.
            int Rand = UnityEngine.Random.Range(0,100);
            if (Rand > 95)
            {
                Crystal = "Crystal6";
            }
            else if (Rand > 88)
            {
                Crystal = "Crystal5";
            }
            else if (Rand > 80)
            {
                Crystal = "Crystal4";
            }
            else if (Rand > 70)
            {
                Crystal = "Crystal3";
            }
            else if (Rand > 60)
            {
                Crystal = "Crystal2";
            }
            else if(Rand > 45)
            {
                Crystal = "Crystal1";
            }else
            {
                Crystal = "Coal";
            }
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
                                 ConfigManager.Config.GetBundleForGame("CrystalPlanet"),
                                 "prefabs/DigBonus/" + Crystal,
                                 (prefab) =>
                                 {
                                     // Unlike the Found methods, this image is not anchored,
                                     // dimmed or flown. It is only parented to the tile at its
                                     // local origin.
                                     CrystalImage = UnityEngine.Object.Instantiate(prefab);
                                     CrystalImage.transform.parent = this.transform;
                                     CrystalImage.transform.localPosition = new Vector3(0f, 0f, 0f);
                                 },false, false, false, true);
        }
        public void TurnOffCrystals()
        {
            // Destroys only the image last stored in CrystalImage. Doober copies and images from
            // earlier calls are left in place.
            Destroy(CrystalImage);
        }

    }
}
