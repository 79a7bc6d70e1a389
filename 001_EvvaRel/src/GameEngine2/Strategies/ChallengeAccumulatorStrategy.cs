/*
 * Replaces the slide-out bar with a challenge rondel: Init builds and anchors the accumulator
 * prefab on the HUD when the player's strip is unlocked, and its press logs an analytics event and
 * opens the challenge dialog instead of toggling a bar. When the accumulator is not left active, a
 * help button is built at the same anchor to open the help dialog. Built objects go into
 * objectsToClear so the inherited Clear destroys them, and ChallengeAdapter must be set before
 * either button is pressed.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using static GameEngine2.GameEvents;
using GameEngine2.Strategies;
using GameEngine2;

using UnityEngine;



namespace GameEngine2.Strategies
{
	
	public class ChallengeAccumulatorStrategy : BaseAccumulatorStrategy
	{
		#region Private Variables
		/// <summary>
		/// Resource path of the help button, loaded from the same bundle as the accumulator.
		/// </summary>
		private const string HELP_BUTTON_PATH = "prefabs/accumulator/HelpButton";
		private AChallengeAdapterStrategy challengeAdapter;
		private ChallengeAccumulator challengeAccumulator;
		private GameObject helpButtonObject;
		#endregion
		
		#region Properties
		
		public AChallengeAdapterStrategy ChallengeAdapter
		{
			get { return challengeAdapter; }
			set { challengeAdapter = value; }
		}
		
		public ChallengeAccumulator ChallengeAccumulator
		{
			get { return challengeAccumulator; }
			set { challengeAccumulator = value; }
		}

		public GameObject HelpButtonObject
		{
			get { return helpButtonObject; }
			set { helpButtonObject = value; }
		}
		
		#endregion
		
		#region AAccumulatorStrategy Implementation
		/// <summary>
		/// The base Init is not run, so none of the bar or meter references are looked up.
		/// </summary>
		public override IEnumerator Init()
		{
			yield return StartCoroutine( BuildAndAnchorChallengeAccumulator() );
		}
		#endregion
		
		#region IAccumulatorStrategy implementation
		public override IEnumerator Accumulate()
		{
			yield return null;
		}
		/// <summary>
		/// There is no tray to close, so this returns after a single frame.
		/// </summary>
		public override IEnumerator CloseTray()
		{
			yield return null;
		}
		#endregion
		
		protected IEnumerator BuildAndAnchorChallengeAccumulator()
		{
			
			if( PlayerProgressManager.GetInstance().stripIsUnlocked ) 
			{
				// The anchor is parsed from the strategy's string, and Enum.Parse throws if it
				// names no Location; z is fixed at -150 on the HUD layer.
				yield return GameObjectUtilities.BuildAndAnchorGameObject( BundleName , AccumulatorAssetPath , delegate( GameObject prefab ) {
					if( null != prefab  ) {
						accumulatorObject = prefab;
						// The button is added here rather than expected on the prefab as in the
						// base class.
						ScalingButton scalingButton = accumulatorObject.AddComponent<ScalingButton>();
						if( scalingButton ) {
							scalingButton.viewCamera = CameraManager.GetInstance().ActiveCamera();
							scalingButton.ButtonPressedEvent += HandleAccumulatorPressed;
						}
						objectsToClear.Add( accumulatorObject );
					} },
				                                                               (NinePointAnchor.Location)System.Enum.Parse( typeof( NinePointAnchor.Location ) , AttachToAnchorStrategy.AnchorLocation ) ,
				                                                               new Vector3( AttachToAnchorStrategy.Offset.x , AttachToAnchorStrategy.Offset.y , -150.0f ) ,
				                                                               GameObjectUtilities.LAYER.HUD );
				// Reads the prefab stored by the build callback; if none was stored, control falls
				// through to the help button.
				if( null != accumulatorObject )
				{
					ChallengeAccumulator = accumulatorObject.GetComponent<ChallengeAccumulator>();
					if( null != ChallengeAccumulator )
					{
						ChallengeAccumulator.Initialize(  PlayerProgressManager.GetInstance().GetMetaForCurrentChallenge() ,  GE2GameManager.GetInstance().GameName );
						ChallengeAccumulator.WaitToShowProgress = 1.75f;
					}
					// If the strip is still unlocked the method ends here, so the help button is
					// built only when the strip was locked, no accumulator was built, or the strip
					// became locked during the build, in which case the accumulator is hidden.
					if( false == PlayerProgressManager.GetInstance().stripIsUnlocked )
					{
						accumulatorObject.gameObject.SetActive( false );
					}
					else
					{
						yield break;
					}
				}
			}
			// Placed at the same anchor and offset as the accumulator.
			yield return GameObjectUtilities.BuildAndAnchorGameObject( BundleName , HELP_BUTTON_PATH , delegate( GameObject prefab ) {
				if( null != prefab  ) {
					HelpButtonObject = prefab;
					if( null != HelpButtonObject )
					{
						ScalingButton scalingButton = HelpButtonObject.GetComponent<ScalingButton>();
						if( null != scalingButton )
						{
							// ChallengeAdapter is read at press time, so it only needs to be set
							// before the first press.
							scalingButton.ButtonPressedEvent += delegate( BaseButton b) {
								ChallengeAdapter.ShowHelpDialog( BundleName );
							};
						}
					}
					objectsToClear.Add( HelpButtonObject );
				} },
			                                                               (NinePointAnchor.Location)System.Enum.Parse( typeof( NinePointAnchor.Location ) , AttachToAnchorStrategy.AnchorLocation ) ,
			                                                               new Vector3( AttachToAnchorStrategy.Offset.x , AttachToAnchorStrategy.Offset.y , -150.0f ) ,
			                                                               GameObjectUtilities.LAYER.HUD );
		}
		
		/// <summary>
		/// Overrides the bar toggle: an unlocked press logs the rondel click through the event
		/// system and opens the challenge dialog.
		/// </summary>
		protected override void HandleAccumulatorPressed( BaseButton button )
		{
			if( accumulatorLocked )
			{
				return;
			}
			var analyticsData = new AnalyticsEventData();
			analyticsData.Handler = AnalyticsEventData.AnalyticsEventHandler.LogChallengeRondelClick;
			GE2GameManager.GetInstance().Events.DispatchEvent( CoreEvents.AnalyticsChallengeRondelClick , analyticsData );
			
			ChallengeAdapter.ShowChallengeDialog( BundleName );
		}
	}
}
