using System;
using System.Diagnostics;
using UnityEngine;
using DorveRo.Promo.Controllers;
using DorveRo.Promo.ObjectAdapters;

namespace DorveRo.Promo.Components
{
    /// <summary>
    /// works as a promo and one that we can reuse for 
    /// other marketing type promotions ?
    /// </summary>
    public class PromoBlockerDialog : PromoDialogObject<PromoBlockerController>, IPromoObject
    {
        /// <summary>
        /// Promo dialog showing a title, subtitle, background image and one call-to-action button,
        /// all driven by the blocker controller's model.
        /// </summary>
        private PromoBlockerController _controller;
        
        public tk2dTextMesh dialogTitle;
        public tk2dTextMesh dialogSubtitle;
        public GameObject innerContentArea;
        public ScalingButton CallToActionButton;
        public tk2dTextMesh CallToActionButtonText;
        public GameObject backgroundSprite;
        public Action<bool> OnComplete;

        protected override void Awake()
        {
            scaleInterval = ConfigManager.Config.DIALOG_SCALE_INTERVAL;

            // Throws if no Body child exists; the name lookup below then overwrites this when it
            // finds one.
            bodyTransform = GameObjectUtils.FindChildRecursive(gameObject, "Body").transform;
            
            GameObject maskObject = GameObjectUtils.GetChildGameObjectByName(gameObject, "NP-alphaMask");
            
            if (maskObject != null)
            {
                spriteAlphaMask = maskObject.GetComponent<SpriteRenderer>();
                tk2dSpriteAlphaMask = maskObject.GetComponent<tk2dSprite>();
            }
            
            GameObject bodyObject = GameObjectUtils.GetChildGameObjectByName(gameObject, "Body");
            
            if (bodyObject != null)
            {
                bodyTransform = bodyObject.transform;

                if (titleText == null)
                {
                    titleText = GameObjectUtils.GetChildGameObjectByName(bodyTransform.gameObject, "NP-titleText");
                }

                // Runs after the title lookup so the shadow is made for the title that was found.
                CreateShadowForTitleText();
                
                if (messageText == null)
                {
                    messageText = GameObjectUtils.GetChildGameObjectByName(bodyTransform.gameObject, "NP-messageText");
                }
                
                if (okButton == null)
                {
                    okButton = GameObjectUtils.GetChildGameObjectByName(bodyTransform.gameObject, "NP-okButton");
                    
                    if (okButton != null)
                    {
                        okButtonComp = okButton.GetComponent<ScalingButton>();
                        
                        // if the targetObject is null, then this is the first time we are setting up the component. In this case we want to point back 
                        // to the function defined in this class.
                        if (okButtonComp.targetObject == null)
                        {
                            // Wired only when the button has no targetObject, so a button already
                            // routed elsewhere is not also sent to this dialog.
                            okButtonComp.ButtonPressedEvent += this.OnOk;
                        }
                    }
                }
                
                if (cancelButton == null)
                {
                    cancelButton = GameObjectUtils.GetChildGameObjectByName(bodyTransform.gameObject, "NP-cancelButton");
                    
                    if (cancelButton != null)
                    {
                        //get the button
                        cancelButtonComp = cancelButton.GetComponent<ScalingButton>();

                        // if the targetObject is null, then this is the first time we are setting up the compoenent. In this case we want to point back 
                        // to the function defined in this class.
                        if (cancelButtonComp.targetObject == null)
                        {
                            cancelButtonComp.ButtonPressedEvent += this.OnCancel;
                        }
                    }
                }
                
                if (closeButton == null)
                {
                    closeButton = GameObjectUtils.GetChildGameObjectByName(bodyTransform.gameObject, "NP-closeButton");

                    if (closeButton != null)
                    {
                        closeButtonComp = closeButton.GetComponent<ScalingButton>();

                        // if the targetObject is null, then this is the first time we are setting up the compoenent. In this case we want to point back 
                        // to the function defined in this class.
                        if (closeButtonComp.targetObject == null)
                        {
                            closeButtonComp.ButtonPressedEvent += this.OnClose;
                        }
                    }
                }
                
                if (backButton == null)
                {
                    backButton = GameObjectUtils.GetChildGameObjectByName(bodyTransform.gameObject, "NP-backButton");

                    if (backButton != null)
                    {
                        backButtonComp = backButton.GetComponent<ScalingButton>();

                        // if the targetObject is null, then this is the first time we are setting up the compoenent. In this case we want to point back 
                        // to the function defined in this class.
                        if (backButtonComp.targetObject == null)
                        {
                            backButtonComp.ButtonPressedEvent += OnBack;
                        }
                    }
                }
            }
            
            // Removing before adding keeps a single subscription if Awake runs again on this
            // instance.
            EventManager.AutoDismissDialog -= AutoDismissDialog;
            EventManager.AutoDismissDialog += AutoDismissDialog;
            
            // The dialog camera is forced on so the dialog renders even if that camera was
            // disabled.
            CameraManager.GetInstance().GetUIDialogCamera().gameObject.SetActive(true);
        }
        
        public override void Init(PromoBlockerController controller)
        {
            _controller = controller;

            if (bodyTransform == null)
            {
                // Throws if Body is missing; Awake normally sets bodyTransform before Init.
                bodyTransform = GameObjectUtils.FindChildRecursive(gameObject, "Body").transform;
            }
        }

        public override bool TestableObject ()
        {
            return false;
        }

        public override string Build()
        {
            return string.Empty;
        }

        public override string Refresh()
        {
            return string.Empty;
        }

        public override string Hide()
        {
            return string.Empty;
        }

        public override string Show()
        {
            // The dialog is pushed to the manager before its content is filled in, and no
            // completion callback is passed.
            _controller.PushDialogToManager(gameObject);
            Initialize(null);
            return string.Empty;
        }

        public override string Release()
        {
            
            // OnDestroy only drops the auto-dismiss subscription, so Release leaves the object in place.
            OnDestroy();
            return string.Empty;
        }

        protected override IPromoController GetController()
        {
            return _controller;
        }
        
        protected override void OnDestroy()
        {
            EventManager.AutoDismissDialog -= AutoDismissDialog;
        }

        /// <summary>
        /// looks up the dialog's parts and fills in the blocker texts, image and call to action button
        /// </summary>
        public virtual void Initialize(Action<bool> onComplete)
        {
            OnComplete = onComplete;

            if (bodyTransform != null)
            {
                // Lookups run only when all five references are unset, so references assigned in
                // the inspector are kept.
                if (dialogTitle == null && dialogSubtitle == null && innerContentArea == null && CallToActionButton == null && CallToActionButtonText == null)
                {
                    try
                    {
                        // Any missing child throws and is logged; references found before the
                        // throw stay set while later ones stay null.
                        dialogTitle = GameObjectUtils.FindChildRecursive(bodyTransform.gameObject, "DialogTitle").GetComponent<tk2dTextMesh>();
                        dialogSubtitle = GameObjectUtils.FindChildRecursive(bodyTransform.gameObject, "DialogSubtitle").GetComponent<tk2dTextMesh>();
                        innerContentArea = GameObjectUtils.FindChildRecursive(bodyTransform.gameObject, "InnerTextBackground");
                        
                        CallToActionButton = GameObjectUtils.FindChildRecursive(bodyTransform.gameObject, "CallToActionButton").GetComponent<ScalingButton>();
                        CallToActionButtonText = GameObjectUtils.FindChildRecursive(bodyTransform.gameObject, "Text").GetComponent<tk2dTextMesh>();
                        
                        backgroundSprite = GameObjectUtils.FindChildRecursive(bodyTransform.gameObject, "BlockerSprite");

                        if (_controller.BlockerImage != null)
                        {
                            SpriteRenderer backgroundSpriteTexture = backgroundSprite.GetComponent<SpriteRenderer>();
                            // Pixels per unit is 0.5, so the image is drawn at twice its pixel
                            // size in world units.
                            backgroundSpriteTexture.sprite = Sprite.Create(_controller.BlockerImage, 
                                                    new Rect(0, 0, _controller.BlockerImage.width, _controller.BlockerImage.height), 
                                                    new Vector2(0.5f,0.5f), 0.5f);
                        }
                    }
                    catch (System.Exception e)
                    {
                        Trace.TraceError("EXCEPTION GETTING THE ESSENTIAL GAMEOBJECT REFS ::\n{0}", e);
                    }
                }
                
                //check to see if the texts are not empty
                string Title = !string.IsNullOrEmpty(_controller.BlockerModel.TitleText) ? Language.Get(_controller.BlockerModel.TitleText) : string.Empty;
                // Empty keys map to empty text instead of being looked up.
                string Subtitle = !string.IsNullOrEmpty(_controller.BlockerModel.SubtitleText) ? Language.Get(_controller.BlockerModel.SubtitleText) : string.Empty;
                string CallToAction = string.Empty;

                //is this leanplum -- if so do not use Language.Get
                if (_controller.BlockerModel.IsLeanplum)
                {
                    //check to see if the promo text is not empty -- no empyt strings were sent
                    CallToAction = !string.IsNullOrEmpty(_controller.BlockerModel.CallToActionText) ? _controller.BlockerModel.CallToActionText : string.Empty;
                }
                else
                {
                    //check to see if the promo text is not empty -- no empyt strings were sent
                    CallToAction = !string.IsNullOrEmpty(_controller.BlockerModel.CallToActionText) ? Language.Get(_controller.BlockerModel.CallToActionText) : string.Empty;
                }
                
                // Texts are shown in upper case whatever the source casing.
                tk2dTextMeshUtils.SetText(dialogTitle, Title.ToUpper());
                tk2dTextMeshUtils.SetText(dialogSubtitle, Subtitle.ToUpper());

                if (string.IsNullOrEmpty(Subtitle))
                {
                    Trace.TraceInformation("SUBTITLE TEXT IS EMPTY");
                }
                else if (Subtitle == " ")
                {
                    Trace.TraceInformation("SUBTITLE TEXT IS LITERALLY ONE SPACE");
                }
                else
                {
                    Trace.TraceInformation("NOTHING");
                }

                //dealing with a space as a subtitle -- reposition the title roughly 80 pixels lower
                if (Subtitle == " ")
                {
                    dialogTitle.transform.Translate(new Vector3(0f, +-80, 0f)); 
                }
                
                tk2dTextMeshUtils.SetText(CallToActionButtonText, CallToAction);

                //setup the handler for the callToActionButton
                CallToActionButton.ButtonPressedEvent += (btn) =>
                {
                    _controller.ExecuteButtonAction();
                };
            }
        }
        
        public override void OnClose(BaseButton button)
        {
            // The controller's close action runs before the base close handling.
            _controller.ExecuteCloseAction();
            base.OnClose(button);
        }

        private bool IsOverSizedImage(Vector3 promoExtents, Vector3 frameExtents)
        {
            // True only when the image is larger than the frame on both axes; larger on one axis
            // alone returns false.
            return promoExtents.x > frameExtents.x && promoExtents.y > frameExtents.y;
        }
    }
}
