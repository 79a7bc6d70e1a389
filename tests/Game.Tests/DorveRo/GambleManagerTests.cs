using System;
using DorveRo.Meta.Gamble;
using DorveRo.Network.Models.Gamble;
using UnityEngine;
using Xunit;

namespace Game.Tests.DorveRo
{
	[Collection("EngineLoop")]
	public class GambleManagerTests
	{
		/// <summary>
		/// The offer a spin brings shows the gamble button only in its host game (an offer naming no
		/// host game is for any game), and each check uses the offer up, shown or not.
		/// </summary>
		[Fact]
		public void AnOfferShowsTheButtonOnlyInItsHostGameAndIsUsedUpByTheCheck()
		{
			GambleManager gamble = GambleManager.GetInstance();
			Transform anchor = new GameObject("WinAnchor").transform;
			gamble.SetGambleButtonAnchor(anchor, new Vector3(0, -50, 0), 16);
			int shown = 0;
			Action onShown = () => shown++;
			GambleManager.GambleButtonShown += onShown;
			try
			{
				gamble.SetGambleTrigger(new RedBlackSuit_GambleTrigger { HostGameName = "Luxor", GambleGameName = "RedBlackSuit" });
				Assert.False(gamble.CheckGambleTrigger("Mirage"));
				Assert.False(gamble.CheckGambleTrigger("Luxor"));
				Assert.Equal(0, shown);

				gamble.SetGambleTrigger(new RedBlackSuit_GambleTrigger { GambleGameName = "RedBlackSuit" });
				Assert.True(gamble.CheckGambleTrigger("Mirage"));
				Assert.Equal(1, shown);
				Assert.Same(anchor, gamble.gambleButton.transform.parent);
				Assert.Equal(16, gamble.gambleButton.gameObject.layer);
				Assert.False(gamble.CheckGambleTrigger("Mirage"));
			}
			finally
			{
				GambleManager.GambleButtonShown -= onShown;
				gamble.HideGambleButton();
			}
		}

		/// <summary>
		/// Two offers checked while the win anchor is inactive: once the anchor shows, the button
		/// scales in to its prefab's size.
		/// </summary>
		[Fact]
		public void AButtonShownTwiceUnderAnInactiveAnchorScalesInToItsSizeOnceTheAnchorShows()
		{
			GambleManager gamble = GambleManager.GetInstance();
			GameObject anchor = new GameObject("WinAnchor");
			anchor.SetActive(false);
			gamble.SetGambleButtonAnchor(anchor.transform, new Vector3(0, -50, 0), 16);
			Vector3 size = Resources.Load<GameObject>("Prefabs/RedBlackSuit_GambleButton").transform.localScale;
			try
			{
				for (int offer = 0; offer < 2; offer++)
				{
					gamble.SetGambleTrigger(new RedBlackSuit_GambleTrigger { GambleGameName = "RedBlackSuit" });
					Assert.True(gamble.CheckGambleTrigger("Mirage"));
				}
				anchor.SetActive(true);
				Transform button = gamble.gambleButton.transform;
				Assert.True(EngineLoop.RunUntil(() => button.localScale == size, 120), "the button's scale is " + button.localScale);
			}
			finally
			{
				gamble.HideGambleButton();
			}
		}
	}
}
