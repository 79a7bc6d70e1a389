/*
 * Answers the progressive-collect button event by playing chip doobers from three points below the
 * screen centre. Init drops every event registration this instance holds before adding its
 * handler, so calling Init again leaves a single handler, and OnDestroy removes the registrations
 * unless the application is quitting. The handler starts ShowProgressiveChipDoobers, which does
 * nothing unless ChipDoobers is set and otherwise waits on that strategy's DooberChips for the
 * three positions, with EpicChipsToDoober as the amount.
 */
using System.Collections;
using static GameEngine2.GameEvents;
using UnityEngine;

namespace GameEngine2.Strategies
{
	public class ProgressiveChipDoobersStrategy : AProgressiveChipDoobersStrategy
	{
		/// <summary>
		/// Must be assigned before the collect event fires; while it is null the event shows
		/// nothing.
		/// </summary>
		protected AChipDoobersStrategy chipDoobers;

		protected float chipDoobersZ = 0.0f;

		protected int epicChipsToDoober = 10;
		/// <summary>
		/// These multipliers are fractions of the world width and height, applied as offsets from
		/// the screen centre.
		/// </summary>
		protected float chipDoobersXOffsetMultiplier = 0.2f;
		protected float chipDoobersYOffsetMultiplier = 0.45f;

		public ProgressiveChipDoobersStrategy()
		{
		}

		public override IEnumerator Init()
		{

			// Scratch events once already registered to make sure this event is only registered ONCE per instance
			GE2GameManager.GetInstance().Events.UnRegisterAll(this);
			
			GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.PROGRESSIVE_COLLECT_PRESSED, Handle_PROGRESSIVE_COLLECT_PRESSED);

			yield return null;
		}
			
		public void ShortInit()
		{
			
		}

		public void OnDestroy()
		{
			if (GE2GameManager.isApplicationQuitting == false)
			{
				GE2GameManager.GetInstance().Events.UnRegisterAll(this);
				
			}
		}

		protected void Handle_PROGRESSIVE_COLLECT_PRESSED(object eventData)
		{
			StartCoroutine(ShowProgressiveChipDoobers());
		}

		#region abstract Properties

		public override AChipDoobersStrategy ChipDoobers
		{
			get {
				return chipDoobers;
			}
			set {
				chipDoobers = value;
			}
		}

		public override int EpicChipsToDoober
		{
			get {
				return epicChipsToDoober;
			}
			set {
				epicChipsToDoober = value;
			}
		}
		
		public override float ChipDoobersXOffsetMultiplier
		{
			get {
				return chipDoobersXOffsetMultiplier;
			}
			set {
				chipDoobersXOffsetMultiplier = value;
			}
		}
		
		public override float ChipDoobersYOffsetMultiplier
		{
			get {
				return chipDoobersYOffsetMultiplier;
			}
			set {
				chipDoobersYOffsetMultiplier = value;
			}
		}

		public override float ChipDoobersZ
		{
			get {
				return chipDoobersZ;
			}
			set {
				chipDoobersZ = value;
			}
		}
		
		#endregion

		#region abstract Methods

		protected virtual IEnumerator ShowProgressiveChipDoobers()
		{
			if (ChipDoobers != null)
			{
				// With the default multipliers 0.2 and 0.45 and a world 10 wide and 6 high, the
				// points sit at centre x minus 2, centre x and centre x plus 2, all at centre y
				// minus 2.7.
				Vector3[] dooberStartPositions = new Vector3[3] 
				{
					new Vector3(
						ScreenUtils.ScreenCenterPosition.x - (ScreenUtils.WorldWidth * ChipDoobersXOffsetMultiplier),
						ScreenUtils.ScreenCenterPosition.y - (ScreenUtils.WorldHeight * ChipDoobersYOffsetMultiplier),
						ChipDoobersZ),
					
					new Vector3(
						ScreenUtils.ScreenCenterPosition.x,
						ScreenUtils.ScreenCenterPosition.y - (ScreenUtils.WorldHeight * ChipDoobersYOffsetMultiplier),
						ChipDoobersZ),
					
					new Vector3(
						ScreenUtils.ScreenCenterPosition.x + (ScreenUtils.WorldWidth * ChipDoobersXOffsetMultiplier),
						ScreenUtils.ScreenCenterPosition.y - (ScreenUtils.WorldHeight * ChipDoobersYOffsetMultiplier),
						ChipDoobersZ)
				};

				// Start 3 Doobers Coroutine
				yield return StartCoroutine(ChipDoobers.DooberChips(dooberStartPositions, EpicChipsToDoober));
				
			}
			
			yield return null;
		}

		#endregion
	}
}
