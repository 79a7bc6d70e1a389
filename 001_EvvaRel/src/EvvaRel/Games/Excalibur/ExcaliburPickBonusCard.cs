/*
 * Sets up and animates one card of the Excalibur pick bonus. Initialize finds the cardScroll and
 * cardWindow children. SetResult builds a hidden face with formatted winnings text. Then either
 * the RevealCard coroutine animates the card open or SetCardRevealed snaps it to full size.
 * SetResult must run before either reveal path, because cardFront and winningsText are assigned
 * only there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;

namespace EvvaRel.Games.Excalibur
{
	class ExcaliburPickBonusCard:PickBonusCard
	{
		public GameObject cardFrontPrefab;
		public GameObject winningsTextPrefab;
		public GameObject particlePrefab;
		
		private GameObject cardScroll;
		private GameObject cardWindow;
		private GameObject cardFront;
		private GameObject winningsText;

		public override void Initialize(PickBonusSubView parentSubView, PickBonusCard.OnCardSelected cardSelected,int index)
		{
			base.Initialize(parentSubView, cardSelected, index);

			cardScroll = gameObject.transform.Find("cardScroll").gameObject;
			cardWindow = gameObject.transform.Find("cardWindow").gameObject;

		}

		/// <summary>
		/// resultType indexes resultCardPrefabs, and any negative value gives an empty named object
		/// instead, so the winnings text still has a parent; SetResult(-1, 500) shows only the
		/// text. The face starts at zero scale and 2 units toward negative z, so nothing shows
		/// until a reveal scales it to 1.
		/// </summary>
		public void SetResult(int resultType, int winnings=0)
		{
			if(resultType > -1){
				cardFront = GameObjectUtils.AddAndPosition(resultCardPrefabs[resultType], gameObject);
			}else{
				cardFront = GameObjectUtils.AddAndPosition(new GameObject("ExcaliburPickBonusCardResult"), gameObject);
			}
			winningsText = GameObjectUtils.AddAndPosition(winningsTextPrefab, cardFront);
			winningsText.transform.Translate(0, 45, -3);
			var textMesh = winningsText.GetComponent<tk2dTextMesh>();	
			textMesh.scale = new Vector3(0.3f, 0.3f, 0.3f);	
			tk2dTextMeshUtils.SetText(textMesh, NumberFormatter.FormatNumber(winnings, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2));
			
			winningsText.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
			cardFront.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
			cardFront.transform.Translate(new Vector3(0,0,-2));
		}

		/// <summary>
		/// Sets the final look with no animation. Translate is relative, so each call moves the
		/// whole card another 15 units toward negative z.
		/// </summary>
		public void SetCardRevealed()
		{
			revealed = true;
			cardScroll.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			cardFront.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			winningsText.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			gameObject.transform.Translate(new Vector3(0, 0, -15));
		}

		/// <summary>
		/// For the first 0.15 s the window pulses to 0.7 and back while the scroll stretches to 1.2
		/// in y. After a further 0.20 s wait the face grows and the scroll settles. Particles
		/// appear only when fromClick is true.
		/// </summary>
		protected override IEnumerator RevealCard(bool fromClick=true)
		{
			cardWindow.transform.scaleTo(0.15f, new Vector3(0.7f, 0.7f, 0.7f));
			cardScroll.transform.scaleTo(0.35f, new Vector3(1.0f, 1.2f, 1.0f));
			winningsText.transform.scaleTo(0.35f, new Vector3(1.0f, 1.0f, 1.0f));
			yield return new WaitForSeconds(0.15f);
			cardWindow.transform.scaleTo(0.15f, new Vector3(1.0f, 1.0f, 1.0f));
			yield return new WaitForSeconds(0.20f );
			cardFront.transform.scaleTo(0.35f, new Vector3(1.0f, 1.0f, 1.0f));
			cardScroll.transform.scaleTo(0.2f, new Vector3(1.0f, 1.0f, 1.0f));

			if( fromClick )
			{
				var particleInst = GameObjectUtils.AddAndPosition(particlePrefab, gameObject);
				particleInst.transform.Translate(new Vector3(0, 0, 1));	 
				particleInst.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
			}
		}
	}
}
