/*
 * A help dialog with four support buttons. Three open web pages held as constants, and one opens
 * the FAQ through a singleton manager. Awake runs the base setup first and then attaches the
 * handlers, so all four button fields must be assigned before the dialog wakes.
 */
using DorveRo.Helpshift;
using DorveRo.Social;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using UnityEngine;

public class HelpDialog : Dialog
{
	const string fanPageUrl = "http://fans.example/slots";
	const string faqPageUrl = "https://support.example/a/slots/";
	const string privacyUrl = "http://company.example/privacy-policy";
	const string termsUrl = "http://game.example/terms-service-slots";
	
	[SerializeField] ScalingButton fanPageBtn;
	[SerializeField] ScalingButton faqBtn;
	[SerializeField] ScalingButton privacyBtn;
	[SerializeField] ScalingButton termsBtn;
	
	protected override void Awake()
	{
		base.Awake();
		
		fanPageBtn.ButtonPressedEvent += OnFanPageClick;
		faqBtn.ButtonPressedEvent += OnFaqClick;
		privacyBtn.ButtonPressedEvent += OnPrivacyClick;
		termsBtn.ButtonPressedEvent += OnTermsClick;
	}
	
	private void OnFanPageClick(BaseButton btn)
	{
		btn.OpenUrl(fanPageUrl);
	}
	
	private void OnFaqClick(BaseButton btn)
	{
		// Opens the FAQ inside the app rather than at a web address.
		DorveRo.Helpshift.Singleton<IHelpshift, HelpshiftManager>.Instance.InitializeFAQ();
	}
	
	private List<KeyValuePair<string, object>> TestExtractHelpshiftMetaData(object toExtract)
	{
		List<KeyValuePair<string, object>> result = new List<KeyValuePair<string, object>>();
		
		// Every public property is checked. Each matching attribute on a property adds one entry,
		// and the value is stored as its ToString text.
		PropertyInfo[] infos = toExtract.GetType().GetProperties();
		
		string propName = string.Empty;
		object propValue = null;
		
		foreach(PropertyInfo info in infos)
		{
			foreach(object attribute in info.GetCustomAttributes(false))
			{
				if(attribute is IsHelpshiftMetaDataAttribute)
				{
					propValue = info.GetValue(toExtract, null);
					propName = info.Name;
					result.Add(new KeyValuePair<string, object>(propName, propValue.ToString()));
				}
			}
		}
		
		return result;
	}
	
	private void TestHelpshiftMetadata()
	{
		List<KeyValuePair<string, object>> propList = new List<KeyValuePair<string, object>>();
		
		propList.AddRange(PlayerProgressManager.GetInstance().ExtractHelpshiftMetaData());
		// User and permission properties are added only when the social manager reports a login.
		if(DorveRo.Social.Singleton<IFacebookManager, FacebookManager>.Instance.IsLoggedIn)
		{
			propList.AddRange(TestExtractHelpshiftMetaData(DorveRo.Social.Singleton<IFacebookManager, FacebookManager>.Instance.CurrentUser));
			propList.AddRange(TestExtractHelpshiftMetaData(DorveRo.Social.Singleton<IFacebookManager, FacebookManager>.Instance.CurrentUser.Permissions));
		}
		
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		
		sb.Append("HelpShiftMetadataObject \n{");
		
		foreach(KeyValuePair<string, object> p in propList)
		{
			sb.Append(string.Format("\n\t {0} : {1}, ", p.Key, p.Value));
		}
		
		Trace.TraceInformation(sb.ToString());
	}
	
	private void OnPrivacyClick(BaseButton btn)
	{
		btn.OpenUrl(privacyUrl);
	}
	
	private void OnTermsClick(BaseButton btn)
	{
		btn.OpenUrl(termsUrl);
	}
}
