/*
 * Pairs a slider model carrying a Facebook user and level with a horizontal cell that renders it.
 * The model's id-and-level constructor starts an asynchronous user lookup and stores the level at
 * once. The cell reads both on Initialize, passes them to its ProfilePicController and shortens
 * the name for display. Selection only flips the model flag, with no visual change in this cell.
 */
using DorveRo.MyVegas.Mobile.Meta.Social.Controllers;
using DorveRo.Social;
using DorveRo.Network;
using System;
using UnityEngine;

namespace DorveRo.MyVegas.Mobile.Meta.Social.Views
{
	public class FacebookFriendSliderModel : SliderElementModel
	{
		public int FacebookPlayerLevel {get; private set;}
		public IFacebookUser fbUser {get; private set;}

		public FacebookFriendSliderModel()
		{
			isSelected = false;
		}

		public FacebookFriendSliderModel(IFacebookUser fbUser)
		{
			this.fbUser = fbUser;
			isSelected = false;
		}

		/// <summary>
		/// fbUser stays null until the lookup calls back; a cell initialised before then shows no
		/// name.
		/// </summary>
		public FacebookFriendSliderModel(long playerID, int playerLevel)
		{
			FacebookManager.Instance.GetFacebookUser(playerID, delegate(IFacebookUser fbUser)
				{
					this.fbUser = fbUser;
				});
			FacebookPlayerLevel = playerLevel;
		}
	}

	public class ChooseFriendsHorizCell : SliderElementView
	{
		public tk2dTextMesh textMeshPlayerName;
		public tk2dTextMesh textMeshPlayerLevel;
		public ProfilePicController profilePicController;

		private bool isInitialized;
		// Use this for initialization
		public override bool Initialize(SliderElementModel model, LinkedElementSlider slider = null)
		{
			// The button is hooked once per cell; later Initialize calls only rebind the model.
			if (!isInitialized)
			{
				oneTimeInitilization();
			}

			base.Initialize(model, slider);

			if (model is FacebookFriendSliderModel)
			{
				FacebookFriendSliderModel fbFriendModel = model as FacebookFriendSliderModel;

				if (fbFriendModel != null)
				{
					// Called even while fbUser is still null: GetProfileImage then does nothing,
					// but the level badge is still set.
					profilePicController.SetPlayerFacebookInfo(fbFriendModel.fbUser, fbFriendModel.FacebookPlayerLevel);

					// Set name
					if (fbFriendModel.fbUser != null)
					{
						tk2dTextMeshUtils.SetText(textMeshPlayerName, processFriendName(fbFriendModel.fbUser.Name));
					}
					else
					{
						tk2dTextMeshUtils.SetText(textMeshPlayerName, string.Empty);
					}
				}
			}

			setSelected(model.isSelected);	
			return true;
		}

		public virtual void oneTimeInitilization ()
		{
			ScalingButton button = gameObject.transform.GetComponent<ScalingButton>();

			if (button != null)
			{
				button.ButtonPressedEvent += OnSelectButtonPressed;
			}
			isInitialized = true;
		}

		void OnSelectButtonPressed (BaseButton button)
		{
			setSelected(!model.isSelected);
			processSelectedElement();
		}

		public override void setSelected (bool isNowSelected)
		{
			if (isNowSelected) 
			{
				model.isSelected = true;
			} 
			else 
			{
				model.isSelected = false;
			}
		}

		/// <summary>
		/// Keeps every word but the last in full and reduces the last to its initial plus a period,
		/// so "Alpha Beta Gamma" becomes "Alpha Beta G."; a name without a space, including the
		/// empty string, comes back unchanged.
		/// </summary>
		public string processFriendName(string name)
		{
			string finalName = string.Empty;
			char[] delimiterChars = {' '};
			string[] words = name.Split(delimiterChars);

			if(words.Length > 1){
				foreach(string word in words)
				{
					// print all words but the last in full, and only the first letter of the last word
				if(word != words[words.Length - 1])
					{
						finalName = finalName + word + " ";
					}else{
						finalName = finalName + word[0] + ".";
					}
				}
			// print the whole name if no space is found
			}else{
				finalName = name;
			}
			return finalName;
		}
	}
}
