/*
 * Plays one dice-throw clip for a pair of dice and makes them land on the rolled values. Animate
 * chooses one of ten recorded clips by number and spawns the matching hit effect under this
 * object. It then turns each die's mesh so the clip's fixed landing face is swapped for the
 * requested value, queues the sounds, plays the clip and waits for it to end. The tables below are
 * indexed by clip number minus one and die value minus one.
 */
using System.Collections;
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.EvmelorTwo
{
public class EvmelorTwoDiceAnimationController : MonoBehaviour
{
    /// <summary>
    /// One local rotation per die value: index 0 is used for a 1 and index 5 for a 6.
    /// </summary>
    private Vector3[] diceFaces = { new Vector3(0, 0, 0), new Vector3(-90, 0, 0), new Vector3(90, 0, 0), new Vector3(0, 0, 90), new Vector3(0, 0, -90), new Vector3(-180, 0, 0) };
    /// <summary>
    /// For each of the ten clips, the diceFaces indexes that die A and die B show at the end of the
    /// clip without correction.
    /// </summary>
    private int[][] animationsResuls = 
									{
										new int[]{0,5},
										new int[]{1,3},
										new int[]{3,0},
										new int[]{4,3},
										new int[]{0,5},
										new int[]{4,0},

										new int[]{5,3},
										new int[]{4,2},
										new int[]{0,3},
										new int[]{2,0}
									};
	/// <summary>
	/// Per-clip delay in seconds passed along with that clip's hit sound.
	/// </summary>
	private float[] delays = { .62f, .62f, .58f, .56f, .63f, .63f, .67f, .50f, .50f, .54f };

	public void Awake()
    {
    }

	public IEnumerator Animate(int diceA, int diceB, int rollsCount, int animationNum)
	{
		var anim = transform.GetComponent<Animator>();

		// Clips 1 to 9 map to Roll01 through Roll09, and any number of 10 or more maps to Roll10.
		string aniName = "Roll" + (animationNum < 10 ? "0" + animationNum : "10");
        
        // The hit effect uses the same two-digit suffix as the clip, and the callback parents each
        // new instance to this dice pair.
        yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Evmelor2"), "FX/DiceHit" + (animationNum < 10 ? "0" + animationNum : "10"), prefab =>
        {
            var go = GameObject.Instantiate(prefab);
            go.transform.parent = this.transform;

        });

        RotateDice(diceA, diceB, animationNum);

        PlaySoundFXs(animationNum, diceA, diceB, rollsCount);

        anim.Play(aniName);

		// The wait is fixed for every clip, so callers yielding on Animate resume 3.75 seconds
		// after the clip starts.
		yield return new WaitForSeconds(3.75f);
	}

	/// <summary>
	/// diceA and diceB must be 1 to 6 and animation 1 to 10, or the array lookups throw. For
	/// example, animation 2 with diceA 4 turns die A by (90,0,0) to undo diceFaces[1], then by
	/// (0,0,90) for diceFaces[3]. The rotations add to the current ones.
	/// </summary>
	private void RotateDice(int diceA, int diceB, int animation)
	{

        var diceGameObjectA = transform.FindChild("Box001/node").gameObject;
        var diceGameObjectB = transform.FindChild("Box002/node").gameObject;

        // Undo the clip's landing face, then apply the face for the rolled value, so the clip ends
        // on the requested value.
        diceGameObjectA.transform.Rotate(-diceFaces[animationsResuls[animation - 1][0]], Space.Self);
        diceGameObjectA.transform.Rotate(diceFaces[diceA - 1], Space.Self);

        diceGameObjectB.transform.Rotate(-diceFaces[animationsResuls[animation - 1][1]], Space.Self);
        diceGameObjectB.transform.Rotate(diceFaces[diceB - 1], Space.Self);
	}


    private void PlaySoundFXs(int animationNum, int diceA, int diceB, int rollsCount)
    {
        // Picks the hit sound by adding clip number minus one to standardDiceHit, so the ten hit
        // sounds must follow each other in SoundList.
        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor2"), SoundList.SFX_evmelor2_standardDiceHit + (animationNum - 1), .5f, delays[animationNum - 1]);
        
        // A rollsCount above 5 switches the throw sound from whoosh to flame.
        if (rollsCount > 5)
        {
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor2"), SoundList.SFX_evmelor2_diceThrowFlame, .5f, 0.0f);
        }
        else
        {
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor2"), SoundList.SFX_evmelor2_diceThrowWhoosh, .5f, 0.0f);
        }

        // Doubles get the big sparkle, and both sparkles start 2.8 seconds in.
        if (diceA == diceB)
        {
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor2"), SoundList.SFX_evmelor2_diceSparkleBig, .5f, 2.8f);
        }
        else
        {
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Evmelor2"), SoundList.SFX_evmelor2_diceSparkle, .5f, 2.8f);
        }
    }
}
}
