/*
 * Runs a dig bonus round. SetUpScene loads the background, idle prompt, score UI, the Hal digger
 * and a column of dirt layers from the CrystalPlanet bundle, copies the revealed (Priors) and
 * pending (Futures) prize entries, reorders the pending ones and starts the intro dialog.
 * BeginBonus must follow; it unpauses the round and enables the layer buttons. A click flows
 * through DirtSquareClicked, coDirtSquareClicked and DigGameAdvancingAnimations, which move Hal,
 * scroll the view, recycle the top layer once deep enough, reveal the front Futures entry and
 * re-enable squares beside dug ones. GamePaused is the shared gate against overlapping clicks, and
 * CheckGameOver finishes once Futures is empty.
 */
namespace EvvaRel.Games.CrystalPlanet{

using EvvaRel.Framework;
using DorveRo.Network.Models.Games.CrystalPlanet;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvvaRel.Audio;

public class CPBonusGameController : MonoBehaviour
{
    /// <summary>
    /// Vertical step between consecutive layers when they are first built; negative because each
    /// new layer sits lower, e.g. layers at y -820, -1100, -1380 and so on.
    /// </summary>
    private const int DISTANCE_BETWEEN_LAYERS = -280;
    /// <summary>
    /// Number of dirt layers built at setup; the recycling in DigGameAdvancingAnimations moves
    /// layers rather than adding them, so the count stays at this value.
    /// </summary>
    private const int AMOUNT_OF_LAYERS = 8;

    /// <summary>
    /// Gate for clicks: DirtSquareClicked starts no dig while this is true. It starts paused until
    /// BeginBonus, is set again by every dig and by MoveToPosition, and is cleared by BeginBonus or
    /// UnpauseGame.
    /// </summary>
    public bool GamePaused = true;
    /// <summary>
    /// True while no idle prompt has been shown since the last click; coKeepDigging shows
    /// KeepDigging only when it is set, and coDirtSquareClicked sets it back.
    /// </summary>
    public bool IdleFlag = true;
    /// <summary>
    /// Layers ordered top to bottom: a node's Previous is the layer above (north) and its Next the
    /// layer below (south).
    /// </summary>
    public LinkedList<DirtLayer> Layers;
    private GameObject KeepDigging;

    private Color PlanetInnerColor;
    private Color PlanetOuterColor;
    private int PlanetNum;
    private CPDigBonusUI BonusUI;

    /// <summary>
    /// Y offset for the next layer to build, starting at the first layer's position and lowered by
    /// DISTANCE_BETWEEN_LAYERS after each one; Hal is placed one step above its starting value.
    /// </summary>
    private int CumulativeDistance = -820;
    /// <summary>
    /// Passed to each layer as it is generated and flipped after each, so neighbouring layers get
    /// opposite values, including layers recycled later.
    /// </summary>
    private bool CheckerBoard = true;

    /// <summary>
    /// Layer Hal is digging in; it advances to its Next node when a square below is dug.
    /// </summary>
    private DirtLayer CurrentLayer;
    /// <summary>
    /// Squares the player may pick next; cleared at the start of each dig and rebuilt at its end
    /// from the dug squares of CurrentLayer.
    /// </summary>
    private List<DirtSquare> ClickableSquares;

    private Action CompletionHandler;
    private NinePointAnchor ViewAnchors;
    private CPBonusGameHal Hal;

    /// <summary>
    /// Handle to the running idle timer, so it can be stopped before a new one starts and at most
    /// one runs.
    /// </summary>
    private IEnumerator CoKeepDiggingRef;

    private CPDialogController DialogController;

    private System.Random Seed;

    private GameObject DirtLayers;
    private GameObject Background;

    /// <summary>
    /// Prize entries revealed before this session; used only to total the starting chips and free
    /// spins.
    /// </summary>
    private LinkedList<DigGameBonusDTO.PEntry> Priors;
    /// <summary>
    /// Prize entries still to reveal, consumed from the front one per dig; the round ends when this
    /// is empty.
    /// </summary>
    private LinkedList<DigGameBonusDTO.FEntry> Futures;
    /// <summary>
    /// Count of downward digs; 0 lets the first pick in the top layer dig straight down, and above
    /// 4 each further descent recycles the top layer.
    /// </summary>
    private int ShouldMove;

    /// <summary>
    /// Makes GameOverEvents run only once even if CheckGameOver is called again after the last
    /// prize.
    /// </summary>
    private bool GameOver;

    /// <summary>
    /// Must finish before BeginBonus is called, since BeginBonus reads Futures and Layers, which
    /// SetUpScene creates.
    /// </summary>
    public IEnumerator Initialize(NinePointAnchor viewAnchors, Action completionHandler, PlanetChosenStateDTO bonusGameData)
    {
        CompletionHandler = completionHandler;
        ViewAnchors = viewAnchors;
        yield return StartCoroutine(SetUpScene(AMOUNT_OF_LAYERS, bonusGameData));
    }

    public void BeginBonus()
    {
        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_digbonus_facetalk_MessageVanish);

        // With nothing left to reveal, e.g. a reloaded bonus whose prizes were all revealed
        // already, the round completes at once without unpausing.
        if (Futures.Count <= 0)
        {
            CompletionHandler.Invoke();
        }
        else
        {
            GamePaused = false;

            // Stopping any earlier timer first keeps a single idle countdown running.
            if (CoKeepDiggingRef != null)
            {
                StopCoroutine(CoKeepDiggingRef);
            }

            StartCoroutine(CoKeepDiggingRef = coKeepDigging());

            foreach (var layer in Layers)
            {
                layer.MakeButtonsActive();
            }
        }
    }

    /// <summary>
    /// Idle prompt: four seconds after starting it shows KeepDigging unless the prompt was already
    /// shown since the last click; DirtSquareClicked stops it and CheckGameOver restarts it.
    /// </summary>
    private IEnumerator coKeepDigging()
    {
        yield return new WaitForSeconds(4f);
        if (IdleFlag)
        {
            KeepDigging.SetActive(true);
            IdleFlag = false;
        }
    }

    public IEnumerator SetUpScene(int layerAmount, PlanetChosenStateDTO bonusGameData)
    {
        Layers = new LinkedList<DirtLayer>();
        Seed = new System.Random();
        // Only the first in-progress record is read; its entries go into new linked lists so they
        // can be reordered and removed here.
        Priors = new LinkedList<DigGameBonusDTO.PEntry>(bonusGameData.DigBonusInProgress[0].Priors);
        Futures = new LinkedList<DigGameBonusDTO.FEntry>(bonusGameData.DigBonusInProgress[0].Futures);
        // Sets the ground colours and planet number for IDs 1 to 5; any other ID leaves both
        // colours at the Color default and PlanetNum at 0.
        switch(bonusGameData.PlanetID){
              // BLUE PLANET
              case 1:
                PlanetInnerColor = new Color(0f, .7450980f, .9294118f, 1.0f);
                PlanetOuterColor = new Color(0f, .6470588f, 1.0f, 1.0f);
                PlanetNum = 1;
                break;

              // GREEN PLANET
              case 2:
                PlanetInnerColor = new Color(.5843137f, .8196079f, .1921569f, 1.0f);
                PlanetOuterColor = new Color(.3215686f, .8274510f, .7098039f, 1.0f);
                PlanetNum = 2;
                break;

              // PURPLE PLANET
              case 3:
                PlanetInnerColor = new Color(.6941177f, .5411765f, .8039216f, 1.0f);
                PlanetOuterColor = new Color(.8f, .4470588f, .5490196f, 1.0f);
                PlanetNum = 3;
                break;

              // ORANGE PLANET
              case 4:
                PlanetInnerColor = new Color(1.0f, .8117647f, .7647059f, 1.0f);
                PlanetOuterColor = new Color(.9333334f, .3294118f, .2117647f, 1.0f);
                PlanetNum = 4;
                break;

              // GOLD PLANET
              case 5:
                PlanetInnerColor = new Color(.9843137f, .8862745f, .0f, 1.0f);
                PlanetOuterColor = new Color(.7960784f, .9215686f, .0f, 1.0f);
                PlanetNum = 5;
                break;
        }

        // BACKGROUND ==========================================================================================
        //preload
        yield return AssetBundleManager.GetAssetFromBundle<GameObject>
        (
            ConfigManager.Config.GetBundleForGame("CrystalPlanet"),            // bundle name
            "prefabs/DigBonus/BG",                                              // Asset name

            delegate (GameObject prefab) {                                      // callback on asset load
                // Instantiate the gameObject
                Background = ViewAnchors.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.UpperCenter, new Vector3(-200, -260, 0));

                Background.transform.parent = transform;

                // Ground sprites take the inner colour so the background matches the dirt.
                Background.transform.Find("SpaceBackground/Ground0").GetComponent<tk2dSprite>().color = PlanetInnerColor;
                Background.transform.Find("SpaceBackground/Ground1").GetComponent<tk2dSprite>().color = PlanetInnerColor;
                Background.transform.Find("SpaceBackground/Ground2").GetComponent<tk2dSprite>().color = PlanetInnerColor;
            },
            false,  // no need to load local version
            false,
                false);

        // KEEP DIGGING ========================================================================================
        //preload
        yield return AssetBundleManager.GetAssetFromBundle<GameObject>
        (
            ConfigManager.Config.GetBundleForGame("CrystalPlanet"),            // bundle name
            "prefabs/DigBonus/KeepDigging",                                     // Asset name

            delegate (GameObject prefab) {                                      // callback on asset load
                KeepDigging = ViewAnchors.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.LowerCenter, new Vector3(0, -500, 0));
            },
            false,  // no need to load local version
            false,
                false);

        // BONUS UI ============================================================================================
        //preload
        yield return AssetBundleManager.GetAssetFromBundle<GameObject> (
            ConfigManager.Config.GetBundleForGame("CrystalPlanet"),            // bundle name
            "prefabs/DigBonus/CrystalPlanetDigBonusUI",                                            // Asset name

            delegate (GameObject prefab) {                                      // callback on asset load
                GameObject BonusUIParent = ViewAnchors.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.LowerCenter, new Vector3(-290, -780, -15));
                // BonusUI is assigned in this callback and BonusUI.Initialize below depends on it
                // having run.
                BonusUI = BonusUIParent.AddComponent<CPDigBonusUI>();
            },
            false,  // no need to load local version
            false,
                false);

        // PLAYER ==============================================================================================
        // Set up HAL
        // We need to count the chips and freespins we've won from a reloaded dig bonus
        long chips = 0;
        int freespins = 0;

        // Each prior counts as chips when it has a Chips value, otherwise as free spins from its
        // first crystal; e.g. priors of 50 chips, 2 FS and 30 chips give chips 80 and freespins 2.
        foreach (var x in Priors)
        {
            if (x.Chips.Length > 0)
            {
                chips += x.Chips[0];
            }
            else if (x.Cry.Length > 0)
            {
                freespins += x.Cry[0].FS;
            }
        }

        // The second argument is the number of prior plus pending entries.
        BonusUI.Initialize(10, Priors.Count + Futures.Count, chips, freespins);

        //preload
        yield return AssetBundleManager.GetAssetFromBundle<GameObject>
        (
            ConfigManager.Config.GetBundleForGame("CrystalPlanet"),            // bundle name
            "prefabs/DigBonus/HAL/crystalplanet_hal",                           // Asset name

            delegate (GameObject prefab) {                                      // callback on asset load
                // Hal sits one layer step above the first layer, -820 minus -280 giving y -540, is
                // turned 180 degrees about Y, and receives UnpauseGame as its callback.
                Hal = ViewAnchors.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.UpperCenter, new Vector3(0, CumulativeDistance - DISTANCE_BETWEEN_LAYERS, -20)).AddComponent<CPBonusGameHal>();
                Hal.transform.Rotate(new Vector3(0, 180f, 0));
                Hal.Initialize(this.UnpauseGame);
                Hal.transform.parent = transform;
            },
            false,  // no need to load local version
            false,
                false);

        // DIRT LAYERS =========================================================================================
        // Create initial dirt layers
        DirtLayers = new GameObject();
        DirtLayers.transform.parent = transform;

        // Each pass waits for one DirtLayer load, so layers join Layers in build order, top to
        // bottom, at y -820, -1100 and so on down to -2780 for eight layers.
        for (int i = 0; i < layerAmount; ++i)
        {
            //preload
            yield return AssetBundleManager.GetAssetFromBundle<GameObject>
            (
                ConfigManager.Config.GetBundleForGame("CrystalPlanet"),        // bundle name
                "prefabs/DigBonus/DirtLayer",                                   // Asset name

                delegate (GameObject prefab) {                                  // callback on asset load
                    // Instantiate the gameObject
                    GameObject layer = ViewAnchors.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.UpperCenter, new Vector3(0, CumulativeDistance, -10));

                    var squares = layer.GetComponentsInChildren<tk2dSprite>();

                    foreach (var square in squares)
                    {
                        square.color = PlanetInnerColor;
                    }

                    // Add the gameObject's script to the collection
                    Layers.AddLast(layer.AddComponent<DirtLayer>());

                    // Initialize the gameObject's script
                    Layers.Last.Value.Initialize(DirtSquareClicked, Seed, PlanetInnerColor, PlanetOuterColor, PlanetNum);

                    // Make the prefab a child of the controller
                    layer.transform.parent = DirtLayers.transform;
                },
                false,  // no need to load local version
                false,
                    false);

            // Updated distance needed for next layer
            CumulativeDistance += DISTANCE_BETWEEN_LAYERS;
        }

        // Setup layer
        foreach (DirtLayer layer in Layers)
        {
            // The first layer gets the starting pattern and supplies the first clickable squares;
            // every later layer is generated from the layer above it. Layers.Find is a linear
            // search for the node.
            if (layer == Layers.First.Value)
            {
                CurrentLayer = Layers.First.Value;
                ClickableSquares = layer.FirstLayerSetup(CheckerBoard);
            }
            else
            {
                layer.NewRandomizedLayer(Layers.Find(layer).Previous.Value, CheckerBoard);
            }
            CheckerBoard = !CheckerBoard;
        }

        // Check for walls
        foreach (DirtLayer layer in Layers)
        {
            // Walls are computed only after every layer exists, because each square checks the
            // matching squares in the layers above and below.
            GetWallReferences(layer);
        }

        // Randomize prizes
        LinkedList<DigGameBonusDTO.FEntry> tmpFP = new LinkedList<DigGameBonusDTO.FEntry>();
        // Each entry is read before its node is overwritten, then put at the front or back of a
        // new list by a 0-or-1 coin flip; only the new list is kept. E.g. A, B, C with flips back,
        // front, back give B, A, C.
        for(var it = Futures.First; it != null; it = it.Next)
        {
            var val = it.Value;
            if(UnityEngine.Random.Range(0,2) == 1){
                it.Value = Futures.Last.Value;
                tmpFP.AddLast(val);
            }
            else{
                it.Value = Futures.First.Value;
                tmpFP.AddFirst(val);
            }
        }
        Futures = tmpFP;


        DialogController = new CPDialogController(ViewAnchors);
        // Integer Range excludes the upper bound, so chat is 1, 2 or 3, one per Hal entry line.
        int chat = UnityEngine.Random.Range(1, 4);
        string hal = CPDialogLines.HalEnter01;
        if (chat == 1)
        {
            hal = CPDialogLines.HalEnter01;
        }
        else if (chat == 2)
        {
            hal = CPDialogLines.HalEnter02;
        }
        else
        {
            hal = CPDialogLines.HalEnter03;
        }

        // The speaking character comes from the game metadata's planet ID, not from bonusGameData;
        // IDs 2 and 4 and any unknown ID use the RUBY lines.
        switch (((MetaData)GameManager.GetInstance().GetMetaData()).DigBonusState.OnPlanetChosenData.PlanetID)
        {
            case 1:
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_digbonus_facetalk_JASPER, 1f);
                StartCoroutine(DialogController.AddDoubleDialog(CPCheckBoxController.Characters.JASPER, "BeginGame", CPDialogLines.JasperEnter, hal));
                break;

            case 2:
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_digbonus_facetalk_RUBY, 1f);
                StartCoroutine(DialogController.AddDoubleDialog(CPCheckBoxController.Characters.RUBY, "BeginGame", CPDialogLines.RubyEnter, hal));
                break;

            case 3:
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_digbonus_facetalk_AMY, 1f);
                StartCoroutine(DialogController.AddDoubleDialog(CPCheckBoxController.Characters.AMETHYST, "BeginGame", CPDialogLines.AmethystEnter, hal));
                break;

            case 4:
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_digbonus_facetalk_RUBY, 1f);
                StartCoroutine(DialogController.AddDoubleDialog(CPCheckBoxController.Characters.RUBY, "BeginGame", CPDialogLines.RubyEnter, hal));
                break;

            case 5:
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_digbonus_facetalk_FLINT, 1f);
                StartCoroutine(DialogController.AddDoubleDialog(CPCheckBoxController.Characters.FLINT, "BeginGame", CPDialogLines.FlintEnter, hal));
                break;

            default:
                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_digbonus_facetalk_RUBY, 1f, 0f, true);
                StartCoroutine(DialogController.AddDoubleDialog(CPCheckBoxController.Characters.RUBY, "BeginGame", CPDialogLines.RubyEnter, hal));
                break;
        }
    }

    /// <summary>
    /// Every click stops the idle timer, but a dig starts only when not paused, and pausing at once
    /// means a second click before the dig settles is ignored.
    /// </summary>
    public void DirtSquareClicked(DirtSquare dirtSquare)
    {
        if (CoKeepDiggingRef != null)
        {
            StopCoroutine(CoKeepDiggingRef);
        }

        if (!GamePaused)
        {
            GamePaused = true;
            StartCoroutine(coDirtSquareClicked(dirtSquare));
        }
    }

    public IEnumerator coDirtSquareClicked(DirtSquare dirtSquare)
    {
        yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
        KeepDigging.SetActive(false);
        // Lets the idle prompt show again after this dig.
        IdleFlag = true;

        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CrystalPlanet"), SoundList.crystal_planet_SquareSelect);

        Hal.MoveNextTo(dirtSquare);

        yield return new WaitForSeconds(0.05f);
        coDigGameAdvancingAnimations(dirtSquare);
    }

    /// <summary>
    /// Starts the dig sequence without waiting for it, so coDirtSquareClicked ends here.
    /// </summary>
    private void coDigGameAdvancingAnimations(DirtSquare dirtSquare)
    {
        StartCoroutine(DigGameAdvancingAnimations(dirtSquare));
    }

    /// <summary>
    /// Dug-into effect: its light takes the prize sprite's colour, while flying pieces and dust use
    /// the planet's inner colour.
    /// </summary>
    private void TintSquare(DirtSquare dirtSquare)
    {
        dirtSquare.transform.Find("DirtTileDugInto/Color").GetComponent<Light>().color = dirtSquare.Pickable.GetComponent<tk2dSprite>().color;
        Debug.Log(dirtSquare.Pickable.GetComponent<tk2dSprite>().color);
        Debug.Log(dirtSquare.transform.Find("DirtTileDugInto/Color").GetComponent<Light>().color);

        dirtSquare.transform.Find("DirtTileDugInto/FlyingPieces").GetComponent<Renderer>().material.SetColor("_TintColor", PlanetInnerColor);
        dirtSquare.transform.Find("DirtTileDugInto/Dust").GetComponent<Renderer>().material.SetColor("_TintColor", PlanetInnerColor);
    }

    private IEnumerator DigGameAdvancingAnimations(DirtSquare dirtSquare)
    {
        // All current choices are disabled and the list is emptied first, so nothing can be picked
        // until the list is rebuilt at the end.
        foreach (DirtSquare i in ClickableSquares)
        {
            i.MakeButtonInactive();
        }
        dirtSquare.transform.Find("PickSelected").gameObject.SetActive(true);
        ClickableSquares.Clear();

        // Three cases: the first pick, in the top layer with no descent yet, digs down without
        // changing CurrentLayer; a pick outside CurrentLayer, a square below, digs down and
        // advances CurrentLayer; any other pick in CurrentLayer digs sideways with no scroll.
        if (ShouldMove == 0 && CurrentLayer.Squares.Contains(dirtSquare))
        {
            TintSquare(dirtSquare);
            yield return new WaitForSeconds(.5f);
            Hal.DigDown(dirtSquare);
            // Scrolls the controller up by one square's mesh height; MoveToPosition also sets
            // GamePaused.
            StartCoroutine(MoveToPosition(new Vector3(0, transform.localPosition.y + dirtSquare.Pickable.GetComponent<MeshFilter>().mesh.bounds.size.y, 0), .5f));
            ShouldMove++;
        }
        else if (!CurrentLayer.Squares.Contains(dirtSquare))
        {
            TintSquare(dirtSquare);
            yield return new WaitForSeconds(.35f);
            Hal.DigDown(dirtSquare);
            CurrentLayer = Layers.Find(CurrentLayer).Next.Value;
            StartCoroutine(MoveToPosition(new Vector3(0, transform.localPosition.y + dirtSquare.Pickable.GetComponent<MeshFilter>().mesh.bounds.size.y, 0), .5f));
            ShouldMove++;

            // From the fifth descent on, the background is destroyed and each descent regenerates
            // the top layer from the bottom one, places it one square height below it and moves it
            // to the end of Layers.
            if (ShouldMove > 4)
            {
                Destroy(Background);

                DirtLayer tmp = Layers.First.Value;
                tmp.NewRandomizedLayer(Layers.Last.Value, CheckerBoard);
                CheckerBoard = !CheckerBoard;

                tmp.transform.localPosition = new Vector3(
                    tmp.transform.localPosition.x,
                    Layers.Last.Value.transform.localPosition.y - dirtSquare.Pickable.GetComponent<MeshFilter>().mesh.bounds.size.y,
                    tmp.transform.localPosition.z);

                Layers.AddLast(tmp);
                Layers.RemoveFirst();

                // Walls are recomputed for the old bottom layer, whose south neighbour changed,
                // and for the moved one; this also resets their DugInto flags.
                GetWallReferences(Layers.Last.Previous.Value);
                GetWallReferences(Layers.Last.Value);
            }
        }
        else
        {
            // Sideways digs use the blasted-tile effect, coloured the way TintSquare colours the
            // dug-into tile.
            dirtSquare.transform.Find("DirtTileBlasted/Color").GetComponent<Light>().color = dirtSquare.Pickable.GetComponent<tk2dSprite>().color;
            Debug.Log(dirtSquare.Pickable.GetComponent<tk2dSprite>().color);
            Debug.Log(dirtSquare.transform.Find("DirtTileBlasted/Color").GetComponent<Light>().color);

            dirtSquare.transform.Find("DirtTileBlasted/DirtPieces").GetComponent<Renderer>().material.SetColor("_TintColor", PlanetInnerColor);

            yield return new WaitForSeconds(.35f);
            Hal.DigHorizontal(dirtSquare);
        }

        // The prize is the front Futures entry whichever square was picked: chips if it has any,
        // else its first crystal's free spins. The reveal calls CheckGameOver when done, while the
        // UI totals update straight away.
        if (Futures.First.Value.Chips.Length > 0)
        {
            StartCoroutine(dirtSquare.FoundCoal(
                Futures.First.Value.Chips[0],
                ViewAnchors,
                BonusUI.ChipsEarned.transform.position,
                CheckGameOver));

            BonusUI.AddChips(Futures.First.Value.Chips[0]);
        }
        else if (Futures.First.Value.Cry != null)
        {
            StartCoroutine(dirtSquare.FoundCrystal(
                Futures.First.Value.Cry[0].FS,
                ViewAnchors,
                BonusUI.FreeSpinsEarned.transform.position,
                CheckGameOver,
                Futures.First.Value.Cry[0].Name));

            BonusUI.AddFreeSpins(Futures.First.Value.Cry[0].FS);
        }

        // Removing it here means CheckGameOver, which runs after the reveal, sees the count
        // without this prize.
        Futures.RemoveFirst();

        dirtSquare.DugInto = true;

        BonusUI.updateUI();

        yield return new WaitForSeconds(3.5f);

        // With prizes left, each dug, non-wall square of CurrentLayer offers its neighbours, and
        // only the non-wall ones among them are enabled.
        if (Futures.Count > 0)
        {

            foreach (DirtSquare i in CurrentLayer.Squares)
            {
                if (i.DugInto && !i.IsWall)
                {
                    MakeDigableAdjacentSquares(i);
                }
            }
            foreach (DirtSquare i in ClickableSquares)
            {
                if (!i.IsWall)
                {
                    i.MakeButtonActive();
                }
            }
        }
    }

    /// <summary>
    /// Called when a reveal ends: starts the end sequence once when no prizes remain, otherwise
    /// restarts the idle timer.
    /// </summary>
    private void CheckGameOver()
    {
        if (Futures.Count <= 0)
        {
            if (!GameOver)
            {
                GameOver = true;
                StartCoroutine(GameOverEvents());
            }
        }
        else
        {
            if (CoKeepDiggingRef != null)
            {
                StopCoroutine(CoKeepDiggingRef);
            }

            StartCoroutine(CoKeepDiggingRef = coKeepDigging());
        }
    }

    private IEnumerator GameOverEvents()
    {
        KeepDigging.SetActive(true);
        // The idle prompt object is reused as the end banner, with its text replaced and
        // committed.
        KeepDigging.GetComponent<tk2dTextMesh>().text = "BONUS COMPLETE!";
        KeepDigging.GetComponent<tk2dTextMesh>().Commit();

        foreach (DirtLayer i in Layers)
        {
            i.GameOverEffects();
        }

        yield return new WaitForSeconds(4f);
        // The completion handler runs four seconds after the banner appears.
        CompletionHandler.Invoke();
    }

    /// <summary>
    /// Handed to Hal as its callback; it unpauses only while BonusUI.CurrentNumber is above 0,
    /// otherwise clicks stay ignored.
    /// </summary>
    public void UnpauseGame()
    {
        if (BonusUI.CurrentNumber > 0)
        {
            GamePaused = false;
        }
    }

    // Move a game object to a new position in a given time
    public IEnumerator MoveToPosition(Vector3 newPosition, float time)
    {
        // Pausing here blocks clicks during the scroll; this method never unpauses.
        GamePaused = true;

        float elapsedTime = 0;
        Vector3 startingPosition = transform.localPosition;

        while (elapsedTime < time)
        {
            // Interpolates from the start position by elapsed over total time, e.g. 0.25 seconds
            // into 0.5 places the view halfway.
            transform.localPosition = Vector3.Lerp(startingPosition, newPosition, (elapsedTime / time));
            elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Resets DugInto and IsWall on every square of the layer, then marks each square with a
    /// disabled BoxCollider as a wall. North, South, East and West record whether that side touches
    /// another wall or the grid edge, and the sprite is updated. E.g. walls at indexes 0 and 1 with
    /// no layer above: square 0 gets North, West and East.
    /// </summary>
    private void GetWallReferences(DirtLayer layer)
    {
        for (int i = 0; i < layer.Squares.Count; ++i)
        {
            layer.Squares[i].DugInto = false;
            layer.Squares[i].IsWall = false;
            if (!layer.Squares[i].GetComponent<BoxCollider>().enabled)
            {
                layer.Squares[i].ResetWallReferences();
                layer.Squares[i].IsWall = true;

                // North checks the same index in the layer above and South the same index in the
                // layer below; a missing layer counts as wall.
                if (Layers.Find(layer).Previous != null)
                {
                    // North
                    if (!Layers.Find(layer).Previous.Value.Squares[i].gameObject.GetComponent<BoxCollider>().enabled)
                    {
                        layer.Squares[i].North = true;
                    }
                }
                else
                {
                    layer.Squares[i].North = true;
                }

                if (Layers.Find(layer).Next != null)
                {
                    // South
                    if (!Layers.Find(layer).Next.Value.Squares[i].gameObject.GetComponent<BoxCollider>().enabled)
                    {
                        layer.Squares[i].South = true;
                    }
                }
                else
                {
                    layer.Squares[i].South = true;
                }

                // East and West check neighbours in the same layer; past either end counts as
                // wall.
                if (i + 1 < layer.Squares.Count)
                {
                    // East
                    if (!layer.Squares[i + 1].gameObject.GetComponent<BoxCollider>().enabled)
                    {
                        layer.Squares[i].East = true;
                    }
                }
                else
                {
                    layer.Squares[i].East = true;
                }

                if (i - 1 > -1)
                {
                    // West
                    if (!layer.Squares[i - 1].gameObject.GetComponent<BoxCollider>().enabled)
                    {
                        layer.Squares[i].West = true;
                    }
                }
                else
                {
                    layer.Squares[i].West = true;
                }

                layer.Squares[i].SetWallSprite();
            }
        }
    }

    /// <summary>
    /// Adds as clickable the square directly below in the next layer and the squares to the left
    /// and right in CurrentLayer, skipping any already dug. Needs CurrentLayer to have a Next layer
    /// and the square to have neighbours on both sides.
    /// </summary>
    private void MakeDigableAdjacentSquares(DirtSquare dirtSquare)
    {
        int index = CurrentLayer.Squares.FindIndex(v => v == dirtSquare);
        if (!Layers.Find(CurrentLayer).Next.Value.Squares[index].DugInto)
        {
            ClickableSquares.Add(Layers.Find(CurrentLayer).Next.Value.Squares[index]);
        }
        if (!CurrentLayer.Squares[index - 1].DugInto)
        {
            ClickableSquares.Add(CurrentLayer.Squares[index - 1]);
        }
        if (!CurrentLayer.Squares[index + 1].DugInto)
        {
            ClickableSquares.Add(CurrentLayer.Squares[index + 1]);
        }
    }
}
}
