/*
 * A Ninject provider that lazily builds a single AdventureQuestController from its
 * constructor-injected dependencies and hands back that same instance on later requests.
 */
using Ninject.Activation;
using DorveRo.DI.Utils;
using System;

public class AdventureControllerProvider : Provider<AdventureQuestController>
{
	AdventureQuestController _controller;

	IDialogManager _dialogs;
	DorveRo.MyVegas.Mobile.Slots.Meta.Progressive.SlotsProgressiveController _progressives;
	IViewManager _views;
	IMainView _main;
	IEventManager _events;

	public AdventureControllerProvider(IDialogManager dialogs, DorveRo.MyVegas.Mobile.Slots.Meta.Progressive.SlotsProgressiveController progressives, IViewManager views, IMainView main, IEventManager events)
	{
		_dialogs = dialogs;
		_progressives = progressives;
		_views = views;
		_main = main;
		_events = events;
	}

	protected override AdventureQuestController CreateInstance(IContext context)
	{
		Type service = context.Request.Service;
		// A controller is created only for a request of exactly AdventureQuestController; other
		// requests get the cached instance, or null if none was built yet.
		if (service == typeof(AdventureQuestController) && _controller == null)
		{
			_controller = new AdventureQuestController(_dialogs, _progressives, _views, _main, _events);
		}

		return _controller;
	}
}
