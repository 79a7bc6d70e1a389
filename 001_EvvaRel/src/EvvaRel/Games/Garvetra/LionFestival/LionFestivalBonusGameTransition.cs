/*
 * Fades the child sprite named "Shroud" to full opacity over one second before loading, destroys
 * the parent object on hide, and fades the shroud back out before the base end transition runs.
 */
namespace EvvaRel.Games.Garvetra.LionFestival
{
	public class LionFestivalBonusGameTransition : BonusGameTransition
	{
		public UnityEngine.GameObject Shroud;

		protected override void Awake()
		{
			// If no child named "Shroud" exists, Find returns null and reading gameObject from it
			// throws.
			Shroud = transform.Find("Shroud").gameObject;
		}

		protected override System.Collections.IEnumerator PrepareToLoad()
		{
			yield return StartCoroutine(coShowTransition());
		}

		protected override void UpdateShareStatus()
		{
		}

		public override System.Collections.IEnumerator coShowTransition()
		{
			yield return StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(Shroud.GetComponent<tk2dSprite>(), 1f, 1f));
		}

		public override System.Collections.IEnumerator coHideTransition()
		{
			yield return null;
			UnityEngine.Object.Destroy(transform.parent.gameObject);
		}

		public override System.Collections.IEnumerator coEndTransition()
		{
			yield return StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(Shroud.GetComponent<tk2dSprite>(), 0f, 1f));
			yield return StartCoroutine(base.coEndTransition());
		}
	}
}
