using UnityEngine;

namespace GameEngine2.Strategies
{
	/// <summary>
	/// This class handles showing the game paytable via the
	/// APaytableDialogStrategy.
	/// 
	/// SPECIAL NOTE: This class relies on the GameObject being added
	/// to the hierarchy, initialized with a Camera (not really sure why,
	/// but the callbacks for this class don't get hit unless the UI is 
	/// assigned a camera through code.
	/// 
	/// </summary>
	public class PaytableButtonStrategy : AViewStrategy
	{
		protected GameObject paytableButtonObject;
		protected ScalingButton paytableButtonComponent;
		protected GameObject cameraObject;
		protected float raycastDepth;
		protected APaytableDialogStrategy paytableDialog;
		protected AUIElementHideableStrategy uiControls;

		public PaytableButtonStrategy ()
		{
		}

		/// <summary>
		/// Always adds a new ScalingButton, so calling Init twice puts two components on the
		/// object.
		/// </summary>
		public void Init()
		{
			PaytableButtonComponent = PaytableButtonObject.AddComponent<ScalingButton>();

			if(CameraObject != null && CameraObject.GetComponent<Camera>() != null)
			{
				PaytableButtonComponent.viewCamera = CameraObject.GetComponent<Camera>();
				PaytableButtonComponent.RayCastDepth = RayCastDepth;
			}

			// Remove and then add because we may have been deactivated and reactivated a paytable strategy
			PaytableButtonComponent.ButtonPressedEvent -= delegate(BaseButton btn)
			{
				ButtonPressed();
			};

			PaytableButtonComponent.ButtonPressedEvent += delegate(BaseButton btn)
			{
				ButtonPressed();
			};
		}

		public void OnDestroy()
		{
			if(GE2GameManager.isApplicationQuitting == false && PaytableButtonComponent != null)
			{
				PaytableButtonComponent.ButtonPressedEvent -= delegate(BaseButton btn)
				{
					ButtonPressed();
				};
			}
		}

		#region Public Properties

		public GameObject PaytableButtonObject {
			get { return paytableButtonObject; }
			set { paytableButtonObject = value; }
		}

		public ScalingButton PaytableButtonComponent {
			get { return paytableButtonComponent; }
			set { paytableButtonComponent = value; }
		}

		public GameObject CameraObject {
			get { return cameraObject; }
			set { cameraObject = value; }
		}

		public virtual float RayCastDepth {
			get { return raycastDepth; }
			set { raycastDepth = value; }
		}

		public APaytableDialogStrategy PaytableDialog {
			get { return paytableDialog; }
			set { paytableDialog = value; }
		}

		public AUIElementHideableStrategy UIControls {
			get { return uiControls; }
			set { uiControls = value; }
		}
		#endregion
		
		public void ButtonPressed()
		{
			System.Diagnostics.Trace.TraceInformation("PaytableButtonStrategy.ButtonPressed: Paytable button pressed.");
			StartCoroutine(PaytableDialog.ShowPaytable());

			// Hide the ui if possible
			if(UIControls != null)
			{
				StartCoroutine(UIControls.Hide());
			}
		}

		public virtual void Enable(string[] stringParams)
		{
			if(PaytableButtonComponent != null)
			{
				if(stringParams != null && stringParams.Length > 0)
				{
					// Because I can say True, true, TRUE, TRue, etc etc
					PaytableButtonComponent.SetButtonEnabled( (stringParams[0].ToLower() == "true") );
				}
			}
		}

	}
}
