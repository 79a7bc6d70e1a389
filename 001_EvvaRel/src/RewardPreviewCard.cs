/*
 * Fills in a reward preview card. Awake caches child objects by path, and the public setters write
 * the reward name, the property overlay text, the card snipe's color and label, and the buy
 * button's label, handler and tag. LoadRewardImage hides the image plane and asks WWWImageGet for
 * the picture. On success the texture goes onto the plane's material and the plane is shown; a
 * failed load or an empty URL leaves the plane hidden. Both callbacks then remove the URL's entry
 * from WWWImageGet.
 */
using UnityEngine;
using System;
using System.Diagnostics;

/// <summary>
/// A card which displays information on an acquirable reward
/// </summary>
public class RewardPreviewCard : MonoBehaviour
{
    /// <summary>
    /// Property texts longer than this many characters are drawn at half scale.
    /// </summary>
    private const int TextLineLength = 21;

    private GameObject rewardImagePlane;
    private tk2dTextMesh rewardNameTxt;
	private ScalingButton purchaseButton;

	private CardSnipe cardSnipe;
	private tk2dTextMesh propertyTxt;
	private tk2dSlicedSprite propertyOverlayBG;

	private void Awake()
	{
		// The image plane starts hidden and is shown only by a successful load.
		this.rewardImagePlane = this.gameObject.transform.FindChild("Top/Image").gameObject;
		this.rewardImagePlane.SetActive(false);

        this.propertyOverlayBG = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "PropertyOverlay").gameObject.GetComponent<tk2dSlicedSprite>();
		this.propertyTxt = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "PropertyOverlay/PropertyText").gameObject.GetComponent<tk2dTextMesh>();
		this.cardSnipe = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Top/CardSnipe").gameObject.GetComponent<CardSnipe>();
		
		this.rewardNameTxt = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Bottom/RewardName").gameObject.GetComponent<tk2dTextMesh>();
        this.purchaseButton = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Bottom/BuyButton").gameObject.GetComponent<ScalingButton>();
	}

	public void SetPropertyOverlayVisible(bool isVisible)
	{
		this.propertyOverlayBG.gameObject.SetActive(isVisible);
	}
	
	public void SetPropertyText(string text)
	{
		tk2dTextMeshUtils.SetText(this.propertyTxt, text);
        // Only long text changes the scale, and shorter text keeps the mesh's current scale. For
        // example, a 25-character text followed by a 10-character one stays at half size.
        if (text.Length > TextLineLength)
        {
            this.propertyTxt.scale = new Vector3(0.5f, 0.5f, propertyTxt.scale.z);
        }
	}
	
	public void SetCardSnipeVisible(bool isVisible)
	{
		this.cardSnipe.gameObject.SetActive(isVisible);
	}
	
	public void SetCardSnipeInfo(Color color, string text)
	{
		this.cardSnipe.SetFillColor(color);
		this.cardSnipe.SetText(text);
	}

    public void SetRewardName(string name)
    {
        tk2dTextMeshUtils.SetText(this.rewardNameTxt, name);
    }

    public void LoadRewardImage(string imgUrl)
    {
        // Hidden first, so a previous reward's picture does not stay on screen while the new one
        // loads.
        this.rewardImagePlane.SetActive(false);

		PSLog.Log(this, "[RewardPreviewCard] imgUrl = " + imgUrl);
        
        // Null and empty URLs skip the request entirely.
        if (imgUrl != null && imgUrl != string.Empty)
        {
			WWWImageGet.GetDataForImageURL(imgUrl, this.rewardImagePlane, new WWWImageGet.ImageDataCallback(this.OnImageLoadSuccess), new WWWImageGet.ImageDataErrorCallback(this.OnImageLoadFailed));
        }
        else
        {
            Trace.TraceInformation("[RewardPreviewCard] Displaying temp image here!");
            this.DisplayTempImage();
        }
    }

    private void OnImageLoadSuccess(WWW connection, string imageUrl, Texture2D texture)
    {
        try
        {
            Trace.TraceInformation("[RewardPreviewCard] ImageLoadSuccess, rewardImagePlane is: " + this.rewardImagePlane);
            if (this.rewardImagePlane != null)
            {
                // The texture is assigned to the material first. LoadImageIntoTexture then
                // replaces its contents with the downloaded image before the plane is shown.
                this.rewardImagePlane.GetComponent<Renderer>().material.mainTexture = texture;
                this.rewardImagePlane.GetComponent<Renderer>().material.shader = Shader.Find("tk2d/BlendVertexColor");
                connection.LoadImageIntoTexture(texture);
                this.rewardImagePlane.SetActive(true);
            }
        }
        catch (Exception e)
        {
            // Any exception is only logged. The plane stays hidden, and the entry below is still
            // removed.
            Trace.TraceError("OnImageLoadSuccess: Error loading preview reward image[" + imageUrl + "]: " + e.ToString());
        }

		// This runs after the try block whether or not the texture step failed, so both callbacks
		// drop the URL's entry.
		WWWImageGet.instance.RemoveEntryForKey(imageUrl);
    }
    
    private void OnImageLoadFailed(string imageUrl, string error)
    {
        Trace.TraceInformation("OnImageLoadFailed TEST: this[" + this + "]");
        this.DisplayTempImage();
        Trace.TraceError("OnImageLoadFailed: Error loading preview reward image[" + imageUrl + "]: " + error);
		
		WWWImageGet.instance.RemoveEntryForKey(imageUrl);
    }
    
    /// <summary>
    /// Only hides the plane when it exists; no other image is put in its place.
    /// </summary>
    private void DisplayTempImage()
    {
        if (this.rewardImagePlane != null)
		{
			this.rewardImagePlane.SetActive(false);
		}
    }

    public void SetPurchaseButtonData(string cost, BaseButton.ButtonHandlerDelegate pressHandler, object tag)
    {
        this.purchaseButton.SetButtonText(cost);
        // Uses +=, so each call adds another subscription. Passing the same handler twice makes it
        // run twice per press.
        this.purchaseButton.ButtonPressedEvent += pressHandler;
        this.purchaseButton.Tag = tag;
    }
}
