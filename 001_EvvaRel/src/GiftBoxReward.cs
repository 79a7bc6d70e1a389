/*
 * A prize object that a GiftBox holds and plays out. Reveal shows it briefly and shrinks it away
 * for a fake prize. ShowReward scales it in, fades in its text, optionally plays the doober sound,
 * and then destroys the object. The public entry points start their coroutines on Owner, because
 * the reward is still inactive when called. Subclasses override the virtual coroutines and can
 * still call the Base_ versions.
 */
using UnityEngine;
using System.Collections;
using EvvaRel.Audio;

public class GiftBoxReward : MonoBehaviour {
	public AudioClip DooberSound;
	public AudioClip RewardPassiveSound; // play at a low volume when showing up.
	
	/// <summary>
	/// Used both as the scale-in time and as the pause before the doober step.
	/// </summary>
	protected const float DOOBER_PLAY_WAIT_TIME = 0.75f;
	
	// Member
	[HideInInspector]
	public int GiftAmount;
	[HideInInspector]
	public GiftBox Owner;
	[HideInInspector]	
	public tk2dTextMesh RewardText;
	
	[HideInInspector]
	public bool ShouldMoveRewardToCenterWhenShowing = false;
	[HideInInspector]
	public float PostMoveScale = 1f;
	[HideInInspector]
	public float RewardFlyTime = 1f;

	// Properties
	public virtual string GetRewardName {
		get {
			return "GetRewardNameNotSetForGiftType";
		}
	}
	
	
	// Actions	
	protected virtual void Awake() {
		// RewardText is looked up by the child name "RewardText" when the object first wakes.
		RewardText = GameObjectUtils.GetChildGameObjectByName(gameObject, "RewardText").GetComponent<tk2dTextMesh>();
	}
	
	public Coroutine Reveal() {
		// Owner must be set. Starting on Owner works while this object is inactive, which a
		// coroutine on this object could not do.
		return Owner.StartCoroutine(coReveal());
	}
	
	protected virtual IEnumerator coReveal() {
		gameObject.SetActive(true);
		yield return new WaitForSeconds(0.9f);
		// The 0.4 s BackIn shrink to zero is started but not awaited.
		transform.scaleTo(0.4f, Vector3.zero).easeType = GoEaseType.BackIn;
		yield return null;
	}

	// This method will show the reward, and dispatch the doober reward action when ready.
	public Coroutine ShowReward(bool includeDoober) {
		return Owner.StartCoroutine(coShowReward(includeDoober));
	}
	
	public Coroutine ShowDooberReward() {
		return Owner.StartCoroutine(coDooberReward());
	}
	
	protected Coroutine MoveRewardToCenter() {
		// Returns null when Owner already sits at screen center, so the yield in Base_coShowReward
		// just waits one frame.
		if(Owner.transform.position != ScreenUtils.ScreenCenterPosition){
			return StartCoroutine(coFlyRewardToPoint(RewardFlyTime, PostMoveScale, ScreenUtils.ScreenCenterPosition));
		}
		
		return null;
	}
	
	protected virtual IEnumerator coFlyRewardToPoint(float time, float finalScale, Vector3 globalPosition) {
		Vector3 newGlobalPosition = new Vector3(globalPosition.x, globalPosition.y, transform.position.z);
		GoTween scale = transform.scaleTo(time, finalScale);
		scale.easeType = GoEaseType.ElasticInOut;
		GoTween move = transform.positionTo(time, newGlobalPosition);
		move.easeType = GoEaseType.ElasticInOut;
		yield return StartCoroutine(move.waitForCompletion());
	}
	
	protected virtual IEnumerator coShowReward(bool includeDoober) {
		gameObject.SetActive(true);
		yield return StartCoroutine(Base_coShowReward(includeDoober));
	}

	protected IEnumerator Base_coShowReward(bool includeDoober) {
		RewardText.gameObject.SetActive(false);

		// The scale is forced to 1 first, so the ElasticInOut tween to one below only wobbles
		// around full size.
		transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		if (RewardPassiveSound != null)
		{
			SoundManager.GetInstance().PlaySoundEffect(RewardPassiveSound, 0.15f);
		}
		
		if(ShouldMoveRewardToCenterWhenShowing) {
			yield return MoveRewardToCenter();
		}
		else {
			float scaleUpTime = DOOBER_PLAY_WAIT_TIME;
			GoTween scaleTween = transform.scaleTo(scaleUpTime, Vector3.one);
			scaleTween.easeType = GoEaseType.ElasticInOut;
			yield return StartCoroutine(scaleTween.waitForCompletion());
		}
		RewardText.gameObject.SetActive(true);
		// The text turns on at alpha 0 and then fades in over 0.1 s, so it does not flash at full
		// opacity.
		RewardText.AlphaTo(0);
		
		yield return StartCoroutine(RewardText.AlphaTweenTo(1, 0.1f));
		
		
		if(includeDoober)
		{
			yield return new WaitForSeconds(DOOBER_PLAY_WAIT_TIME);
			
			yield return StartCoroutine(coDooberReward());
			
			// Fade Text
			
			StartCoroutine(RewardText.AlphaTweenTo(0, 0.35f));
		}
		
		yield return new WaitForSeconds(0.5f);
		
		// Not awaited; Base_EndEffect waits a frame and then destroys this object after 1 s.
		StartCoroutine(EndEffect());
		
	}
	
	protected virtual IEnumerator coDooberReward()
	{
		yield return StartCoroutine(Base_coDooberReward());
	}
	
	public IEnumerator Base_coDooberReward()
	{
		if(DooberSound != null) 
		{
			SoundManager.GetInstance().PlaySoundEffect(DooberSound, 0.5f);
		}
		
		yield return null;
	}
	
	// Called when all rewards are finished displaying, we want to destroy objects
	public virtual IEnumerator EndEffect() {
		yield return StartCoroutine(Base_EndEffect());
	}
	
	public IEnumerator Base_EndEffect() {
		yield return null;
		Destroy(this.gameObject, 1);
	}
}
