namespace DorveRo.MyVegas.Mobile.Meta.Social.Views
{
	/// <summary>
	/// The data behind one element of a LinkedElementSlider; the selection lives here so it
	/// survives the element's view being rebound.
	/// </summary>
	public class SliderElementModel
	{
		public SliderElementModel()
		{
		}

		public SliderElementModel(string id)
		{
			this.id = id;
		}

		public string id;

		public bool isSelected;
	}
}
