/*
 * Swaps a child login button for a child profile picture according to the social manager's login
 * state. Awake finds both children by name, Start shows the login button, and Update polls every
 * frame. Update calls ShowFacebookStatus only when the manager's IsLoggedIn differs from the
 * cached isLoggedIn flag.
 */
using UnityEngine;

public class FacebookMainMenuButton: MonoBehaviour 
{	
	private GameObject loginButton;
	private DorveRo.MyVegas.Mobile.Meta.Social.Controllers.ProfilePicController profilePic;
	private bool isLoggedIn;
	
	protected virtual void Awake()
	{
		loginButton = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "LoginButton");
		profilePic = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "ProfilePicture").GetComponent<DorveRo.MyVegas.Mobile.Meta.Social.Controllers.ProfilePicController>();	
	}

	protected virtual void Start()
	{
		ShowLoginToFacebookButton();
	}
	
	protected virtual void Update()
	{
		if (DorveRo.Social.Singleton<DorveRo.Social.IFacebookManager, DorveRo.Social.FacebookManager>.Instance.IsLoggedIn != isLoggedIn)
			ShowFacebookStatus();
	}
	
	public void ShowFacebookStatus()
	{
		// Logged in with no current user counts as logged out. isLoggedIn then stays false, so
		// Update re-runs this every frame until the user object is present.
		if (DorveRo.Social.Singleton<DorveRo.Social.IFacebookManager, DorveRo.Social.FacebookManager>.Instance.IsLoggedIn && DorveRo.Social.Singleton<DorveRo.Social.IFacebookManager, DorveRo.Social.FacebookManager>.Instance.CurrentUser != null)
		{
			isLoggedIn = true;
			ShowProfilePicture();
            profilePic.SetPlayerFacebookInfo(DorveRo.Social.Singleton<DorveRo.Social.IFacebookManager, DorveRo.Social.FacebookManager>.Instance.CurrentUser, PlayerProgressManager.GetInstance().currentLevel);
		}
		else
		{
			ShowLoginToFacebookButton();
			isLoggedIn = false;
		}
	}
	
	private void ShowLoginToFacebookButton()
	{
		loginButton.SetActive(true);
		profilePic.gameObject.SetActive(false);
	}
	
	private void ShowProfilePicture()
	{
		loginButton.SetActive(false);
		profilePic.gameObject.SetActive(true);
	}
}
