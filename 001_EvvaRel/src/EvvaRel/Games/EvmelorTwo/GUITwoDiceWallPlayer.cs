/*
 * Draws on-screen buttons that preview ten dice-wall roll animations with their particle effects
 * and sounds. Start caches the button sizes, the Animator and the effect children of both dice.
 * Each OnGUI pass resets the roll flags and draws ten roll buttons plus two toggles. Clicking a
 * roll button loads its DiceHit prefab. Once loaded, it plays the matching Animator state, the
 * particle set chosen by the toggles, and the sounds.
 */
using System.Diagnostics;
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.EvmelorTwo
{
	public class GUITwoDiceWallPlayer : MonoBehaviour
	{
		Animator diceAnim;
		string diceAnimName; 

		/// <summary>
		/// A fifth of the screen wide and a fifteenth tall, set in Start.
		/// </summary>
		float buttonWidth;
		float buttonHeight;
		/// <summary>
		/// When true, fire trails and the flame throw sound replace wind trails and the whoosh.
		/// </summary>
		bool useFireTrail = false;

		/// <summary>
		/// When true, the doubles effects and the big sparkle sound replace the resolve effects and
		/// the normal sparkle.
		/// </summary>
		bool rollDoubles = false; // flag to roll doubles or not

		/// <summary>
		/// The last hit-effect instance, destroyed before each new roll so only one exists.
		/// </summary>
		GameObject fx;
		/// <summary>
		/// Index 0 is the first die (Box001), index 1 the second (Box002).
		/// </summary>
		GameObject[] resolveFX = new GameObject[2];
		GameObject[] doublesFX = new GameObject[2];
		GameObject[] windTrailFX = new GameObject[2];
		GameObject[] fireTrailFX = new GameObject[2];

		// sound delay
		readonly float[] delays = new float[] { 0.62f, 0.62f, 0.58f, 0.56f, 0.63f, 0.63f, 0.67f, 0.50f, 0.50f, 0.54f, };

		void Start()
		{
			buttonWidth  = ScreenUtils.screenWidth / 5f;
			buttonHeight = ScreenUtils.screenHeight / 15f;

			diceAnim = transform.GetComponent<Animator>();

			Trace.TraceInformation("GET FXs");
			// These paths must match the dice model hierarchy; a missing child gives a null
			// reference here.
			resolveFX[0]  = transform.FindChild("Box001/node/mesh/Dice01ResolveEffect").gameObject;
			resolveFX[1]  = transform.FindChild("Box002/node/mesh/Dice02ResolveEffect").gameObject;
			doublesFX[0]  = transform.FindChild("Box001/node/mesh/Dice01DoublesEffect").gameObject;
			doublesFX[1]  = transform.FindChild("Box002/node/mesh/Dice02DoublesEffect").gameObject;
			windTrailFX[0] = transform.FindChild("Box001/node/mesh/WindTrail").gameObject;
			windTrailFX[1] = transform.FindChild("Box002/node/mesh/WindTrail").gameObject;
			fireTrailFX[0] = transform.FindChild("Box001/node/mesh/FireTrail").gameObject;
			fireTrailFX[1] = transform.FindChild("Box002/node/mesh/FireTrail").gameObject;
		}

		void clearAnimBools()
		{
			diceAnim.SetBool("Roll01",false);
			diceAnim.SetBool("Roll02",false);
			diceAnim.SetBool("Roll03",false);
			diceAnim.SetBool("Roll04",false);
			diceAnim.SetBool("Roll05",false);
			diceAnim.SetBool("Roll06",false);
			diceAnim.SetBool("Roll07",false);
			diceAnim.SetBool("Roll08",false);
			diceAnim.SetBool("Roll09",false);
			diceAnim.SetBool("Roll10",false);
		}
		
		private void OnGUI()
		{
			// Runs on every GUI event, so all ten Roll flags go false each pass. A flag set in a
			// load callback stays true only until the next pass.
			clearAnimBools();
			GUI.color = Color.white;
			for (int i = 1; i < 11; i++)
			{
				// Builds the two-digit suffix, e.g. 3 → "03" and 10 → "10", matching Roll03 and
				// FX/DiceHit03.
				string animNumber = (i == 10)? "10": "0"+i;
				// Buttons stack down the left edge: with buttonHeight 100, button 3 sits at 60 +
				// 105 × 2 = 270.
				if (GUI.Button(new Rect(10, 60+(buttonHeight+5)*(i-1), buttonWidth, buttonHeight), "Dice Anim" + animNumber))
				{
					Destroy(fx);
					diceAnimName = "Roll" + animNumber;
					// Copied into a local so the load callback uses this button's number.
					int animationNum = i;

					AssetBundleManager.GetAssetFromBundle<GameObject>
					(ConfigManager.Config.GetBundleForGame("Evmelor2"), "FX/DiceHit"+animNumber,
					(prefab) =>
					{
						fx = GameObject.Instantiate(prefab);
						fx.transform.parent = transform;

                        // Once the prefab has loaded and been parented under this object, sets the
                        // flag and plays the state directly.
                        diceAnim.SetBool(diceAnimName, true);
                        diceAnim.Play(diceAnimName);
                        PlayParticleEffect();
                        PlaySounds(animationNum);
					});
				}
			}

			// A toggle shows red while on. Both toggles sit at the right edge, in the second and
			// third button rows.
			GUI.color = rollDoubles? Color.red: Color.white;
			if (GUI.Button(new Rect(ScreenUtils.screenWidth-buttonWidth, 60+(buttonHeight+5), buttonWidth, buttonHeight), "Doubles FX"))
			{
				rollDoubles = !rollDoubles;
			}

			GUI.color = useFireTrail? Color.red: Color.white;
			if (GUI.Button(new Rect(ScreenUtils.screenWidth-buttonWidth, 60+(buttonHeight+5)*2, buttonWidth, buttonHeight), "Fire Trails"))
			{
				useFireTrail = !useFireTrail;
			}
		}

		/// <summary>
		/// Each die shows either its doubles or its resolve effect, and either fire or wind trail,
		/// per the toggles. The other objects are deactivated.
		/// </summary>
		private void PlayParticleEffect()
		{
			doublesFX[0].SetActive(rollDoubles);
			doublesFX[1].SetActive(rollDoubles);
			resolveFX[0].SetActive(!rollDoubles);
			resolveFX[1].SetActive(!rollDoubles);
			fireTrailFX[0].SetActive(useFireTrail);
			fireTrailFX[1].SetActive(useFireTrail);
			windTrailFX[0].SetActive(!useFireTrail);
			windTrailFX[1].SetActive(!useFireTrail);

		
			if( rollDoubles)
			{
				PlayParticles(doublesFX[0].GetComponentsInChildren<ParticleSystem>());
				PlayParticles(doublesFX[1].GetComponentsInChildren<ParticleSystem>());
			}
			else
			{
				PlayParticles(resolveFX[0].GetComponentsInChildren<ParticleSystem>());
				PlayParticles(resolveFX[1].GetComponentsInChildren<ParticleSystem>());
			}

			if( useFireTrail)
			{
				fireTrailFX[0].GetComponent<ParticleSystem>().Play();
				fireTrailFX[1].GetComponent<ParticleSystem>().Play();
			}
			else
			{
				windTrailFX[0].GetComponent<ParticleSystem>().Play();
				windTrailFX[1].GetComponent<ParticleSystem>().Play();
			}
		}

		private void PlayParticles(ParticleSystem[] pSys)
		{
			foreach( ParticleSystem ps in pSys)
			{
				ps.Play ();
			}
		}

        private void PlaySounds(int animationNum)
        {
            // Picks the wall sound as an offset from diceWall01 (roll 1 → diceWall01) and delays
            // it by the matching entry in delays, which holds one value per roll.
            SoundManager.GetInstance().PlaySoundEffect(
            ConfigManager.Config.GetBundleForGame("Evmelor2"),
            SoundList.SFX_evmelor2_diceWall01 + (animationNum - 1),
            volume: 0.5f,
            delay: delays[animationNum - 1]);
        
            if (useFireTrail)
            {
                SoundManager.GetInstance().PlaySoundEffect(
                ConfigManager.Config.GetBundleForGame("Evmelor2"),
                SoundList.SFX_evmelor2_diceThrowFlame,
                volume: 0.5f);
            }
            else
            {
                SoundManager.GetInstance().PlaySoundEffect(
                ConfigManager.Config.GetBundleForGame("Evmelor2"),
                SoundList.SFX_evmelor2_diceThrowWhoosh,
                volume: 0.5f);            
            }

            // The sparkle sound plays 2.8 seconds after the roll, in its big version for doubles.
            if (rollDoubles)
            {
                SoundManager.GetInstance().PlaySoundEffect(
                ConfigManager.Config.GetBundleForGame("Evmelor2"),
                SoundList.SFX_evmelor2_diceSparkleBig,
                volume: 0.5f, delay: 2.8f);
            }
            else
            {
                SoundManager.GetInstance().PlaySoundEffect(
                ConfigManager.Config.GetBundleForGame("Evmelor2"),
                SoundList.SFX_evmelor2_diceSparkle,
                volume: 0.5f, delay: 2.8f);
            }

        
        }
	}
}
