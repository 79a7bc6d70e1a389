/*
 * Declares what a paytable dialog view must provide: the slider dialog that holds its cards, the
 * sub-strategies that fill it, bundle and UI paths, card spacing, an option to hide the arrow
 * buttons, sound names, and coroutines to show and close the dialog and add cards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameEngine2.Strategies;

namespace GameEngine2.Strategies
{
	public abstract class APaytableDialogStrategy : AViewStrategy
	{
		public virtual List<APaytableDialogSubStrategy> SubStrategies { get; set; }

		public virtual SliderDialog SliderDialog { get; set; }
		public virtual bool EnableSlide { get; set; }

		public virtual string	BundleName { get; set; } 
		public virtual string	PathName { get; set; }
		public virtual string 	UIPath { get; set; }
		public virtual float	CardXOffset { get; set; }
		public virtual bool		HideLeftRightButtons { get; set; }

		public virtual string	CancelDialogSoundName { get; set; } 
		public virtual string	OpenDialogSoundName { get; set; }
		public virtual string	SlideToPreviousPageSoundName { get; set; }
		public virtual string	SlideToNextPageSoundName { get; set; }

		/// <summary>
		/// In PaytableDialogStrategy this is called with the strategy's name and true on show, and
		/// with false on close or cancel.
		/// </summary>
		public abstract PaytableDialogStrategyAction OnPaytableDialogAction { get; set; }
		public abstract IEnumerator ClosePaytable();
		public abstract IEnumerator ShowPaytable();
		public abstract IEnumerator AddCards();
	}
}
