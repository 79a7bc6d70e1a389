using System;
using DorveRo.DI.Utils;
using DorveRo.MyVegas.Mobile.Meta.VIPPlatform;
using DorveRo.Network.Models;

/// <summary>
/// The VIP program as its HUD button, info dialogs and support screens see it: the player's
/// VIP status and tier settings, and the views it shows them in.
/// </summary>
public interface IVIPController
{
	bool IsActive { get; }
	VIPConfig Configuration { get; }
	VIPBonuses TierConfigurations { get; }
	VIPStatus Status { get; }
	ScalingButton HUDButton { get; }
	IMainView MainView { get; }
	IViewManager Views { get; }
	VIPHUDButton HUDObject { get; }

	/// <summary>
	/// onInit runs once the status is known.
	/// </summary>
	void AssignStatusInitCallback(Action<VIPStatus, bool> onInit);
}
