/*
 * Holds the look of an adventure quest progress dialog and its character roundel as a
 * ScriptableObject, and moves that data in both directions. BuildFrom reads sprites, transforms
 * and the timer colour from an existing dialog hierarchy into the stage configs and image fields.
 * Apply, ApplyUpdate, ApplyHelp and ApplyAccum push the stored values back onto scene objects.
 * Objects are found by path or by the recursive name search findObjectOrSelf, usually started from
 * the scene root. The _movingParts path list is indexed through PartsTypes, so the order of the
 * list and the enum must stay in step.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;

[Serializable]
public class AdventureQuestUIConfig : ScriptableObject
{
   /// <summary>
   /// Name fragments here are matched as substrings by findObjectOrSelf. An object is found
   /// whenever its name contains the fragment, including extra prefixes or suffixes.
   /// </summary>
   private const string DIALOG_NAME = "AdventureQuestProgressDialog";
   private const string ROUNDEL_NAME = "BaseCharacterRoundel";
   private const string CLONE = "(Clone)";
   private const string BUNDLE_NAME = "_meta/_adventurequest";
   /// <summary>
   /// Used only when ScrollConfig is null. The card spacing is then measured from the world bounds
   /// of this frame's MeshRenderer.
   /// </summary>
   private const string FRAME = "NP-frame";

   public string AdventureTitle = "TITLE MUST BE IN CAPS";

   public bool IsLinearDialog;
   public float SpeedScalar;
   public float DialogBumpScalar;
   /// <summary>
   /// Its CardOffset is the world-space x distance between neighbouring stage cards that
   /// BuildStages creates.
   /// </summary>
   public ScrollerConfig ScrollConfig;
   public AdventureAccumulatorConfig AdventureAccumulatorConfig;
   public QuestAccumulatorConfig AccumulatorConfig;
   /// <summary>
   /// ApplyAccum copies its sprite, offset, rotation and scale onto the accumulator roundel's
   /// symbol.
   /// </summary>
   public ColorlessSprite AccumulatorImage;
   public ColorlessSprite BottomBarImage;
   public ColorlessSprite TopBarImage;
   public ColorlessSprite LogoImage;
   /// <summary>
   /// ProcessFromDialogObject reads this from the timer banner's SpriteRenderer, and
   /// ProcessDialogObject writes it back on first build.
   /// </summary>
   public Color TimerColor;

   /// <summary>
   /// Indexed by stage number. Its length sets how many stage cards BuildStages creates and must
   /// equal the card count for BuildNodes to run. The default constructor fills it with five null
   /// slots.
   /// </summary>
   public AdventureQuestUIStageConfig[] StageConfigs;
   /// <summary>
   /// Slots map by index to LeftFraming, RightFraming, TopFraming and BottomFraming. A missing or
   /// image-less slot hides that frame piece.
   /// </summary>
   public ColorlessSprite[] FrameDecorations;
   /// <summary>
   /// Paths relative to the dialog root, in PartsTypes order. ProcessDialogObject indexes its
   /// found-parts list by PartsTypes, so every path must resolve or later indexes point at the
   /// wrong part.
   /// </summary>
   [NonSerialized]
   private List<string> _movingParts = new List<string>()
   { 
      "Body/Cards/anchor/ui/Stage_0",
      "Body/LogoContainer",
      "Body/FramingContainer",
      "Body/CharacterContainer",
      "Body/QuestProgress"
   };

   public AdventureCelebrationType NodeCelebrationType = AdventureCelebrationType.ChipWaterfallSmall;
   public AdventureCelebrationType StageCelebrationType = AdventureCelebrationType.ChipWaterfallSmall;
   public AdventureCelebrationType AdventureCompleteCelebrationType = AdventureCelebrationType.ChipWaterfallBig;
   public float TriggerAccumulatorBarFrequency;
   public CustomUIGameObject TrailEffectPrefab;

   public AdventureHelpUIConfig HelpConfig;

   public AdventureQuestAudioConfig AudioConfig;

   /// <summary>
   /// Values are positions in _movingParts and in the movableParts list built from it.
   /// </summary>
   private enum PartsTypes
   {
      STAGE_PROTOTYPE = 0,
      LOGO_CONTAINER = 1,
      FRAMING_CONTAINER = 2,
      CHARACTER_CONTAINER = 3,
      QUEST_PROGRESS = 4
   }

   /// <summary>
   /// The array fields start with null elements, so StageConfigs and FrameDecorations entries must
   /// be assigned before BuildFrom or Apply dereference them.
   /// </summary>
   public AdventureQuestUIConfig() : base()
   {
      IsLinearDialog = false;
      SpeedScalar = 0.25f;
      DialogBumpScalar = 0.25f;
      ScrollConfig = new ScrollerConfig();
      AccumulatorImage = new ColorlessSprite();
      BottomBarImage = new ColorlessSprite();
      TopBarImage = new ColorlessSprite();
      LogoImage = new ColorlessSprite();
      TimerColor = Color.white;

      AdventureAccumulatorConfig = new AdventureAccumulatorConfig();
      AccumulatorConfig = new QuestAccumulatorConfig();
      StageConfigs = new AdventureQuestUIStageConfig[5];
      FrameDecorations = new ColorlessSprite[4];
      TriggerAccumulatorBarFrequency = 0.2f;
      TrailEffectPrefab = new CustomUIGameObject();
      HelpConfig = new AdventureHelpUIConfig();
      AudioConfig = new AdventureQuestAudioConfig();
   }

   /// <summary>
   /// Copies references only, so the new instance shares the nested config objects and arrays with
   /// the source, and BuildFrom on either mutates both. AdventureTitle and the three celebration
   /// types are not copied and keep their field defaults.
   /// </summary>
   public AdventureQuestUIConfig(AdventureQuestUIConfig config) : base()
   {
      IsLinearDialog = config.IsLinearDialog;
      SpeedScalar = config.SpeedScalar;
      DialogBumpScalar = config.DialogBumpScalar;
      ScrollConfig = config.ScrollConfig;
      AccumulatorImage = config.AccumulatorImage;
      BottomBarImage = config.BottomBarImage;
      TopBarImage = config.TopBarImage;
      LogoImage = config.LogoImage;
      TimerColor = config.TimerColor;

      AdventureAccumulatorConfig = config.AdventureAccumulatorConfig;
      AccumulatorConfig = config.AccumulatorConfig;
      StageConfigs = config.StageConfigs;
      FrameDecorations = config.FrameDecorations;
      TriggerAccumulatorBarFrequency = config.TriggerAccumulatorBarFrequency;
      TrailEffectPrefab = config.TrailEffectPrefab;
      HelpConfig = config.HelpConfig;
      AudioConfig = config.AudioConfig;
   }

   /// <summary>
   /// Builds the configuration components.
   /// </summary>
   public bool BuildFrom(GameObject dialog)
   {
      // A null dialog is ignored, and the result is true in every case.
      ProcessFromDialogObject(dialog);
      return true;
   }

   /// <summary>
   /// Apply the configuration to the target object.
   /// </summary>
   public bool Apply(Transform transform, int? stageIndex = null, int? nodeIndex = null)
   {
      // Returns true whether or not a dialog was found under the transform's root.
      ProcessDialogObject(transform, stageIndex, nodeIndex);
      return true;
   }

   /// <summary>
   /// Apply the help dialog configuration to the help dialog object.
   /// </summary>
   public bool ApplyHelp(Transform transform)
   {
      ProcessHelpDialog(transform);
      return true;
   }

   /// <summary>
   /// The dialog component on the transform itself decides the path. A dialog is snapped to the
   /// requested stage card; anything else is treated as a roundel and gets new bubble text.
   /// </summary>
   public bool ApplyUpdate(Transform transform, int? stageIndex = null, int? nodeIndex = null)
   {
      if (transform.GetComponent<AdventureQuestProgressDialog>() != null)
      {
         UpdateDialogObject(transform, stageIndex, nodeIndex);
      }
      else
      {
         UpdateRoundelObject(transform, stageIndex, nodeIndex);
      }

      return true;
   }

   public bool ApplyAccum(Transform root)
   {
      if(root != null)
      {
         //Accumulator
         var accumTransform = findObjectOrSelf(root.root, "BaseQuestAccumulator");

         if (accumTransform != null)
         {
            //Accumulator
            var armFillTransform = accumTransform.Find("AccumulatorArm/Background/ArmFill");
            var wrenchIcon = accumTransform.Find("AccumRoundel/Symbol-CustomUISprite/Symbol");

            if(armFillTransform != null){
              armFillTransform.GetComponent<tk2dSlicedSprite>().color = AdventureAccumulatorConfig.AccumulatorArmFillColor.ObjectColor;
            }

            if(wrenchIcon != null){
              wrenchIcon.transform.localPosition = new Vector3(0, 60, -10);
              wrenchIcon.transform.localScale = new Vector3(-1, 1, 1);
              // The sprite and the final offset, rotation and scale all come from
              // AccumulatorImage.
              wrenchIcon.GetComponent<SpriteRenderer>().sprite = AccumulatorImage.Image.Image;
              wrenchIcon.transform.localPosition = AccumulatorImage.Position.Offset;
              wrenchIcon.transform.localEulerAngles = AccumulatorImage.Rotation.Rotation;
              wrenchIcon.transform.localScale = AccumulatorImage.Scale.Scale;
            }
         }
      }

      return true;
   }

   /// <summary>
   /// Depth-first pre-order search that returns the first transform whose name contains obj,
   /// checking root itself first. Substring matching means a search for "Stage_1" also matches
   /// "Stage_10" if that comes first. A null root throws.
   /// </summary>
   public Transform findObjectOrSelf(Transform root, string obj)
   {
      if (root.name.Contains(obj))
      {
         return root;
      }

      for(int i = 0; i < root.childCount; i++)
      {
         var result = findObjectOrSelf(root.GetChild(i), obj);
         if (result != null)
         {
            return result;
         }
      }
      return null;
   }

   /// <summary>
   /// Reads the dialog into this config. It expects children named Stage_0 onward under
   /// Body/Cards/anchor/ui and a non-null StageConfigs entry for each. More stage children than
   /// configs throws IndexOutOfRangeException.
   /// </summary>
   private void ProcessFromDialogObject(GameObject dialog)
   {
      if (dialog != null)
      {
         var root = dialog.transform;
         var stageContainer = root.Find("Body/Cards/anchor/ui");
         var barContainer = root.Find(_movingParts[(int)PartsTypes.QUEST_PROGRESS]);
         var logoContainer = root.Find(_movingParts[(int)PartsTypes.LOGO_CONTAINER]);
         var framingContainer = root.Find(_movingParts[(int)PartsTypes.FRAMING_CONTAINER]);

         var timerBanner = root.Find("Body/TimerAlertBanner/BannerSprite");


         // Retrieve the number of stages
         var stageCount = stageContainer.childCount;

         for (int i = 0; i < stageCount; i++)
         {
            var stageName = string.Format("Stage_{0}", i);
            var stageTransform = stageContainer.Find(stageName);

            // Get Stage
            var stage = StageConfigs[i];
            stage.BuildStage(stageTransform.gameObject);
         }

         // Bars
         BuildFromBars(barContainer);

         // Logo
         BuildFromLogo(logoContainer);

         // Framing
         BuildFromFraming(framingContainer);

         // The banner is optional; without it TimerColor keeps its previous value.
         if (timerBanner != null)
         {
            var banner = timerBanner.GetComponent<SpriteRenderer>();
            if (banner != null)
            {
               TimerColor = banner.color;
            }
         }
      }
   }

   /// <summary>
   /// Snaps only when stageIndex is set and below the number of stage children. For example, index
   /// 4 with 5 stages snaps, and index 5 does nothing.
   /// </summary>
   private void UpdateDialogObject(Transform root, int? stageIndex = null, int? nodeIndex = null)
   {
      if (root != null)
      {
         var dialogObject = findObjectOrSelf(root.root, DIALOG_NAME);
         if (dialogObject != null)
         {
            var stagesContainer = dialogObject.FindChild("Body/Cards/anchor/ui");
            if (stagesContainer != null)
            {
               int stageCount = stagesContainer.childCount;
               if (stageIndex.HasValue == true && stageIndex.Value < stageCount)
               {
                  // Get the dialog component
                  var progressDialog = dialogObject.gameObject.GetComponent<AdventureQuestProgressDialog>();

                  // Snap to the stage
                  progressDialog.SnapToCardPosition(stageIndex.Value, this);
               }
            }
         }
      }
   }

   /// <summary>
   /// Bubble text rule for NodeConfigs of length 4: node 0 shows IntroText, nodes 1 and 2 show a
   /// random NodeTexts entry, and node 3 or higher shows OutroText. The outro check runs second, so
   /// a stage with one node shows OutroText at node 0.
   /// </summary>
   private void UpdateRoundelObject(Transform root, int? stageIndex = null, int? nodeIndex = null)
   {
      if (root != null)
      {
         var roundelObject = findObjectOrSelf(root.root, ROUNDEL_NAME);

         if (roundelObject != null && stageIndex.HasValue && nodeIndex.HasValue)
         {
            // Get the stage configuration
            var stage = StageConfigs[stageIndex.Value];

            // Get random text to show
            var rand = new System.Random();
            // The random pick happens before intro or outro is chosen. An empty NodeTexts
            // therefore throws even when that text would not be shown.
            var randNodeText = stage.StageRoundel.NodeTexts[rand.Next(0, stage.StageRoundel.NodeTexts.Length)];

            // Determine what bubble text to set based on node types and what node this is
            var showText = (nodeIndex.Value <= 0) ? stage.StageRoundel.IntroText : randNodeText;
            showText = (nodeIndex.Value >= stage.NodeConfigs.Length - 1) ?
               stage.StageRoundel.OutroText : showText;

            // Apply the configuration changes.
            stage.StageRoundel.Apply(roundelObject.gameObject, showText);
         }
      }
   }

   /// <summary>
   /// A null root is ignored; otherwise the whole help layout is delegated to HelpConfig.
   /// </summary>
   private void ProcessHelpDialog(Transform root)
   {
      if (root != null)
      {
         HelpConfig.ApplyHelp(root);
      }
   }

   /// <summary>
   /// On a dialog whose HasBeenBuilt is false, this clones and styles stages, nodes, bars, logo,
   /// framing and the timer banner. On every call it then sets the current card from stageIndex. It
   /// requires the stage prototype and all five moving parts to be found.
   /// </summary>
   private void ProcessDialogObject(Transform root, int? stageIndex = null, int? nodeIndex = null)
   {
      if (root != null)
      {
         var dialog = findObjectOrSelf(root.root, DIALOG_NAME);
         if (dialog != null)
         {
            // Build movable parts list
            var movableParts = new List<Transform>();
            GameObject stagePrototype = null;

            for (int i = 0; i < _movingParts.Count; i++)
            {
               var part = dialog.Find(_movingParts[i]);

               if (part != null)
               {
                  movableParts.Add(part);

                  // The prototype is recognised by name, case-insensitively, among the found
                  // parts.
                  if (part.name.ToLowerInvariant().Contains("stage_0"))
                  {
                     stagePrototype = part.gameObject;
                  }
               }
            }

            // Get the dialog component
            var progressDialog = dialog.GetComponent<AdventureQuestProgressDialog>();

            if (progressDialog.HasBeenBuilt == false)
            {
               // Build stages
               var updateCardsFunc = new Action<List<GameObject>>((List<GameObject> cards) =>
               {
                  progressDialog.UpdateCards(cards);
               });

               // Determine how far offset to put each card so cards don't overlap
               var cardOffset = 0.0f;
               if (ScrollConfig != null)
               {
                  cardOffset = ScrollConfig.CardOffset;
               }
               else // try computing ourselves.
               {
                  // The fallback spacing is the frame's world width. Bounds from min.x -3 to max.x
                  // 5 give an offset of 8.
                  var frame = findObjectOrSelf(dialog, FRAME);
                  var renderer = frame.gameObject.GetComponent<MeshRenderer>();
                  var stats = new KeyValuePair<float, float>(renderer.bounds.min.x, renderer.bounds.max.x);
                  cardOffset = (stats.Key >= stats.Value) ? stats.Key - stats.Value : stats.Value - stats.Key;
               }

               // Stages must be created before nodes, because BuildNodes needs the container's
               // child count to equal StageConfigs.Length.
               BuildStages(stagePrototype, updateCardsFunc, cardOffset);

               // Build nodes
               BuildNodes(stagePrototype.transform.parent.gameObject);

               // Bars
               ProcessBars(movableParts[(int)PartsTypes.QUEST_PROGRESS]);

               // Logo
               ProcessLogo(movableParts[(int)PartsTypes.LOGO_CONTAINER]);

               // Framing
               ProcessFramingDecorations(movableParts[(int)PartsTypes.FRAMING_CONTAINER]);

               var timerHolder = dialog.FindChild("Body/TimerAlertBanner/BannerSprite");
               if (timerHolder != null)
               {
                  var banner = timerHolder.GetComponent<SpriteRenderer>();
                  if (banner != null)
                  {
                     banner.color = TimerColor;
                  }
               }
            }

            // Set initial index based on stage
            if (stageIndex.HasValue ==  true && stageIndex.Value < progressDialog.cards.Count)
            {
               progressDialog.cardIndex = stageIndex.Value;
            }
         }
      }
   }
   /// <summary>
   /// The prototype becomes card 0, and clones 1 to n-1 are placed at the prototype's world x plus
   /// offset times i. With offset 8, x 0 and five configs, the cards sit at 0, 8, 16, 24 and 32.
   /// Every card then gets its stage art, and updateCards receives the list in index order.
   /// </summary>
   private void BuildStages(GameObject stagePrototype, Action<List<GameObject>> updateCards, float offset)
   {
      if (stagePrototype != null)
      {
         var stages = new List<GameObject>();
         stages.Add(stagePrototype);
         var stageParent = stagePrototype.transform.parent.gameObject;

         var prototypeName = stagePrototype.name;
         // The clone name keeps the text before the first underscore, so "Stage_0" yields
         // "Stage_3". A prototype name without an underscore makes Substring throw.
         var prefixIndex = prototypeName.IndexOf('_');

         var stageCount = StageConfigs.Length;

         // Create clones
         for (int i = 1; i < stageCount; i++)
         {
            // Create clone
            var newPosition = new Vector3(stagePrototype.transform.position.x + (offset * i),
               stagePrototype.transform.position.y, stagePrototype.transform.position.z);

            var clone = UnityEngine.Object.Instantiate(stagePrototype, newPosition, stagePrototype.transform.rotation);

            // Attached it to the container
            clone.transform.SetParent(stageParent.transform);

            // Rename it to reflect its hierarchical position
            clone.name = prototypeName.Substring(0, prefixIndex) + string.Format("_{0}", i);

            // Reference in local list
            stages.Add(clone);
         }

         // Setup stages
         for (int i = 0; i < stages.Count; i++)
         {
            BuildBackgroundArt(stages[i]);
         }

         if (updateCards != null)
         {
            updateCards(stages);
         }
      }
   }

   /// <summary>
   /// The config index is the number after the last underscore of the object's name, so "Stage_2"
   /// uses StageConfigs[2]. A non-numeric suffix throws FormatException.
   /// </summary>
   private void BuildBackgroundArt(GameObject stage)
   {
      if (stage != null)
      {
         var nameHierarchy = stage.name.Split(new char[] { '_' });
         var index = Convert.ToInt32(nameHierarchy[nameHierarchy.Length - 1]);

         var stageConfig = StageConfigs[index];
         stageConfig.ApplyStage(stage);
      }
   }

   /// <summary>
   /// Adds one Node_i object per NodeConfigs entry under each stage's "Nodes" child, drawn with the
   /// node's InactiveNode sprite. Stages whose object or Nodes child is not found are skipped. On a
   /// count mismatch nothing is built and only a trace warning is written.
   /// </summary>
   private void BuildNodes(GameObject stagesContainer)
   {
      var stageCount = stagesContainer.transform.childCount;
      if (stageCount != StageConfigs.Length)
      {
         Trace.TraceWarning("EXITING NODE BUILDING, STAGE COUNT MISMATCH BETWEEN CONFIG AND OBJECT");
         return;
      }

      // Setup the nodes per stage
      for (int di = 0; di < stageCount; di++)
      {
         var stageConfig = StageConfigs[di];

         var stageName = string.Format("Stage_{0}", di);
         var stageObject = findObjectOrSelf(stagesContainer.transform, stageName);
         var nodeContainer = (stageObject != null) ? findObjectOrSelf(stageObject, "Nodes") : null;

         if (stageObject != null && nodeContainer != null)
         {
            var nodesPerStage = stageConfig.NodeConfigs.Length;
            for (int ni = 0; ni < nodesPerStage; ni++)
            {
               var nodeConfig = stageConfig.NodeConfigs[ni];

               // Set node visual
               var nodeName = string.Format("Node_{0}", ni);
               var nodeController = CreateUIObject(nodeName);
               // Set the layer of the new object so it can render properly
               nodeController.gameObject.layer = nodeContainer.gameObject.layer;
               nodeController.transform.SetParent(nodeContainer);
               nodeController.SetupController(nodeConfig.InactiveNode, "main", string.Empty);
            }
         }
      }
   }

   /// <summary>
   /// Creates a Character_i object under each stage's "Roundel" child and styles it from
   /// RoundelCharacter. ProcessColorlessSprite takes the first CustomUIObjectController under the
   /// container, so an existing earlier controller would be styled instead of the new one.
   /// </summary>
   private void BuildCharacterRoundels(GameObject stagesContainer)
   {
      var stageCount = stagesContainer.transform.childCount;
      if (stageCount != StageConfigs.Length)
      {
         Trace.TraceWarning("EXITING NODE BUILDING, STAGE COUNT MISMATCH BETWEEN CONFIG AND OBJECT");
         return;
      }

      // Setup the nodes per stage
      for (int di = 0; di < stageCount; di++)
      {
         var stageConfig = StageConfigs[di];
         var roundelConfig = stageConfig.StageRoundel;

         var stageName = string.Format("Stage_{0}", di);
         var stageObject = findObjectOrSelf(stagesContainer.transform, stageName);
         var roundelContainer = (stageObject != null) ? findObjectOrSelf(stageObject, "Roundel") : null;

         if (stageObject != null && roundelContainer != null)
         {
            var characterName = string.Format("Character_{0}", di);
            var characterController = CreateUIObject(characterName);
            characterController.gameObject.layer = roundelContainer.gameObject.layer;
            characterController.transform.SetParent(roundelContainer);

            ProcessColorlessSprite(roundelConfig.RoundelCharacter, roundelContainer);
         }
      }
   }

   /// <summary>
   /// Bars are styled only when both the top and the bottom bar are found.
   /// </summary>
   private void ProcessBars(Transform progressBar)
   {
      var bottomBarContainer = findObjectOrSelf(progressBar, "bottomBar");
      var topBarContainer = findObjectOrSelf(progressBar, "topBar");

      if (topBarContainer != null && bottomBarContainer != null)
      {
         SetUpBar(TopBarImage, topBarContainer);
         SetUpBar(BottomBarImage, bottomBarContainer);
      }
   }

   /// <summary>
   /// Skipped when the config has no image. Otherwise it disables the MeshRenderer on the bar's
   /// parent and resets that parent's scale to one before the child controller is styled.
   /// </summary>
   private void SetUpBar(ColorlessSprite barConfig, Transform barTransform)
   {
      if (barConfig.Image.Image != null && barTransform != null)
      {
         // Hide the sprite renderer, we're moving to custom UI objects
         var spriteRenderer = barTransform.parent.gameObject.GetComponent<MeshRenderer>();
         spriteRenderer.enabled = false;

         // Set parent scale, can't get into prefab easily.
         barTransform.parent.localScale = Vector3.one;

         // Process sprite
         ProcessColorlessSprite(barConfig, barTransform);
      }
   }

   private void ProcessLogo(Transform logoContainer)
   {
      // LogoImage is styled onto the first CustomUIObjectController under the container.
      if (logoContainer != null && LogoImage != null)
      {
         ProcessColorlessSprite(LogoImage, logoContainer);
      }
   }

   /// <summary>
   /// Walks the container's children by count but looks each piece up by a fixed name. All four
   /// named children must exist, and more than four children overruns the name array. With two
   /// FrameDecorations entries, Top and Bottom are deactivated.
   /// </summary>
   private void ProcessFramingDecorations(Transform framingContainer)
   {
      if (framingContainer != null && FrameDecorations != null && FrameDecorations.Length > 0)
      {
         var decorationCount = framingContainer.childCount;
         var decorationNames = new [] { "LeftFraming", "RightFraming", "TopFraming", "BottomFraming" };

         for (int i = 0; i < decorationCount; i++)
         {
            var decorationObject = framingContainer.FindChild(decorationNames[i]);

            // If sprite image is null, then deactivate the object, otherwise attempt to process it.
            if (FrameDecorations.Length - 1 < i  || FrameDecorations[i] == null || FrameDecorations[i].Image.Image == null)
            {
               decorationObject.gameObject.SetActive(false);
            }
            else
            {
               var frameComponent = FrameDecorations[i];
               ProcessColorlessSprite(frameComponent, decorationObject);
            }
         }
      }
   }

   /// <summary>
   /// Mirror of ProcessBars: reads both bars into TopBarImage and BottomBarImage only when both are
   /// found.
   /// </summary>
   private void BuildFromBars(Transform progressBar)
   {
      if (progressBar != null)
      {
         var bottomBarContainer = findObjectOrSelf(progressBar, "bottomBar");
         var topBarContainer = findObjectOrSelf(progressBar, "topBar");

         if (bottomBarContainer != null && topBarContainer != null)
         {
            BuildFromColorlessSprite(TopBarImage, topBarContainer);
            BuildFromColorlessSprite(BottomBarImage, bottomBarContainer);
         }
      }
   }

   private void BuildFromLogo(Transform logoContainer)
   {
      if (logoContainer != null)
      {
         // Throws if no CustomUIObjectController exists under the logo container.
         var logoObject = logoContainer.GetComponentInChildren<CustomUIObjectController>();

         BuildFromColorlessSprite(LogoImage, logoObject.transform);
      }
   }

   private void BuildFromFraming(Transform framingContainer)
   {
      if (framingContainer != null)
      {
         var leftFrame = findObjectOrSelf(framingContainer, "LeftFraming");
         var rightFrame = findObjectOrSelf(framingContainer, "RightFraming");
         var topFrame = findObjectOrSelf(framingContainer, "TopFraming");
         var bottomFrame = findObjectOrSelf(framingContainer, "BottomFraming");

         var frameDecorations = new Transform[] { leftFrame, rightFrame, topFrame, bottomFrame };

         for (int i = 0; i < frameDecorations.Length; i++)
         {
            // Only active frame pieces are read; for inactive or missing ones the matching
            // FrameDecorations entry keeps its old data.
            if (frameDecorations[i] != null && frameDecorations[i].gameObject.activeInHierarchy == true && FrameDecorations.Length > i)
            {
               var frameComponent = FrameDecorations[i];
               BuildFromColorlessSprite(frameComponent, frameDecorations[i]);
            }
         }
      }
   }

   /// <summary>
   /// The object is created at the scene root with both components. The caller must set its layer
   /// and parent.
   /// </summary>
   private CustomUIObjectController CreateUIObject(string name)
   {
      var obj = new GameObject(name,
         new[] { typeof(CustomUIObjectController), typeof(SpriteRenderer) });

      var component = obj.GetComponent<CustomUIObjectController>();

      return component;
   }

   /// <summary>
   /// Styles the first CustomUIObjectController found on the container or its children, using the
   /// "main" key and an empty string. The container needs such a controller.
   /// </summary>
   private void ProcessColorlessSprite(ColorlessSprite sprite, Transform targetContainer)
   {
      if (targetContainer != null && sprite != null)
      {
         var uiObject = targetContainer.gameObject.GetComponentInChildren<CustomUIObjectController>();
         // Attach it and set it up
         uiObject.SetupController(sprite, "main", string.Empty);
      }
   }

   /// <summary>
   /// Writes in place into the given ColorlessSprite, so every config holding that same reference
   /// sees the change. The target itself must carry a CustomUIObjectController and a
   /// SpriteRenderer.
   /// </summary>
   private void BuildFromColorlessSprite(ColorlessSprite sprite, Transform target)
   {
      if (target != null && sprite != null)
      {
         // Get component
         var component = target.gameObject.GetComponent<CustomUIObjectController>();
         var uiRenderer = component.GetComponent<SpriteRenderer>();

         // Set variables
         sprite.Image.Image = uiRenderer.sprite;
         sprite.Visibility.Show = uiRenderer.enabled;
         sprite.Position.Offset = component.transform.localPosition;
         sprite.Rotation.Rotation = component.transform.localRotation.eulerAngles;
         sprite.Scale.Scale = component.transform.localScale;
      }
   }
}
