using System.Collections;
using System.Collections.Generic;
using EvvaRel.Audio;
using EvvaRel.Framework;
using UnityEngine;

namespace EvvaRel.Games.Garvetra.LotusLand
{
	/// <summary>
	/// The spinning jewel on a wild symbol: while spinning it steps through its possible symbols
	/// (multiplier names such as "0" to "5"), showing the child of that name, and stopSpin lands it
	/// on the server's multiplier.
	/// </summary>
	public class LotusLandSymbolSpinController : MonoBehaviour
	{
		public enum State
		{
			Spinning,
			Stopped
		}

		private const float STEP_SECONDS = 0.1f;
		private const float STOP_SECONDS = 0.5f;

		private List<string> symbols = new List<string>();
		private string bundle;
		private SoundList spinSound;
		private string spinSoundName;
		private SoundList stopSound;
		private string stopSoundName;
		private State spinState = State.Stopped;
		private float stepTime;
		private int symbolIndex;

		public string SymbolName { get; private set; } = string.Empty;

		/// <summary>
		/// The multiplier the last stopSpin landed on; empty until one has.
		/// </summary>
		public string StopSpinTargetName { get; private set; } = string.Empty;

		public State SpinState
		{
			get { return spinState; }
			set
			{
				if (value == State.Spinning && spinState != State.Spinning)
				{
					SoundManager.GetInstance().PlaySoundEffect(bundle, spinSound, 0.5f, 0f, true);
				}
				else if (value == State.Stopped && spinState == State.Spinning)
				{
					SoundManager.GetInstance().StopLoopingSoundEffect(spinSoundName);
				}
				spinState = value;
			}
		}

		public void init(List<string> potentialSymbols, string soundBundle, SoundList spinLoop, string spinLoopName, SoundList stopEffect, string stopEffectName)
		{
			symbols = new List<string>(potentialSymbols);
			bundle = soundBundle;
			spinSound = spinLoop;
			spinSoundName = spinLoopName;
			stopSound = stopEffect;
			stopSoundName = stopEffectName;
			symbolIndex = 0;
		}

		/// <summary>
		/// Shows the named symbol: the child of that name is the only one active.
		/// </summary>
		public void setSymbol(string symbolName)
		{
			SymbolName = symbolName;
			int index = symbols.IndexOf(symbolName);
			if (index >= 0)
			{
				symbolIndex = index;
			}
			foreach (string name in symbols)
			{
				Transform child = transform.Find(name);
				if (child != null)
				{
					child.gameObject.SetActive(name == symbolName);
				}
			}
		}

		/// <summary>
		/// Keeps spinning a moment with the stop sound, then lands on targetName.
		/// </summary>
		public IEnumerator stopSpin(string targetName)
		{
			StopSpinTargetName = targetName;
			SoundManager.GetInstance().PlaySoundEffect(bundle, stopSound);
			yield return new WaitForSeconds(STOP_SECONDS);
			SoundManager.GetInstance().StopSoundEffect(stopSoundName);
			SpinState = State.Stopped;
			setSymbol(targetName);
		}

		private void Update()
		{
			if (spinState != State.Spinning || symbols.Count == 0)
			{
				return;
			}
			stepTime += Time.deltaTime;
			if (stepTime >= STEP_SECONDS)
			{
				stepTime = 0f;
				setSymbol(symbols[(symbolIndex + 1) % symbols.Count]);
			}
		}
	}
}
