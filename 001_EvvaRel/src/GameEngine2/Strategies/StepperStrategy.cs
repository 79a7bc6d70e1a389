/*
 * Implements a two-button value stepper: an array of valid values, an index into it bounded by a
 * minimum and a maximum index, and up and down buttons that move the index by one. Init wires the
 * button callbacks, writes the title and puts the index at its minimum; after that every index
 * change goes through the CurrentValueIndex setter, which clamps it, writes the formatted value
 * into the value text mesh and enables each button only when a step that way is possible. The
 * up-button lock is kept on the button itself and checked before stepping up, separately from
 * enabling.
 */
using UnityEngine;

namespace GameEngine2.Strategies
{
	public abstract class AStepperStrategy : AViewStrategy
	{
		public abstract void Init();
		public abstract void UpButtonPressed();
		public abstract void LockedUpButtonPressed();
		public abstract void DownButtonPressed();
		public abstract void LockedDownButtonPressed();

		public virtual UIElementButtonStrategy UpButton { get; set; }
		public virtual UIElementButtonStrategy DownButton { get; set; }
		
		public virtual GameObject TitleObject { get; set; }
		public virtual GameObject ValueObject { get; set; }
		
		public virtual bool UpButtonEnabled { get; set; }
		public virtual bool UpButtonLocked { get; set; }
		public virtual bool DownButtonEnabled { get; set; }
		
		public virtual int[] ValidValues { get; set; }
		public virtual int CurrentValueIndex { get; set; }
		public virtual int MinimumValueIndex { get; set; }
		public virtual int MaximumValueIndex { get; set; }
		public virtual string TitleValue { get; set; }
	}

	public class StepperStrategy : AStepperStrategy
	{
		protected UIElementButtonStrategy upButton;
		protected UIElementButtonStrategy downButton;
		
		protected GameObject titleObject;
		protected GameObject valueObject;
		
		/// <summary>
		/// The three index fields point into validValues; the setter expects MinimumValueIndex
		/// &lt;= MaximumValueIndex &lt; ValidValues.Length.
		/// </summary>
		protected int[] validValues;
		protected int currentValueIndex;
		protected int minimumValueIndex;
		protected int maximumValueIndex;
		protected string titleValue;

		public StepperStrategy ()
		{
		}

		/// <summary>
		/// Needs UpButton, DownButton, TitleObject and ValueObject set first. A subclass that
		/// supplies ValidValues and the index bounds fills them before calling this, because the
		/// last step applies MinimumValueIndex through the setter, which renders the value and
		/// button states.
		/// </summary>
		public override void Init()
		{
			StartCoroutine(UpButton.Init());
			StartCoroutine(DownButton.Init());
			
			UpButton.setButtonPressedEvent(delegate(BaseButton btn)
			                               {
				UpButtonPressed();
			});
			
			UpButton.setLockedButtonPressedEvent(delegate(BaseButton btn)
			                                     {
				LockedUpButtonPressed();
			});
			
			DownButton.setButtonPressedEvent(delegate(BaseButton btn)
			                                 {
				DownButtonPressed();
			});
			
			DownButton.setLockedButtonPressedEvent(delegate(BaseButton btn)
			                                       {
				LockedDownButtonPressed();
			});

			tk2dTextMesh textMesh = TitleObject.GetComponent<tk2dTextMesh>();
			tk2dTextMeshUtils.SetText(textMesh, TitleValue);

			// Unlocked by default; a subclass can relock after this returns, as the bet-per-line
			// stepper does.
			UpButtonLocked = false;

			// Without values there is nothing to show, so the index, text and button states are
			// left as they were.
			if (ValidValues != null)
			{
				CurrentValueIndex = MinimumValueIndex;
			}
		}

		/// <summary>
		/// The setter does the bounds check, so pressing up at MaximumValueIndex leaves the index
		/// unchanged.
		/// </summary>
		public override void UpButtonPressed()
		{
			if (!UpButtonLocked)
			{
				CurrentValueIndex++;
			}
		}

		/// <summary>
		/// Empty hooks for presses on a locked button; subclasses override them.
		/// </summary>
		public override void LockedUpButtonPressed()
		{

		}

		/// <summary>
		/// No lock check going down; the setter's clamp to MinimumValueIndex keeps the index from
		/// dropping below the floor.
		/// </summary>
		public override void DownButtonPressed()
		{
			CurrentValueIndex--;
		}

		public override void LockedDownButtonPressed()
		{

		}

		#region Properties
		
		public override UIElementButtonStrategy UpButton
		{
			get { return upButton; }
			set { upButton = value; }
		}
		
		public override UIElementButtonStrategy DownButton
		{
			get { return downButton; }
			set { downButton = value; }
		}
		
		public override GameObject TitleObject
		{
			get { return titleObject; }
			set { titleObject = value; }
		}
		
		public override GameObject ValueObject
		{
			get { return valueObject; }
			set { valueObject = value; }
		}
		
		public override bool UpButtonEnabled
		{
			get
			{
				return upButton.ButtonComponent.IsEnabled;
			}
			
			set
			{
				upButton.ButtonComponent.SetButtonEnabled(value);
			}
		}
		
		/// <summary>
		/// No backing field: the lock lives on the up button, so this property and the button
		/// always agree.
		/// </summary>
		public override bool UpButtonLocked
		{
			get
			{
				return upButton.IsLocked;
			}
			set
			{
				upButton.IsLocked = value;
			}
		}
		
		public override bool DownButtonEnabled
		{
			get
			{
				return downButton.ButtonComponent.IsEnabled;
			}
			
			set
			{
				downButton.ButtonComponent.SetButtonEnabled(value);
			}
		}

		public override int[] ValidValues
		{
			get { return validValues; }
			set { validValues = value; }
		}

		/// <summary>
		/// Stores the raw value first, so with ValidValues null the field keeps whatever was set.
		/// Otherwise it clamps: with Minimum 1, Maximum 4 and eight values, 0 becomes 1 and 6
		/// becomes 4. The array-length check is an else branch of the maximum check, so
		/// MaximumValueIndex must itself be a valid index.
		/// </summary>
		public override int CurrentValueIndex {
			get { return currentValueIndex; }
			set {
				currentValueIndex = value;

				if(ValidValues == null)
				{
					System.Diagnostics.Trace.TraceWarning("StepperStrategy.SetCurrentValueIndex: ValidValues is null.");
					return;
				}

				// Make sure the currentValueIndex is within the valid range
				if(currentValueIndex < MinimumValueIndex)
				{
					System.Diagnostics.Trace.TraceWarning("StepperStrategy.SetCurrentValueIndex: currentValueIndex less than MinimumValueIndex. Using MinimumValueIndex.");
					currentValueIndex = MinimumValueIndex;
				}
				if(currentValueIndex > MaximumValueIndex)
				{
					System.Diagnostics.Trace.TraceWarning("StepperStrategy.SetCurrentValueIndex: currentValueIndex greater than MaximumValueIndex. Using MaximumValueIndex.");
					currentValueIndex = MaximumValueIndex;
				}
				else if(currentValueIndex > ValidValues.Length - 1)
				{
					System.Diagnostics.Trace.TraceWarning("StepperStrategy.SetCurrentValueIndex: currentValueIndex out of range. Using maximum value available.");
					currentValueIndex = ValidValues.Length -1;
				}

				int displayValue = ValidValues[currentValueIndex];

				tk2dTextMesh textMesh = ValueObject.GetComponent<tk2dTextMesh>();
				tk2dTextMeshUtils.SetText(textMesh, NumberFormatter.FormatNumber(displayValue, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2));

				// Set the Up/Down buttons
				DownButtonEnabled = (currentValueIndex > MinimumValueIndex);
				// At index 4 with Maximum 4, up is disabled and down stays enabled.
				UpButtonEnabled = (currentValueIndex < MaximumValueIndex);
			}
		}

		public override int MinimumValueIndex {
			get { return minimumValueIndex; }
			set { minimumValueIndex = value; }
		}

		public override int MaximumValueIndex {
			get { return maximumValueIndex; }
			set { maximumValueIndex = value; }
		}

		public override string TitleValue {
			get { return titleValue; }
			set { titleValue = value; }
		}
		#endregion

	}
}
