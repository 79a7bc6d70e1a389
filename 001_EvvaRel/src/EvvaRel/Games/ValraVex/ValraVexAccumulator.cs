/*
 * Drives a five-slot meter for the wheel bonus: a row of count icons plus a fill bar that slides
 * open with the tray. Initialize must run before SetCountIcon, which creates the icons every other
 * method indexes. Accumulate2 and AccumulateAll raise CurrentAccumulation and run
 * accumulateAnimations, which fills icons, grows the meter and closes the bar. coResetAccumulation
 * waits on the shared accumulateAnimRunning flag before emptying everything. UpdateTo recolors the
 * meter and icons for a level from 0 to 2.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvvaRel.Framework;
using EvvaRel.Audio;

namespace EvvaRel.Games.ValraVex
{

	public class ValraVexAccumulator: BaseAccumulator
	{
		public GameObject CountIconPrefab;

		private GameObject frameBackground;

		/// <summary>
		/// Holds iconCount entries, created in SetCountIcon. Index 0 is the leftmost icon.
		/// </summary>
		private GameObject[] countIcons;
		private GameObject countIconContainer;

		private GameObject iconSparkleBurstPrefab;

		const int iconCount = 5;
		
		public override void Initialize(GameObject accumIconPrefab = null, GameObject meterEffectPrefab = null)
		{
			base.Initialize(accumIconPrefab, meterEffectPrefab);
			SetDescriptionText("Wheel Bonus");
			frameBackground = bar.transform.Find("Accum_frame_fill").gameObject;
			// The meter total equals the icon count, so a full meter means all five icons are
			// filled.
			AccumulationTotal = iconCount;
		}

		public void SetCountIcon(GameObject ctIconPrefab, GameObject ctIconEmptyPrefab, GameObject ctIconSparkleBurstPrefab)
		{
			countIcons = new GameObject[iconCount];
			countIconContainer = bar.AddNewObjectAndPosition();
			// The container starts offset to the left. showBar slides it 370 units right, and
			// hideBar slides it back.
			countIconContainer.transform.localPosition = new Vector3(-310, 20 ,0);
			iconSparkleBurstPrefab = ctIconSparkleBurstPrefab;
			for (int i = 0; i < iconCount; ++i) {
				countIcons[i] = GameObjectUtils.AddAndPosition(CountIconPrefab, countIconContainer);
				countIcons[i].GetComponent<CountIcon>().Initialize(ctIconPrefab, ctIconEmptyPrefab, ctIconSparkleBurstPrefab);
				// Icons are spaced 90 units apart, at X offsets 0, 90, 180, 270 and 360. They
				// start hidden until the bar opens.
				countIcons[i].transform.Translate(new Vector3(i * 90, 0, 0));

				countIcons[i].GetComponent<CountIcon>().SetVisible(false);
			}

		}

		private IEnumerator fadeIcons(bool fadeIn, float delay = 0)
		{
			yield return new WaitForSeconds(delay);
			foreach(GameObject countObject in countIcons)
			{
				countObject.GetComponent<CountIcon>().Fade(fadeIn, 0.15f);
			}
		}
		
		/// <summary>
		/// Sets state with no animation. Accumulation must be from 0 to 5, because it indexes
		/// countIcons. Icons past that count are not cleared here. Example: 3 fills icons 0–2 and
		/// sets the meter to 0.6.
		/// </summary>
		public override void SetAccumulation(int accumulation)
		{
			CurrentAccumulation = accumulation;
			for (int i = 0; i < accumulation; ++i) {
				countIcons[i].GetComponent<CountIcon>().SetIcon(true);
			}

			setMeterFill((accumulation/ (float)AccumulationTotal));
		}
		
		protected override IEnumerator coResetAccumulation ()
		{
			// Waits out any fill animation, so the reset cannot overlap icons still being filled.
			while(accumulateAnimRunning)
				yield return null;
			
			// The meter drain is not awaited, so it runs alongside the icon sequence below.
			StartCoroutine(meterFillTo(0));



			// A full meter gets the burst sequence. Any lower count is cleared at once.
			if(CurrentAccumulation == AccumulationTotal)
			{
				if(!barIsOpen)
					yield return StartCoroutine(showBar());
				yield return new WaitForSeconds(0.2f);
				// Runs right to left. Each icon sparkles, waits 0.5 s, then fades its filled
				// sprite. All five take about 2.5 s before the tray closes.
				for(int i = countIcons.Length - 1; i>=0; i--) 
				{
					GameObject countIcon = countIcons[i];
					GameObject iconFilled = countIcon.transform.FindChild("CountFilled(Clone)").gameObject;
				


					if(iconSparkleBurstPrefab!=null)
					{
						GameObject iconParticle = GameObjectUtils.AddAndPosition(iconSparkleBurstPrefab,countIcon);
						iconParticle.transform.Translate(new Vector3(0,0,-100));
					}

					yield return new WaitForSeconds(0.4f);

					yield return new WaitForSeconds(0.1f);

					tk2dSpriteUtils.AlphaTo(iconFilled.GetComponent<tk2dSprite>(), 0);
					countIcon.GetComponent<CountIcon>().SetIcon(false);
				}
				yield return new WaitForSeconds(0.5f);

				CloseTray();

			}
			else
			{
				foreach(GameObject countIcon in countIcons)
				{
					countIcon.GetComponent<CountIcon>().SetIcon(false);
				}
			}


			// Zeroed after the animations, so the full check above still sees the old count.
			CurrentAccumulation = 0;
		}

		public IEnumerator Accumulate2(int amount)
		{
			// A one-second lead-in, then a wait for any running fill. The amount is added whole
			// once the meter is below its total.
			yield return new WaitForSeconds(1);
			while(accumulateAnimRunning)
				yield return null;
			if(CurrentAccumulation < AccumulationTotal){
				CurrentAccumulation += amount;
				yield return StartCoroutine(accumulateAnimations(amount));
			}
		}
		
		public IEnumerator AccumulateAll()
		{
			// Fills only what is missing. For example, at 2 of 5 it animates 3 icons and sets the
			// count to 5.
			int iconsAccumulated = AccumulationTotal-CurrentAccumulation;
			CurrentAccumulation = AccumulationTotal;
			if(iconsAccumulated > 0)
				yield return StartCoroutine(accumulateAnimations(iconsAccumulated));
		}
		
		protected override IEnumerator accumulateAnimations(int IconsAccumulated)
		{
			// Setting this flag makes Accumulate2 and coResetAccumulation wait until the fill
			// completes.
			accumulateAnimRunning = true;
			StartCoroutine(showBar());
			yield return new WaitForSeconds(transitionTime);


			foreach(GameObject icon in countIcons)
			{
				// Fills the first unfilled icons in order. Already-filled icons are skipped
				// without using up the count. Each newly filled icon plays one sound.
				if(IconsAccumulated > 0)
				{
					if(!icon.GetComponent<CountIcon>().IsFilled)
					{
						SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Valravex"), SoundList.ValraVex_ReelIndex53, 0.5f);
						icon.GetComponent<CountIcon>().FillIcon();
						IconsAccumulated--;
					}
				}
				else
				{
					break;
				}
			}


			yield return new WaitForSeconds(0.3f);

			// activate fill particle effect
			if(null != meterEffectPrefab)
			{
				GameObject meterEffect = meterEffectPrefab.AddAndPosition(meter);
				meterEffect.transform.Translate(new Vector3(-103, 0, -100));
			}

			yield return new WaitForSeconds(0.4f);

			// The meter grows to the new fraction, for example 4 / 5 = 0.8.
			yield return StartCoroutine(meterFillTo((CurrentAccumulation/ (float)AccumulationTotal)));
			
			// Skips the delayed close while the bar is already opening or closing.
			if(!barInTransition)
				yield return StartCoroutine(waitThenCloseBar(0.2f));
			
			accumulateAnimRunning = false;
		}

		protected override IEnumerator showBar()
		{
			// Leaves early when the bar is already open, moving or locked, so the container is not
			// slid a second time.
			if(barIsOpen || barInTransition || barLocked)
				yield break;

			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_settings_button_toggle, 0.5f);
			// The icons fade in 0.2 s after the slide starts, while the container and the bar open
			// together.
			StartCoroutine(fadeIcons(true,0.2f));
			countIconContainer.transform.localPositionTo(transitionTime, new Vector3(countIconContainer.transform.localPosition.x + 370, countIconContainer.transform.localPosition.y, countIconContainer.transform.localPosition.z), false);
			yield return StartCoroutine(Base_BaseAccumulator_showBar());
		}

		protected override void hideBar()
		{
			// Mirrors showBar's slide of 370 units. The icons fade out with no delay.
			countIconContainer.transform.localPositionTo(transitionTime, new Vector3(countIconContainer.transform.localPosition.x - 370, countIconContainer.transform.localPosition.y, countIconContainer.transform.localPosition.z), false);
			StartCoroutine(fadeIcons(false));
			base.hideBar();
		}

		/// <summary>
		/// Levels 0–2 show as "Level 1" to "Level 3". Any other value gets a fallback label.
		/// </summary>
		public void SetText(int lv) {
			if(lv == 0) {
				SetDescriptionText("Level 1");
			} else if (lv == 1) {
				SetDescriptionText("Level 2");
			} else if (lv == 2) {
				SetDescriptionText("Level 3");
			} else {
				SetDescriptionText("MISSINGNO");
			}
		}

		public void UpdateTo(int level)
		{
			// For each level this sets the accumulator icon sprite and position, the frame tint,
			// the meter wedge color and the filled-icon color. Each icon keeps its current alpha,
			// so faded icons stay faded. A level outside 0–2 leaves the visuals unchanged and only
			// updates the text.
			switch(level)
			{
			case 0:
				//Change icon
				accumIconInstance.GetComponent<tk2dSprite>().SetSprite("roundelleIconDax_valraVex");
				accumIconInstance.transform.localPosition = new Vector3(-18, 24, -10);
				//Change frame
				frameBackground.GetComponent<tk2dSlicedSprite>().color = new Color(0.81f, 0.72f, 1);
				frameBackground.GetComponent<tk2dSlicedSprite>().Build();
				//Change meter fill
				meterFill.GetComponent<WheelWedge>().color = new Color(0.9f, 0.05f, 1);
				meterFill.GetComponent<WheelWedge>().Build();
				//Change count icon color
				for (int i = 0; i < countIcons.Count(); ++i) {
					(countIcons[i].transform.Find("CountFilled(Clone)").GetComponent<tk2dSprite>()).color =new Color(183f/255f, 47f/255f, 248f/255f, countIcons[i].transform.Find("CountFilled(Clone)").GetComponent<tk2dSprite>().color.a);

				}

				break;
			case 1:
				//Change icon
				accumIconInstance.GetComponent<tk2dSprite>().SetSprite("roundelleIconFinn_valraVex");
				accumIconInstance.transform.localPosition = new Vector3(-18, 21, -10);
				//Change frame
				frameBackground.GetComponent<tk2dSlicedSprite>().color = new Color(1, 0.84f, 0.2f);
				frameBackground.GetComponent<tk2dSlicedSprite>().Build();
				//Change meter fill
				meterFill.GetComponent<WheelWedge>().color = new Color(0.14f, 0.73f, 0.2f);
				meterFill.GetComponent<WheelWedge>().Build();
				//Change count icon color
				for (int i = 0; i < countIcons.Count(); ++i) {
					(countIcons[i].transform.Find("CountFilled(Clone)").GetComponent<tk2dSprite>()).color =new Color(42f/255f, 224f/255f, 73f/255f, countIcons[i].transform.Find("CountFilled(Clone)").GetComponent<tk2dSprite>().color.a);
				}
				break;
			case 2:
				//Change icon
				accumIconInstance.GetComponent<tk2dSprite>().SetSprite("roundelleIconCat_valraVex");
				accumIconInstance.transform.localPosition = new Vector3(-9, 22, -10);
				//Change frame
				frameBackground.GetComponent<tk2dSlicedSprite>().color = new Color(0.41f, 0.74f, 0.98f);
				frameBackground.GetComponent<tk2dSlicedSprite>().Build();
				//Change meter fill
				meterFill.GetComponent<WheelWedge>().color = new Color(0.97f, 0.29f, 0.18f);
				meterFill.GetComponent<WheelWedge>().Build();
				//Change count icon color
				for (int i = 0; i < countIcons.Count(); ++i) {
					(countIcons[i].transform.Find("CountFilled(Clone)").GetComponent<tk2dSprite>()).color =new Color(248f/255f, 76f/255f, 47f/255f, countIcons[i].transform.Find("CountFilled(Clone)").GetComponent<tk2dSprite>().color.a);
				}
				break;
			}
			SetText(level);
		}
	}
}
