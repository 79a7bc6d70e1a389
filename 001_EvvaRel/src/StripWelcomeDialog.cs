/*
 * Fills the welcome dialog from the current journey's StripData, loaded from an asset bundle. It
 * sets the localized title and, when the data has a host image, builds that image in place of the
 * default one and hides the default. Loading starts as a coroutine in Awake before base.Awake, and
 * the texts only change once the load callback runs. Missing data logs an error and leaves the
 * dialog as it is.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

class StripWelcomeDialog : Dialog
{
	protected override void Awake()
	{
		StartCoroutine(coCreate());
		base.Awake();
	}

	public IEnumerator coCreate()
	{
		yield return AssetBundleManager.GetAssetFromBundle<StripData>(
			MetaControllers.GetInstance().JourneyController.getCurrentJourney(),
			"journeydata",
			(StripData data) => {
				if (data != null)
				{
					tk2dTextMesh wtf = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/Object/TitleText").GetComponent<tk2dTextMesh>();
					tk2dTextMeshUtils.SetText(wtf, Language.Get(data.WelcomeDialogTitle));
					// Without a host image, the default ShowGirl image stays visible.
					if (data.hostSprite.Sprite.Image != null)
					{
						CompUIImageController comp = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/ReplaceSprite/[ReplaceSprite]").GetComponent<CompUIImageController>();
						comp.Data = data.hostSprite;
						comp.Create();
						comp.Apply();
						GameObject defaultImageToRemove = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Body/ShowGirl");
						defaultImageToRemove.SetActive(false);
					}
				}
				else
				{
					Trace.TraceError("Journey data not found at: journeys/mystrip/journeydata");
				}
			}
		);
	}
}
