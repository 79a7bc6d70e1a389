using UnityEngine;

namespace DorveRo.MyVegas.Mobile.Meta.Social.Views
{
	/// <summary>
	/// The view of one slider element: it shows its model and reports a selection to its slider.
	/// </summary>
	public class SliderElementView : MonoBehaviour
	{
		/// <summary>
		/// Width and height of one element, in the list's local units; the slider lays elements out
		/// by it.
		/// </summary>
		public Vector2 elementSize = new Vector2(220f, 220f);

		protected SliderElementModel model;

		protected LinkedElementSlider slider;

		public SliderElementModel Model
		{
			get { return model; }
		}

		public virtual bool Initialize(SliderElementModel model, LinkedElementSlider slider = null)
		{
			this.model = model;
			this.slider = slider;
			return true;
		}

		public virtual void setSelected(bool isNowSelected)
		{
			model.isSelected = isNowSelected;
		}

		/// <summary>
		/// Tells the slider that this element's selection changed.
		/// </summary>
		public void processSelectedElement()
		{
			if (slider != null)
			{
				slider.OnElementSelectionChanged(this);
			}
		}

		public Vector2 getElementSize()
		{
			return elementSize;
		}
	}
}
