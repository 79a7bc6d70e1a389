/*
 * Plays a big win celebration for a win level named Win_01 to Win_24 and a total amount. The
 * level's two-digit number picks a roll-up duration and a sound duration from parallel tables.
 * Levels 1 to 17 roll up the amount while the level sound plays; higher levels first play a hit
 * sound, and Win_24 also spawns fireworks. The roll-up shows the assigned win dialogue and counts
 * its text from zero to the total. CleanUp stops the current sound, hides the dialogue and
 * destroys the fireworks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvvaRel.Audio;

namespace EvvaRel.Games.Garvetra.Common
{
	public class GarvetraWinCelebrations : IManagedFx
	{
		private const float BLOCKING_PANEL_Z_OFFSET = 0.0f;
		
		private const float COINS_Z_OFFSET = -5.0f;

		private const float WINDOW_Z_OFFSET = -10.0f;

		private const float FIREWORKS_Z_OFFSET = -20.0f;

		private const float DOOBER_COLLIDER_Z_OFFSET = -250.0f;
		
		private static Dictionary<string, int> esv;

		/// <summary>
		/// Must be "Win_" followed by two digits from 01 to 24, because Play parses characters 4
		/// and 5 and indexes 24-entry tables.
		/// </summary>
		private string m_level;
		private long m_totalWin;
		/// <summary>
		/// Assigned from outside. When it is null, no roll-up is shown, but the sounds and waits
		/// still run.
		/// </summary>
		public GameObject winDialoguePrefab;
		private List<GameObject> m_ObjectsToClear = new List<GameObject>();
		/// <summary>
		/// Name of the last sound started, kept so CleanUp can stop it.
		/// </summary>
		private string soundToStop = string.Empty;

		/// <summary>
		/// Seconds to wait for each level's sound, indexed by level number minus one and parallel
		/// to rollUpLenghts.
		/// </summary>
		private float[] soundsLenghts = new float[] {
			0.996f,
			1.068f,
			1.392f,
			1.5f,
			1.932f,
			2.544f,
			3.768f,
			4.38f,
			4.74f,
			6.288f,
			8.34f,
			11.472f,
			14.172f,
			17.268f,
			20.58f,
			23.568f,
			25.98f,
			28.86f,
			33.036f,
			34.08f,
			37.5f,
			55.644f,
			55.644f,
			55.644f
		};

		/// <summary>
		/// Roll-up duration in seconds per level, with the same indexing.
		/// </summary>
		private float[] rollUpLenghts = new float[] {
			0.4f,
			0.7f,
			1.02f,
			1.16f,
			1.52f,
			2.14f,
			2.96f,
			3.8f,
			4f,
			5.8f,
			7.73f,
			10.55f,
			13.2f,
			16.7f,
			20.05f,
			22.9f,
			25.35f,
			27.86f,
			31.6f,
			32.96f,
			36.38f,
			55.2f,
			55.2f,
			55.2f
		};

		/// <summary>
		/// Only level and totalWin are kept; the other parameters are not stored.
		/// </summary>
		public GarvetraWinCelebrations(string level, long totalWin, bool isFreeSpin = false, long claimID = long.MinValue, bool playSFX = true)
        {
            m_totalWin = totalWin;
			m_level = level;
        }

		public string Group {
			get;
			set;
		}

		#region IManagedFx

		public FxCoroutainer	Coroutainer
		{
			get;
			set;
		}

		public IEnumerator CleanUp ()
		{
			yield return null;

			SoundManager.GetInstance().StopSoundEffect(soundToStop);

			if (winDialoguePrefab) {
				winDialoguePrefab.transform.Find("WinAmount").gameObject.SetActive(false);
				winDialoguePrefab.SetActive(false);
			}
			
			foreach(var obj in m_ObjectsToClear)
				Object.Destroy(obj);
		}

		public IEnumerator Play(fxCompleteCallback completeCallback)
		{
			// For example, "Win_07" gives "07", which is index 6, a 2.96 second roll-up and a
			// 3.768 second sound wait.
			int index = int.Parse(m_level.Substring(4,2))-1;
			float rollUpTime = rollUpLenghts[index];
			float soundTime = soundsLenghts[index];

			switch (m_level) {

				case "Win_01":
				case "Win_02":
				case "Win_03":
				case "Win_04":
				case "Win_05":
				case "Win_06":
				case "Win_07":
				case "Win_08":
				case "Win_09":
				case "Win_10":
				case "Win_11":
				case "Win_12":
				case "Win_13":
				case "Win_14":
				case "Win_15":
				case "Win_16":
				case "Win_17":
				
					// ShowWinTextOverlay returns right after starting the count, so the sound
					// plays while the amount is still rolling up.
					yield return Coroutainer.StartCoroutine(ShowWinTextOverlay(rollUpTime));
	
					soundToStop = "garvetra_" + m_level;
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), "audio/" + soundToStop, 0.5f, loopBgm: false);
					
					yield return new WaitForSeconds(soundTime);
					SoundManager.GetInstance().StopLoopingSoundEffect(soundToStop);
				break;
				
				// These levels play a hit sound for 2.4 seconds before the roll-up.
				case "Win_18":
				case "Win_19":
				case "Win_20":
				case "Win_21":
				
					soundToStop = "garvetra_hitP1";
					
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), 
						"audio/" + soundToStop, 0.5f, loopBgm: false);
					
					yield return new WaitForSeconds(2.4f);
					
					SoundManager.GetInstance().StopLoopingSoundEffect(soundToStop);
					
					yield return Coroutainer.StartCoroutine(ShowWinTextOverlay(rollUpTime));
			
					soundToStop = "garvetra_" + m_level;
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), "audio/" + soundToStop, 0.5f, loopBgm: false);
					yield return new WaitForSeconds(soundTime);
					SoundManager.GetInstance().StopLoopingSoundEffect(soundToStop);
				break;
				
				// The top three levels use a different hit sound for 1.9 seconds. All three then
				// play the Win_24 sound for their own sound time.
				case "Win_22":
				case "Win_23":
				case "Win_24":
				
					soundToStop = "garvetra_hitP2";
					
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), 
						"audio/" + soundToStop, 0.5f, loopBgm: false);
					
					yield return new WaitForSeconds(1.9f);
					
					SoundManager.GetInstance().StopLoopingSoundEffect(soundToStop);
					
					yield return Coroutainer.StartCoroutine(ShowWinTextOverlay(rollUpTime));
						
					if (m_level == "Win_24") {
						// Fireworks appear only at the top level. The prefab is anchored
						// lower-center and kept so CleanUp can destroy it.
						yield return AssetBundleManager.GetAssetFromBundle<GameObject> (ConfigManager.Config.GetBundleForGame ("CommonGarvetra"), "FX/GarvetraFireworksCelebration01", 
							delegate (GameObject prefab) {
								GameObject goFireworks = ViewManager.GetInstance().GetCurrentViewController().InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.LowerCenter);
								m_ObjectsToClear.Add(goFireworks);
							}, false, false, false, true);
					}
					
					soundToStop = "garvetra_Win_24";
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), "audio/" + soundToStop, 0.5f, loopBgm: false);
					yield return new WaitForSeconds(soundTime);
					SoundManager.GetInstance().StopLoopingSoundEffect(soundToStop);
				break;
			}
			
			// Every level ends with a fixed 2 second pause before the callback.
			yield return new WaitForSeconds(2.0f);
			completeCallback(this);
		}

		#endregion

		private IEnumerator ShowWinTextOverlay(float duration)
		{			
			if (winDialoguePrefab == null) {
				yield break;	
			}
			
			winDialoguePrefab.SetActive(true);
			GameObject text = winDialoguePrefab.transform.Find("WinAmount").gameObject;
			text.SetActive(true);
			
			text.GetComponent<tk2dTextMesh>().text = "0";
			// The transform is shrunk to 1% of its scale before scaleTo runs. The counter
			// separately sets the text mesh's own scale to 1 each frame.
			text.transform.localScale *= 0.01f;
			text.transform.scaleTo(0.5f, 2.5f);
			
			// Started without waiting, so the caller continues while the amount counts up.
			Coroutainer.StartCoroutine(IncrementWinnings(text, 0L, m_totalWin, duration));
		}

		private IEnumerator IncrementWinnings(GameObject obj, long oldTotal, long newValue, float time = 1.5f)
		{
			long growingTotal = oldTotal;
			float timeElapsed = 0f;
			// The value is interpolated by the elapsed fraction: a total of 1000 over 2 seconds
			// shows 250 after 0.5 seconds. Mathf.Lerp clamps fractions beyond 1, and the final
			// SetText after the loop puts the exact total in place.
			while (timeElapsed < time) {
				timeElapsed += Time.deltaTime;
				growingTotal = (long)Mathf.Lerp(oldTotal, newValue, timeElapsed/time);
				SetText(obj, growingTotal.ToString(), 1f);
				yield return null;
			}
			
			SetText(obj, newValue.ToString(), 1f);
		}

		private void SetText(GameObject prefab, string msg, float scale = 0.45f)
		{
			tk2dTextMesh temp = prefab.GetComponent<tk2dTextMesh>();
			// The text mesh scale is reset on every call, so the given scale applies uniformly.
			temp.scale = new Vector3(1.0f, 1.0f,1.0f) * scale;
			tk2dTextMeshUtils.SetText(temp, msg);	
		}

	}
}
