using System.Collections;
using UnityEngine;

/// <summary>
/// One card of a pick bonus grid. A press on an interactive card that is not revealed yet marks
/// it revealed, tells the sub view, then plays CardDown and RevealCard. Subclasses give the
/// animations; resultCardPrefabs holds the card faces they show.
/// </summary>
public class PickBonusCard : MonoBehaviour
{
	public delegate void OnCardSelected(GameObject card);

	public float cardWidth = 100f;
	public float cardHeight = 100f;
	public GameObject[] resultCardPrefabs;

	public bool revealed;

	protected bool interactive;
	protected PickBonusSubView parentSubView;
	protected OnCardSelected cardSelected;

	public int CardIndex { get; protected set; }

	public virtual void Initialize(PickBonusSubView parentSubView, OnCardSelected cardSelected, int index)
	{
		this.parentSubView = parentSubView;
		this.cardSelected = cardSelected;
		CardIndex = index;
		revealed = false;

		BaseButton button = GetComponent<BaseButton>();
		if (button != null)
		{
			button.ButtonDownEvent += delegate(BaseButton thisButton)
			{
				if (interactive && !revealed)
				{
					revealed = true;
					if (this.cardSelected != null)
					{
						this.cardSelected(gameObject);
					}
					StartCoroutine(SelectCard());
				}
			};
		}

		interactive = true;
	}

	public virtual void SetInteractive(bool isInteractive)
	{
		interactive = isInteractive;
	}

	/// <summary>
	/// Takes the card out of play and lets KillCard clear it away.
	/// </summary>
	public virtual void Deactivate()
	{
		interactive = false;
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(KillCard());
		}
	}

	private IEnumerator SelectCard()
	{
		yield return StartCoroutine(CardDown());
		yield return StartCoroutine(RevealCard());
	}

	protected virtual IEnumerator CardDown()
	{
		yield break;
	}

	protected virtual IEnumerator RevealCard(bool fromClick = true)
	{
		yield break;
	}

	protected virtual IEnumerator KillCard()
	{
		yield break;
	}

	/// <summary>
	/// Puts obj beside target (same parent) at target's place, at unit scale.
	/// </summary>
	protected void PositionOnParent(GameObject obj, GameObject target)
	{
		obj.transform.parent = target.transform.parent;
		obj.transform.position = target.transform.position;
		obj.transform.rotation = target.transform.rotation;
		obj.transform.localScale = Vector3.one;
	}
}
