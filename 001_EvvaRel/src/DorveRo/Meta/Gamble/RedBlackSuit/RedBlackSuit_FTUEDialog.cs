/*
 * Walks the player through a tutorial of up to four steps under a shroud. Awake renames the
 * dialog, shows a full shroud with no hole whose tap calls OnOk, wires the continue button and
 * enters step 1. Each continue press advances one step. Steps 1 to 3 show the matching Body/StepN
 * panel, and steps 2 and 3 move the shroud's hole to a new offset and scale. Step 4 hides every
 * panel and the shroud.
 */
using UnityEngine;

namespace DorveRo.Meta.Gamble.RedBlackSuit
{
	public class RedBlackSuit_FTUEDialog : Dialog
	{
		private const int MAX_STEPS = 4;

		private int currentStep;

		private Vector3 STEP1_SHROUD_OFFSET = Vector3.forward * 2.0f;
		private Vector3 STEP1_SHROUD_SCALE = Vector3.one * 3.0f;

		private Vector3 STEP2_SHROUD_OFFSET = new Vector3(0.0f, -300.0f, 2.0f);
		private Vector3 STEP2_SHROUD_SCALE = new Vector3(12.0f, 2.5f, 1.0f);

		private Vector3 STEP3_SHROUD_OFFSET = new Vector3(760.0f, -550.0f, 2.0f);
		private Vector3 STEP3_SHROUD_SCALE = new Vector3(4.0f, 2.5f, 1.0f);

		private const float SHROUD_ALPHA = 0.7f;




		protected override void Awake()
		{
			base.Awake();
			name = "RedBlackSuit_FTUEDialog";

			Shroud.ShroudData shroudData = new Shroud.ShroudData();
			shroudData.target = gameObject;
			shroudData.offset = STEP1_SHROUD_OFFSET;
			shroudData.scale = STEP1_SHROUD_SCALE;
			shroudData.showHole = false;
			shroudData.alpha = SHROUD_ALPHA;
			Shroud.Show(shroudData, () => OnOk());
			
			PrepareButton("NP-alphaMask", OnContinueButtonPressed);
			SetStep(1);
		}



		private void SetStep(int step)
		{
			// Steps outside 1 to MAX_STEPS are ignored, so presses after step 4 change nothing.
			// Step 1 has no case here; its shroud comes from Awake.
			if (step > 0 && step <= MAX_STEPS) {
				currentStep = step;
				ActivateStepPanel(1, currentStep == 1);
				ActivateStepPanel(2, currentStep == 2);
				ActivateStepPanel(3, currentStep == 3);

				switch (currentStep) {
					case 2: {
						Shroud.ShroudData shroudData = new Shroud.ShroudData();
						shroudData.target = gameObject;
						shroudData.offset = STEP2_SHROUD_OFFSET;
						shroudData.scale = STEP2_SHROUD_SCALE;
						shroudData.showHole = true;
						shroudData.alpha = SHROUD_ALPHA;
						shroudData.fadeIn = false;
						Shroud.SetShroudData(shroudData);
						break;
					}
					case 3: {
						Shroud.ShroudData shroudData = new Shroud.ShroudData();
						shroudData.target = gameObject;
						shroudData.offset = STEP3_SHROUD_OFFSET;
						shroudData.scale = STEP3_SHROUD_SCALE;
						shroudData.showHole = true;
						shroudData.alpha = SHROUD_ALPHA;
						shroudData.fadeIn = false;
						Shroud.SetShroudData(shroudData);
						break;
					}
					case 4: {
						Shroud.Hide();
						break;
					}
				}
			}
		}

		private void ActivateStepPanel(int step, bool activate)
		{
			GameObjectUtils.SetActiveRecursively(GameObjectUtils.GetChildGameObjectByName(gameObject, "Body/Step" + step), activate);
		}

		private ScalingButton PrepareButton(string buttonPath, BaseButton.ButtonHandlerDelegate buttonDelegate)
		{
			ScalingButton button = null;
			GameObject buttonGO = GameObjectUtils.GetChildGameObjectByName(gameObject, buttonPath);
			if (buttonGO != null) {
				button = buttonGO.GetComponent<ScalingButton>();
				// The handler is attached only when the button has no targetObject. If no object
				// exists at the path, the error is logged and null is returned.
				if (button.targetObject == null) {
					button.ButtonPressedEvent += buttonDelegate;
				}
			} else {
				PSLog.LogError(this, "Unable to find button object at path[" + buttonPath + "]");
			}
			return button;
		}

		private void OnContinueButtonPressed(BaseButton button)
		{
			SetStep(currentStep + 1);
		}

	}
}
