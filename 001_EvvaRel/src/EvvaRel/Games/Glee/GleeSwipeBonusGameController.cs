/*
 * Runs one round of the swipe bonus as a chain of coroutines: the intro dialog, waves of thrown
 * projectiles, then the credit payout and outro. SetServerData must supply the waves, consolation
 * amount, act and win table before StartGame is called. Sibling components on the same object
 * throw the projectiles, track the musketeers and show the dialogs. They call back into
 * AcknowledgeHit, AllMusketeersDown and the OK setters, and the coroutines here poll the flags
 * those calls set. The final award is looked up by how many musketeers are still standing.
 */
using UnityEngine;
using System.Collections;
using System.Diagnostics;
using System.Collections.Generic;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.Glee {
    /// <summary>
    /// One accepted swipe hit: the credits awarded plus the wave and drop indexes that identify the
    /// projectile. The values are stored as decimal so GetCreditsWavesDrops can return them
    /// directly as rows.
    /// </summary>
    public class CreditWaveDrop
        {
            public decimal credit;
            public decimal wave;
            public decimal drop;

        public CreditWaveDrop(int c, int w, int d)
                {
                    credit = c;
                    wave = w;
                    drop = d;
        }
    }

    public class GleeSwipeBonusGameController : MonoBehaviour 
	{
		
		private const float introDelay = 2.0f;
        /// <summary>
        /// Hits accepted so far, with at most one entry per wave and drop pair.
        /// </summary>
        private List<CreditWaveDrop> creditList = new List<CreditWaveDrop>();
        private GleeSwipeBonusProjectileController projectileController;
		private GleeSwipeBonusSubView bonusSubview;
		private GleeSwipeBonusDialogController dialogController;
		private GleeSwipeBonusMusketeerController muskController;
		
		
		private bool swipeAvailable = true;
		private int winningsToClaim = 0;
		private int numMissilesHit = 0;
		/// <summary>
		/// Consolation credits paid when the win table gives zero; any thrown projectile whose
		/// Consolation is nonzero overwrites it.
		/// </summary>
		private int consolationCurr = 0;
		private bool allMusketeersDown = false;
		
		float secondsBetweenWaves = 3.0f;
		/// <summary>
		/// Upper bound, in seconds, of the random pause before each throw.
		/// </summary>
		float bombDropIntermittentFactor = 0.8f;
		
		/// <summary>
		/// Projectiles indexed as waves[wave][drop].
		/// </summary>
		private SwipeBonusState.GleeProjectile[][] waves;
		
		private bool okIntroPressed;
		private bool okOutroPressed;
		private bool criticPickComplete;
		
		private int act;
		private int[] winAmountList;
		
		/// <summary>
		/// Looks up the sibling components on the same object; the coroutines below need all four
		/// of them.
		/// </summary>
		void Start() 
		{
			projectileController = GetComponent<GleeSwipeBonusProjectileController>();
			bonusSubview = GetComponent<GleeSwipeBonusSubView>();
			dialogController = GetComponent<GleeSwipeBonusDialogController>();
			muskController = GetComponent<GleeSwipeBonusMusketeerController>();
		}
		
		public void StartGame()
		{
			StartCoroutine(RunGame());
		}
		
		/// <summary>
		/// Swiping is off during the intro and after the waves, so only the wave phase accepts
		/// input.
		/// </summary>
		IEnumerator RunGame()
		{
			swipeAvailable = false;
			//	Intro
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Glee"),SoundList.SFX_glee_bonusLoop,0.5f,0f,true);
			yield return StartCoroutine(DoIntro());
			swipeAvailable = true;
			
			if(waves == null || waves.Length < 0)
				Trace.TraceError("Glee Bonus cannot run without Waves data!");
			else
				yield return StartCoroutine(StartWaves());
			swipeAvailable = false;
			
			yield return new WaitForSeconds(0.1f);
			
			yield return StartCoroutine(DoOutro());
			
			//	Clean up
			bonusSubview.GameOver();
			
			SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.SFX_glee_bonusLoop);
		}
		
		
		
		/// <summary>
		/// Blocks until SetOKIntroPressed is called, polling every half second, and only then
		/// brings on the musketeers.
		/// </summary>
		IEnumerator DoIntro()
		{
			yield return new WaitForSeconds(introDelay);
			
			//Show display dialog
			yield return StartCoroutine(dialogController.ShowIntroDialog());
			
			while(!okIntroPressed)
			{
				yield return new WaitForSeconds(0.5f);	
			}
			muskController.ShowMusketeers();
			
			yield return new WaitForSeconds(1);
		}
		
		/// <summary>
		/// Pays the win table amount when it is above zero, otherwise the consolation amount. The
		/// outro dialog appears only if at least one musketeer is still standing.
		/// </summary>
		IEnumerator DoOutro()
		{	
			int winnings = (int)GetWinAmount();
			
			if (winnings > 0)
			{
				AddCredits(winnings,new Vector3(-99999,-99999,-99999));
				yield return new WaitForSeconds(2);
			}
			else
			{
				AddCredits(consolationCurr,new Vector3(-99999,-99999,-99999));
				yield return new WaitForSeconds(2);
			}
			
			if(GetStars() > 0)
			{
				yield return StartCoroutine(dialogController.ShowOutroDialog());
				while(!okOutroPressed)
				{
					yield return new WaitForSeconds(0.5f);	
				}
			}
			yield return new WaitForSeconds(1);
		}
		
		public bool IsSwipeAvailable()
		{
			return swipeAvailable;	
		}
		
		public void AddCredits(int val, Vector3 startPos)
		{
			winningsToClaim += val;
			dialogController.AddToTotal(val, startPos);
		}
		
		
		/// <summary>
		/// Ignores a second report for the same wave and drop, so one projectile cannot pay twice.
		/// Otherwise it records the hit, raises the hit count and credits the amount.
		/// </summary>
		public void AcknowledgeHit(int val, int wave, int drop, Vector3 startPos)
		{
			foreach (var item in creditList)
            {
                if (item.wave == wave && item.drop == drop)
                {
                    Trace.TraceWarning("Musketeer Bonus: Attempting to add duplicate Wave " + wave + " and Drop " + drop);
                    return; // exit with foreach loop as no need to continue checking
                }
            }
            creditList.Add(new CreditWaveDrop(val, wave, drop));
			numMissilesHit += 1;
			AddCredits(val, startPos);
		}
		

		public int GetWinnings()
		{
			return winningsToClaim;
		}
		
		public int GetMissilesHit()
		{
			return numMissilesHit;
		}
		
		
		public void AllMusketeersDown()
		{
			allMusketeersDown = true;
		}
		
		public bool GetAllMusketeersDown()
		{
			return allMusketeersDown;
		}
		
		/// <summary>
		/// Stores the round data and tells the dialog how many projectiles will be thrown in total;
		/// for example, waves of 3 and 4 give 7. A null waves array leaves the dialog count
		/// untouched.
		/// </summary>
		public void SetServerData(SwipeBonusState.GleeProjectile[][] w, int consolation, int a, int[] winAmount)
		{
			waves = w;
			consolationCurr = consolation;
			act = a;
			winAmountList = winAmount;
			
			int count = 0;
			if(waves != null)
			{
				for (int x=0;x<waves.Length;x++)
				{
					for (int y=0;y<waves[x].Length;y++)
					{
						count++;
					}
				}
				dialogController.SetTomatoCount(count);
			}
		}
		
		public IEnumerator StartWaves()
		{
			yield return new WaitForSeconds(3);
			yield return StartCoroutine(DoWaves());
		}
		
		
		/// <summary>
		/// After each wave, waits the fixed gap and then waits until no projectile is in flight, so
		/// waves never overlap. It stops early once all musketeers are down.
		/// </summary>
		IEnumerator DoWaves()
		{
			int waveNo = 0;
			
			while(waveNo < waves.Length)
			{
				yield return StartCoroutine(ThrowWaveProjectiles(waveNo));
				if(allMusketeersDown == true)
					break;
				
				yield return new WaitForSeconds(secondsBetweenWaves);
				
				
				while(projectileController.GetProjectilesInFlight() > 0)
				{
					yield return new WaitForSeconds(0.1f);
				}
				
				waveNo++;
			}
			
		}
		
		IEnumerator ThrowWaveProjectiles(int waveNo)
		{
			int bombNo = 0;
			while(bombNo < waves[waveNo].Length)
			{
				if(allMusketeersDown == true)
					break;
				
				// Squaring skews the delay toward short pauses. A random 0.5 becomes 0.25, and
				// times 0.8 that gives 0.2 seconds; the full range is 0 to 0.8 seconds.
				float randVal = Random.value;
				randVal *= randVal;
				yield return new WaitForSeconds(randVal*bombDropIntermittentFactor);
				ProjectileType btype = GetNextProjectileType(waveNo, bombNo);
                int bCredits = waves[waveNo][bombNo].Credits;
				if(waves[waveNo][bombNo].Consolation != 0)
				{
					consolationCurr = waves[waveNo][bombNo].Consolation;	
				}
				dialogController.RemoveTomato();
				// The throw coroutine returns after one frame, so throws within a wave are spaced
				// mainly by the random delay above.
				yield return StartCoroutine(projectileController.ThrowNextProjectile(btype, bCredits, waveNo, bombNo));
				bombNo++;
				
			}
		}
		
		/// <summary>
		/// Maps the server type codes: 0 is tomato, 1 watermelon and 2 cabbage, and any other code
		/// falls back to tomato.
		/// </summary>
		ProjectileType GetNextProjectileType(int waveNo, int bombNo)
		{
			SwipeBonusState.GleeProjectile gp = waves[waveNo][bombNo];
			switch(gp.Type)
			{
				case 0: return ProjectileType.TOMATO;
				case 2: return ProjectileType.CABBAGE;
				case 1: return ProjectileType.WATERMELON;
				default : return ProjectileType.TOMATO;
			}
		}
		
		public void SetOKIntroPressed()
		{
			okIntroPressed = true;
		}
		
		public void SetOKOutroPressed()
		{
			okOutroPressed = true;
		}
		
		public void SetCriticPickComplete()
		{
			criticPickComplete = true;
		}
		
		public bool GetCriticPickComplete()
		{
			return criticPickComplete;
		}
		
		public int GetAct()
		{
			return act;
		}
		
		public int GetNumWaves()
		{
			if(waves == null)
				return 0;
			return waves.Length;
		}
		
		/// <summary>
		/// Returns one row per accepted hit, as credit, wave, drop, in the order the hits were
		/// accepted.
		/// </summary>
		public decimal[][] GetCreditsWavesDrops()
        {
            if(creditList == null)
                return new decimal[0][];
            decimal[][] arrCreditWaveDrop = new decimal[creditList.Count][];
            for(int i = 0; i < creditList.Count; i++)
            {
                arrCreditWaveDrop[i] = new decimal[3] {creditList[i].credit, creditList[i].wave, creditList[i].drop};
            }
			return arrCreditWaveDrop;
		}
		
		/// <summary>
		/// Returns an empty array when the win table pays anything; otherwise a single entry
		/// holding the current consolation amount.
		/// </summary>
		public decimal[] GetConsolation()
		{
			if(GetWinAmount() != 0)
				return new decimal[0];
			return new decimal[] { consolationCurr };
		}
		
		public int GetStars()
		{
			return muskController.GetMusketeersRemaining();
		}
		
		/// <summary>
		/// Indexes the win table by the number of musketeers standing, so it needs an entry for
		/// each count from 0 up to the starting three. For example, two standing reads
		/// winAmountList[2]. A null table gives 0.
		/// </summary>
		public decimal GetWinAmount()
		{
			if(winAmountList == null)
				return 0;
			return winAmountList[GetStars()];
		}
	}
}
