using System.Collections.Generic;
using DorveRo.Social;
using UnityEngine;

namespace DorveRo.MyVegas.Mobile.Meta.Social.Views
{
	/// <summary>
	/// A list of elements built from one prefab, one element a model, laid out sideways under a
	/// list object. At most one element is selected: selecting one clears the others. When
	/// slideable, dragging moves the list within its bounds.
	/// </summary>
	public class LinkedElementSlider : MonoBehaviour
	{
		private readonly List<SliderElementView> views = new List<SliderElementView>();
		private GameObject list;
		private Vector3 listStartPosition;
		private bool slideable = true;
		private float minX;
		private float maxX;
		private float minY;
		private float maxY;
		private bool dragging;
		private Vector3 lastPointer;

		/// <summary>
		/// visibleCount is how many elements the list shows at once; with no more models than that,
		/// the list does not slide.
		/// </summary>
		public void Initialize(GameObject elementPrefab, List<SliderElementModel> models, GameObject list, int visibleCount)
		{
			foreach (SliderElementView old in views)
			{
				if (old != null)
				{
					Destroy(old.gameObject);
				}
			}
			views.Clear();

			this.list = list;
			listStartPosition = list.transform.localPosition;

			float x = 0f;
			float width = 0f;
			foreach (SliderElementModel model in models)
			{
				GameObject element = Instantiate(elementPrefab);
				element.transform.parent = list.transform;
				element.transform.localScale = Vector3.one;
				SliderElementView view = element.GetComponent<SliderElementView>();
				width = view.getElementSize().x;
				element.transform.localPosition = new Vector3(x, 0f, 0f);
				x += width;
				view.Initialize(model, this);
				views.Add(view);
			}

			// The list may move left until its last element is in view.
			SetUIBounds(listStartPosition.x - Mathf.Max(0f, (models.Count - visibleCount) * width), listStartPosition.y, listStartPosition.x, listStartPosition.y);
			SetSlideable(models.Count > visibleCount);
		}

		public void SetSlideable(bool canSlide)
		{
			slideable = canSlide;
			dragging = false;
		}

		/// <summary>
		/// The list's x stays between left and right, its y between top and bottom.
		/// </summary>
		public void SetUIBounds(float left, float top, float right, float bottom)
		{
			minX = Mathf.Min(left, right);
			maxX = Mathf.Max(left, right);
			minY = Mathf.Min(top, bottom);
			maxY = Mathf.Max(top, bottom);
		}

		public void ResetUIPosToStart()
		{
			if (list != null)
			{
				list.transform.localPosition = listStartPosition;
			}
		}

		public void OnElementSelectionChanged(SliderElementView changed)
		{
			if (changed.Model == null || !changed.Model.isSelected)
			{
				return;
			}
			foreach (SliderElementView view in views)
			{
				if (view != changed && view.Model != null && view.Model.isSelected)
				{
					view.setSelected(false);
				}
			}
		}

		public SliderElementModel getFirstSelectedModel()
		{
			SliderElementView view = GetSelectedView();
			return view != null ? view.Model : null;
		}

		public FacebookFriendSliderModel GetSelectedFriendModel()
		{
			return getFirstSelectedModel() as FacebookFriendSliderModel;
		}

		public IFacebookUser GetSelectedFriendInfo()
		{
			FacebookFriendSliderModel model = GetSelectedFriendModel();
			return model != null ? model.fbUser : null;
		}

		private SliderElementView GetSelectedView()
		{
			foreach (SliderElementView view in views)
			{
				if (view != null && view.Model != null && view.Model.isSelected)
				{
					return view;
				}
			}
			return null;
		}

		private void Update()
		{
			if (!slideable || list == null)
			{
				return;
			}
			if (Input.GetMouseButtonDown(0))
			{
				dragging = true;
				lastPointer = Input.mousePosition;
			}
			else if (Input.GetMouseButtonUp(0))
			{
				dragging = false;
			}
			else if (dragging)
			{
				Vector3 pointer = Input.mousePosition;
				Vector3 position = list.transform.localPosition;
				position.x = Mathf.Clamp(position.x + pointer.x - lastPointer.x, minX, maxX);
				position.y = Mathf.Clamp(position.y + pointer.y - lastPointer.y, minY, maxY);
				list.transform.localPosition = position;
				lastPointer = pointer;
			}
		}
	}
}
