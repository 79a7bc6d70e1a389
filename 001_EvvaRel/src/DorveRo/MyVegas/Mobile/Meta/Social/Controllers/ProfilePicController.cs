/*
 * Drives a profile-picture widget made of a colored ring and level placard, a level number with an
 * optional shadow, and a picture plane that swaps with a default image. Awake finds the child
 * objects by path and resets to the default image with level -1. Callers then feed it the local
 * player, a strip friend or a Facebook id; each path sets playerProfile and the level and ends in
 * GetProfileImage, which uses the user's cached picture or downloads it. The download callbacks
 * either store the texture through SaveImage and cache it back on the user, or fall back to the
 * default image.
 */
using System;
using DorveRo.Network;
using DorveRo.Social;
using UnityEngine;
using Trace = System.Diagnostics.Trace;

namespace DorveRo.MyVegas.Mobile.Meta.Social.Controllers
{
    public class ProfilePicController : MonoBehaviour
    {
        private tk2dTextMesh levelText;
        private tk2dTextMesh levelTextShadow;
        private tk2dSprite levelPlacard;
        private tk2dSprite coloredRingInlay;
        private tk2dSprite defaultImage;
        private GameObject imagePlane;
        protected Texture2D loadedImage;
        /// <summary>
        /// Last user whose picture was requested; the download success callback writes the finished
        /// texture back into its ProfilePicture, so the next request for that user takes the cached
        /// branch.
        /// </summary>
        private IFacebookUser playerInfo;
        private IStripFriend friendInfo;
        private int playerLevel;
        /// <summary>
        /// True while showing the local player, and only then does SetLoyaltyValue recolor the ring
        /// inlay; both friend setters clear it in their lookup callbacks.
        /// </summary>
        private bool playerProfile = true;

		/// <summary>
		/// Set by SaveImage, cleared on a failed load and copied by Clone, which uses it to decide
		/// whether to share the source texture.
		/// </summary>
		public bool HasProfileImage { get; set; }

		public int PlayerLevel
		{
			get
			{
				return playerLevel;
			}
			// Every assignment recolors ring and placard and rewrites the text, even when the
			// value is unchanged; levels below 1 hide the number (Awake's -1 does this), and any
			// other level shows it if it is hidden.
			set
			{
				playerLevel = value;

				// Handle showing Level 1+ picture
				SetLoyaltyValue(PlayerLevel);

				// Update level visibility status
				if (playerLevel < 1)
				{
					ShowUserLevel(false);
				}
				else if (!IsUserLevelVisible())
				{
					ShowUserLevel(true);
				}
			}
		}

		protected virtual void Awake()
		{
			GameObject obj = null;
			// Each lookup is optional: a missing child leaves its field null, and the show and
			// hide methods skip null fields.
			obj = GameObjectUtils.GetChildGameObjectByName(gameObject, "LevelPlacard/LevelText");

			if (obj != null)
			{
				levelText = obj.GetComponent<tk2dTextMesh>();
			}

			obj = GameObjectUtils.GetChildGameObjectByName(gameObject, "LevelPlacard/LevelText/Shadow");

			if (obj != null)
			{
				levelTextShadow = obj.GetComponent<tk2dTextMesh>();
			}

			obj = GameObjectUtils.GetChildGameObjectByName(gameObject, "LevelPlacard");

			if (obj != null)
			{
				levelPlacard = obj.GetComponent<tk2dSprite>();
			}

			obj = GameObjectUtils.GetChildGameObjectByName(gameObject, "Ring/Inlay");

			if (obj != null)
			{
				coloredRingInlay = obj.GetComponent<tk2dSprite>();
			}

			obj = GameObjectUtils.GetChildGameObjectByName(gameObject, "DefaultImage");

			if (obj != null)
			{
				defaultImage = obj.GetComponent<tk2dSprite>();
			}
			
			imagePlane = GameObjectUtils.GetChildGameObjectByName(gameObject, "ImagePlane");

			// Starts with no picture; assigning -1 through the setter applies the colors for -1
			// and hides the level number.
			ShowDefaultUserImage();
			HasProfileImage = false;
			PlayerLevel = -1;
		}

		private void SetLoyaltyValue(int level)
		{
			if (playerProfile)
			{
				// Update the color on the sprite
				coloredRingInlay.color = VIPColors.GetColorForLevel(level);
			}
			// Update the color and level on the level badge
			if (levelPlacard == null || levelText == null)
			{
				// Without placard or text the badge is left as it is, but the ring color above has
				// already been applied.
				return;
			}
			tk2dTextMeshUtils.SetText(levelText, "" + level);

			// Optional shadow text
			if(levelTextShadow != null) {
				tk2dTextMeshUtils.SetText(levelTextShadow, "" + level);
			}

			levelPlacard.color = VIPColors.GetColorForLevel(level);
		}

		public void HideDefaultUserImage()
		{
			if (imagePlane != null)
			{
				imagePlane.SetActive(true);
			}
			if (defaultImage != null)
			{
				defaultImage.gameObject.SetActive(false);
			}
		}

		public void ShowDefaultUserImage()
		{
			if (imagePlane != null)
			{
				imagePlane.SetActive(false);
			}
			if (defaultImage != null)
			{
				defaultImage.gameObject.SetActive(true);
			}
		}

		public void ShowUserLevel(bool shouldShow)
		{
			if (levelText != null)
			{
				levelText.gameObject.SetActive(shouldShow);
			}
			if (levelTextShadow != null)
			{
				levelTextShadow.gameObject.SetActive(shouldShow);
			}
		}

		private bool IsUserLevelVisible()
		{
			if (levelText == null)
			{
				return false;
			}
			return levelText.gameObject.activeSelf;
		}

		/// <summary>
		/// userLevel defaults to 1, so callers that omit it get a visible level badge.
		/// </summary>
		public void SetPlayerFacebookInfo(IFacebookUser userInfo, int userLevel = 1)
		{
			bool showUserLevel = userLevel >= 1;

			ShowUserLevel(showUserLevel);

			playerProfile = true;
			playerInfo = userInfo;
			// The setter already runs SetLoyaltyValue and the visibility check, so the level is
			// current before the picture is fetched.
			PlayerLevel = userLevel;

			// Needs to be set even if we don't show it
			SetLoyaltyValue(PlayerLevel);

			// grabs the the texture for the profile image and sets it as the mainTexture on the imagePlane
			GetProfileImage(playerInfo, imagePlane);
		}

		public void SetStripFriendInfo(IStripFriend userInfo)
		{
			// Nothing changes until the lookup calls back; until then the widget keeps its
			// previous user, level and picture.
			FacebookManager.Instance.GetFacebookUser(userInfo.FacebookId, delegate(IFacebookUser fbUser)
			{
				playerProfile = false;
				friendInfo = userInfo;
				PlayerLevel = friendInfo.Level;

				SetLoyaltyValue(PlayerLevel);

				// grabs the the texture for the profile image and sets it as the mainTexture on the imagePlane
				GetProfileImage(fbUser, imagePlane);
			});
		}

		public void SetFacebookFriendInfo(string fbId)
		{
			// long.Parse throws FormatException on a non-numeric id, and this path leaves the
			// level and badge as they were.
			FacebookManager.Instance.GetFacebookUser(long.Parse(fbId), delegate(IFacebookUser fbUser)
			{
				playerProfile = false;


				// grabs the the texture for the profile image and sets it as the mainTexture on the imagePlane
				GetProfileImage(fbUser, imagePlane);
			});
		}

		private void GetProfileImage(IFacebookUser userInfo, GameObject userImage)
		{
			// A null user leaves the widget untouched, so the default or previous picture stays.
			if (userInfo == null)
			{
				return;
			}
			playerInfo = userInfo;
			string userProfilePicUrl = userInfo.ProfilePicture.PictureURL;
			// The cached picture is used only when it is loaded and the plane has a Renderer to
			// take it; in every other case the picture is downloaded from PictureURL and the work
			// finishes in one of the two callbacks.
			if (userInfo.ProfilePicture.IsPictureLoaded() && userImage != null && userImage.GetComponent<Renderer>() != null)
			{
				userImage.GetComponent<Renderer>().material.mainTexture = userInfo.ProfilePicture.ProfileImage;
				SaveImage(userInfo.ProfilePicture.ProfileImage);
			}
			else
			{
				WWWImageGet.GetDataForImageURL(userProfilePicUrl, userImage, OnProfileImageLoadSuccess, OnProfileImageLoadFailed, false);
			}
		}

		/// <summary>
		/// Copies level, image flag and text-mesh state from another controller; the texture is
		/// shared by reference only when the source reports a profile image, otherwise this
		/// controller falls back to level 1 and the default image.
		/// </summary>
		public void Clone(ProfilePicController cloneFrom)
		{
			if(cloneFrom == null) { 
				return;
			}
			PlayerLevel = cloneFrom.PlayerLevel;
			HasProfileImage = cloneFrom.HasProfileImage;

			if(levelText != null && cloneFrom.levelText != null) {
				levelText.Clone(cloneFrom.levelText);
			} 
			if(levelTextShadow != null && cloneFrom.levelTextShadow != null) {
				levelTextShadow.Clone(cloneFrom.levelTextShadow);
			}
			if(imagePlane != null && cloneFrom.imagePlane != null && HasProfileImage) {
				HideDefaultUserImage();
				imagePlane.GetComponent<Renderer>().material.mainTexture = cloneFrom.imagePlane.GetComponent<Renderer>().material.mainTexture;
				defaultImage.gameObject.SetActive(false);
			} else {
				PlayerLevel = 1;
				ShowDefaultUserImage();
			}
		}

		private void SaveImage(Texture2D texture)
		{
			// this != null uses Unity's equality override, which is false once the component is
			// destroyed, so a late callback does nothing.
			if (this != null && texture != null)
			{
				HideDefaultUserImage();

				if (imagePlane != null)
				{
					imagePlane.GetComponent<Renderer>().material.mainTexture = texture;
				}

				// Kept so applyImage can put the picture back on the plane later.
				loadedImage = texture;
				HasProfileImage = true;
			}
		}

		private void OnProfileImageLoadSuccess(WWW connection, string imageUrl, Texture2D texture)
		{
			try
			{
				if (this != null && texture != null && connection != null)
				{
					SaveImage(texture);

					// LoadImageIntoTexture fills the same texture object that SaveImage put on the
					// material, so the plane shows the pixels without a second assignment.
					connection.LoadImageIntoTexture(texture);

					// Caching on the user lets GetProfileImage take the immediate branch next
					// time.
					playerInfo.ProfilePicture.ProfileImage = texture;
				}
				else if (this == null)
				{
					Trace.TraceError("[ProfilePicController] - Error loading user profile image[" + imageUrl + "]: THIS == NULL! (user closed popup early)");
				}

			}
			catch (Exception ex)
			{
				// Exceptions are logged with the URL and not rethrown, leaving the widget as it
				// was.
				Trace.TraceError("[ProfilePicController] - Error loading user profile image[" + imageUrl + "]: " + ex);
			}
		}

		private void OnProfileImageLoadFailed(string imageUrl, string error)
		{
			// If the component still exists, the level is reset to the local player's current
			// level from PlayerProgressManager, whichever user was requested.
			if (this != null)
			{
				// if the image failed to load, show default image
				PlayerLevel = PlayerProgressManager.GetInstance().currentLevel;
				ShowDefaultUserImage();
			}

			Trace.TraceError("[ProfilePicController] - Error loading user profile image[" + imageUrl + "]: " + error);

			// Cleared even when the component is already destroyed.
			HasProfileImage = false;
		}

		/// <summary>
		/// Only drops the reference; the plane's material keeps its texture while isImageLoaded
		/// turns false.
		/// </summary>
		public void unloadImage()
		{
			loadedImage = null;
		}
		public bool isImageLoaded()
		{
			return loadedImage != null;
		}
		/// <summary>
		/// Does nothing until SaveImage has stored a texture.
		/// </summary>
		public void applyImage()
		{
			if (imagePlane != null && loadedImage != null)
			{
				HideDefaultUserImage();
				imagePlane.GetComponent<Renderer>().material.mainTexture = loadedImage;
			}
		}
	}

}
