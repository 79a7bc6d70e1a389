/*
 * Runs the paytable dialog. ShowPaytable plays the open sound, asks DialogManager to show the
 * dialog from BundleName and PathName with InitializeSliderDialog as its callback, and reports the
 * dialog open through OnPaytableDialogAction. InitializeSliderDialog takes the dialog's
 * SliderDialog and starts AddCards, which runs each sub-strategy's card coroutine in turn; it also
 * hooks the cancel callback and the slider's end-drag handler. Sounds are dispatched as sound
 * events through the game manager, and an empty sound name means no sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameEngine2;
using static GameEngine2.GameEvents;

namespace GameEngine2.Strategies
{
	public class PaytableDialogStrategy : APaytableDialogStrategy
	{
		/// <summary>
		/// The card index seen when the last drag ended; OnSliderEndDrag compares against it to
		/// tell whether a drag changed page.
		/// </summary>
		protected int currentCardIndex;
		protected PaytableDialogStrategyAction onPaytableDialogAction;

		protected List<APaytableDialogSubStrategy> subStrategies = new List<APaytableDialogSubStrategy>();

		protected SliderDialog sliderDialog;

		protected bool enableSlide = true;
		protected bool hideLeftRightButtons = false;

		protected string bundleName = string.Empty;
		protected string pathName = string.Empty;
		/// <summary>
		/// Path, relative to the SliderDialog's transform, of the node that sub-strategies parent
		/// their cards to.
		/// </summary>
		protected string iuPath = "Body/Cards/anchor/ui";
		/// <summary>
		/// Horizontal gap between cards: card i is placed at x = i × 1750 by default, so the third
		/// card sits at 3500.
		/// </summary>
		protected float cardXOffset = 1750.0f;

		protected string cancelDialogSoundName = string.Empty;
		protected string openDialogSoundName = string.Empty;
		protected string slideToPreviousPageSoundName = string.Empty;
		protected string slideToNextPageSoundName = string.Empty;

		public PaytableDialogStrategy() 
		{
		}

		protected void PlaySoundEffect(string soundName)
		{
			var soundEventData = new SoundEventData();
			soundEventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
			soundEventData.SoundName = soundName;
			GE2GameManager.GetInstance().Events.DispatchEvent(
				CoreEvents.SOUND_EVENT, soundEventData);
		}

		/// <summary>
		/// Handles a cancelled dialog. It removes the drag handler that InitializeSliderDialog
		/// added, then reports the dialog closed with the strategy's name and false.
		/// </summary>
		protected void CancelCallback(Dialog dialog)
		{
			if (CancelDialogSoundName != string.Empty)
			{
				PlaySoundEffect(CancelDialogSoundName);
			}

			if (this.SliderDialog != null && this.SliderDialog.slider != null)
			{
				this.SliderDialog.slider.endDragEvent -= OnSliderEndDrag;
			}

			if (OnPaytableDialogAction != null)
			{
				OnPaytableDialogAction.Invoke(this.name, false);
			}
		}

		//--------------
		// Overrides
		//--------------
		public override PaytableDialogStrategyAction OnPaytableDialogAction { 
			get { return onPaytableDialogAction; } 
			set { onPaytableDialogAction = value; } 
		}

		protected void InitializeSliderDialog(Dialog dialog)
		{
			this.SliderDialog = dialog.GetComponent<SliderDialog>();
			// Without a SliderDialog component nothing is wired up: no cards, no cancel callback
			// and no drag handler.
			if (this.SliderDialog == null)
			{
				System.Diagnostics.Trace.TraceError("ShowPaytable: SliderDialog component not found on Paytable dialog.");
				return;
			}
			
			this.SliderDialog.SetAllowSliding(EnableSlide);

			// AddCards is started without waiting, so the buttons, cancel callback and drag
			// handler below are set while cards may still be loading.
			StartCoroutine(AddCards());
			
			if (this.SliderDialog != null)
			{
				if (HideLeftRightButtons == true)
				{
					this.SliderDialog.HideLeftRightButtons();
				}
				
				this.SliderDialog.SetCancelCallback(CancelCallback);
				if (this.SliderDialog.slider != null)
				{
					this.SliderDialog.slider.endDragEvent += OnSliderEndDrag;
				}
			}
		}

		/// <summary>
		/// A page sound plays only when the drag is wider than PAGE_DRAG_THRESHOLD and the slider's
		/// card index changed. For example, with the index at 2, a positive x drag that leaves it
		/// at 1 plays the previous-page sound, while one that leaves it at 2 plays nothing. A
		/// negative x drag plays the next-page sound. The stored index is updated after every drag,
		/// short ones included.
		/// </summary>
		protected void OnSliderEndDrag(Slider slider, Vector2 dragOffset)
		{
			if (Mathf.Abs(dragOffset.x) > this.SliderDialog.PAGE_DRAG_THRESHOLD)
			{
			    if (dragOffset.x > 0
			        && this.SliderDialog.cardIndex >= 0
			        && currentCardIndex != this.SliderDialog.cardIndex)
				{
					if (SlideToPreviousPageSoundName != string.Empty)
					{
						PlaySoundEffect(SlideToPreviousPageSoundName);
					}
				}
				else if (dragOffset.x < 0
			        && this.SliderDialog.cardIndex <= this.SliderDialog.cards.Count - 1
			        && currentCardIndex != this.SliderDialog.cardIndex)
				{
					if (SlideToNextPageSoundName != string.Empty)
					{
						PlaySoundEffect(SlideToNextPageSoundName);
					}
				}
			}

			currentCardIndex = this.SliderDialog.cardIndex;
		}

		public override List<APaytableDialogSubStrategy> SubStrategies {
			get { return subStrategies; } 
			set { subStrategies = value; } 
		}
		
		public override SliderDialog SliderDialog { 
			get { return sliderDialog; } 
			set { sliderDialog = value; } 
		}

		public override bool EnableSlide {
			get { return enableSlide; } 
			set { enableSlide = value; } 
		}

		public override string	BundleName { 
			get { return bundleName; } 
			set { bundleName = value; } 
		} 

		public override string	PathName { 
			get { return pathName; } 
			set { pathName = value; } 
		}

		public override string 	UIPath { 
			get { return iuPath; } 
			set { iuPath = value; } 
		}

		public override float CardXOffset {
			get { return cardXOffset; } 
			set { cardXOffset = value; } 
		}

		public override bool HideLeftRightButtons {
			get { return hideLeftRightButtons; }
			set { hideLeftRightButtons = value; }
		}

		public override string CancelDialogSoundName {
			get { return cancelDialogSoundName; } 
			set { cancelDialogSoundName = value; } 
		} 

		public override string OpenDialogSoundName {
			get { return openDialogSoundName; } 
			set { openDialogSoundName = value; } 
		} 

		public override string SlideToPreviousPageSoundName {
			get { return slideToPreviousPageSoundName; } 
			set { slideToPreviousPageSoundName = value; } 
		} 

		public override string SlideToNextPageSoundName {
			get { return slideToNextPageSoundName; } 
			set { slideToNextPageSoundName = value; } 
		} 

		//----------
		// Coroutine
		//----------
		public override IEnumerator ShowPaytable()
		{
			if (OpenDialogSoundName != string.Empty)
			{
				PlaySoundEffect(OpenDialogSoundName);
			}

			DialogManager.GetInstance().ShowDialogInAssetBundle(
				BundleName, 
				PathName, InitializeSliderDialog);

			if (OnPaytableDialogAction != null)
			{
				OnPaytableDialogAction.Invoke(this.name, true);
			}

			yield return null;
		}

		/// <summary>
		/// Closes through the SliderDialog's close routine when one was found, then reports the
		/// dialog closed. Without a SliderDialog only the action fires.
		/// </summary>
		public override IEnumerator ClosePaytable()
		{
			if (this.SliderDialog != null)
			{
				this.SliderDialog.Base_Dialog_OnClose(true);
			}

			if (OnPaytableDialogAction != null)
			{
				OnPaytableDialogAction.Invoke(this.name, false);
			}

			yield return null;
		}

		/// <summary>
		/// For each paytable sub strategy, add their own cards.
		/// </summary>
		public override IEnumerator AddCards()
		{
			// Each sub-strategy finishes before the next starts, so their cards enter the shared
			// SliderDialog.cards list in list order.
			foreach (APaytableDialogSubStrategy subStrategy in SubStrategies)
			{
				yield return StartCoroutine(subStrategy.AddCards(this));
			}
		}
	}
}
