/*
 * Slider cell that shows a model's id as text and flips its selection when its button is pressed,
 * tinting the frame blue when selected and white when not; Initialize hooks the button once, then
 * syncs selection and label from the model each time the cell is reused.
 */
using UnityEngine;

namespace DorveRo.MyVegas.Mobile.Meta.Social.Views
{
	class ChooseFriendEntry : SliderElementView
	{
		public tk2dTextMesh text;
		public tk2dSlicedSprite frame;
	
		/// <summary>
		/// Guards the button subscription so a reused cell does not add the handler a second time.
		/// </summary>
		private bool isInitilized;
		// Use this for initialization
		public override bool Initialize(SliderElementModel model, LinkedElementSlider slider = null)
		{
			if (!isInitilized)
			{
				oneTimeInitilization();
			}

			base.Initialize(model, slider);
			setSelected(model.isSelected);

		
			if (text != null)
			{
				text.text = model.id;
				text.Commit();
			}
			return true;
		}

		public virtual void oneTimeInitilization()
		{
			ScalingButton button = gameObject.transform.GetComponent<ScalingButton>();

			if (button != null)
			{
				button.ButtonPressedEvent += OnSelectButtonPressed;
			}
			isInitilized = true;
		}

		void OnSelectButtonPressed(BaseButton button)
		{
			setSelected(!model.isSelected);
			processSelectedElement();
		}

		public override void setSelected(bool isNowSelected)
		{
			// Highlight the frame when selected
			if (isNowSelected)
			{
				model.isSelected = true;
				frame.color = Color.blue;
			} 
			else 
			{
				model.isSelected = false;
				frame.color = Color.white;
			}
		}
}
}
