/*
 * Dialog with a vertical slider of friends and a select button that opens a confirm dialog. Awake
 * wires the select button and logs unset slider references. Start fills the slider with ten
 * numbered models and disables the button, which OnSliderButtonPressed enables. populateFiendList
 * instead instantiates one item per name directly under sliderList and sizes the scroll bounds to
 * the count.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace DorveRo.MyVegas.Mobile.Meta.Social.Views
{
	class MoreFriendsDialog : Dialog
	{
		public ScalingButton selectButton;
		public GameObject confirmDialog;

		public LinkedElementSlider slider;
		public GameObject sliderItem;
		public GameObject sliderList;
		protected override void Awake()
		{
			base.Awake();
			if (selectButton != null)
			{
				selectButton.ButtonPressedEvent += OnSelectButtonPressed;
			}

			if (slider == null) {
				Trace.TraceError("Slider not initilized");
			}

			if (sliderItem == null) {
				Trace.TraceError("sliderItem not initilized");
			}
		}
		protected override void Start () 
		{
			base.Start();

			// Create slider elements
			List<SliderElementModel> sliderElement = new List<SliderElementModel>();
			sliderElement.Add(new SliderElementModel("1"));
			sliderElement.Add(new SliderElementModel("2"));
			sliderElement.Add(new SliderElementModel("3"));
			sliderElement.Add(new SliderElementModel("4"));
			sliderElement.Add(new SliderElementModel("5"));
			sliderElement.Add(new SliderElementModel("6"));
			sliderElement.Add(new SliderElementModel("7"));
			sliderElement.Add(new SliderElementModel("8"));
			sliderElement.Add(new SliderElementModel("9"));
			sliderElement.Add(new SliderElementModel("10"));

			if (selectButton != null) {
				selectButton.SetButtonEnabled(false);
			}

			slider.Initialize(sliderItem, sliderElement, sliderList, 5);

		}

		protected void populateFiendList(List<string> friendList)
		{

			int currPos = 0;
			foreach (string friend in friendList)
			{
				UnityEngine.GameObject obj = Instantiate(sliderItem);
				if (obj != null)
				{
					obj.transform.parent = sliderList.transform;
					// currPos drops 110 before and after each item, so items sit at -110, -330,
					// -550 and onward, 220 apart.
					currPos -= 110;
					obj.transform.localPosition = new Vector3(0, currPos, 0);
					obj.transform.localScale = Vector3.one;
					currPos -= 110;
					obj.name = friend;
				}
			}

			if (friendList.Count > 3) 
			{
				slider.SetSlideable(true);
				// Three items fit without scrolling; each extra one adds 220 of travel, less 110,
				// so five friends give a bound of 330.
				slider.SetUIBounds(0, 0, 0, 220 * (friendList.Count - 3) - 110);
			}
			else
			{
				slider.SetSlideable(false);
			}
			slider.ResetUIPosToStart();
		}

		void OnSliderButtonPressed ()
		{
			if (selectButton != null) {
				selectButton.SetButtonEnabled(true);
			}
		}

		void OnSelectButtonPressed (BaseButton button)
		{
			// Shows the confirm dialog, then calls DismissDialog on the manager.
			DialogManager.GetInstance().ShowDialog(confirmDialog, DialogManager.DialogTagEnum.None);
			DialogManager.GetInstance().DismissDialog();
		}
	}
}
