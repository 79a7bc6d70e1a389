/*
 * A pick bonus card that wires its button when initialized, reveals itself once when pressed, and
 * removes its center after a delay when killed.
 */
using UnityEngine;
using System.Collections;

class MiragePickBonusCard : PickBonusCard
{
    public GameObject bustedParticle;
    public GameObject cardCenter;

    public void Start()
    {
    }

    public override void Initialize(PickBonusSubView parentSubView, OnCardSelected cardSelected, int index)
    {
        // Requires a child named center; Find returns null otherwise and the .gameObject access
        // throws.
        cardCenter = this.gameObject.transform.Find("center").gameObject;
        this.parentSubView = parentSubView;

        CardIndex = index;

        BaseButton button = this.gameObject.GetComponent<BaseButton>();
        // revealed is set before the callback and coroutine run, so further presses on the same
        // card are ignored.
        button.ButtonDownEvent += delegate (BaseButton thisButton)
        {
            if (interactive && !revealed)
            {
                revealed = true;
                cardSelected(this.gameObject);
                StartCoroutine(RevealCard());
            }
        };

        interactive = true;
    }

    protected override IEnumerator RevealCard(bool fromClick=true)
    {
        // The reveal moves the center 2 units toward negative z and finishes after one frame.
        cardCenter.transform.Translate(new Vector3(0, 0, -2.0f));
        yield return null;
    }

    protected override IEnumerator KillCard()
    {
        // Waits 2.5 seconds, then destroys only the center child and leaves the card object
        // itself.
        yield return new WaitForSeconds(2.5f);
        UnityEngine.GameObject.Destroy(cardCenter);
    }
}
