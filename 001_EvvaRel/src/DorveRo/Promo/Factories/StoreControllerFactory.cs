/*
 * Ninject provider that creates one PromoStoreController from the injected model factory, prefs
 * adapter and view facade, then returns that same instance on every later request.
 */
using System;

using Ninject.Activation;
using DorveRo.Promo.Controllers;

using DorveRo.DI.Utils;

namespace DorveRo.Promo.Factories
{
	public class StoreControllerFactory : Provider<PromoStoreController>
	{
		PromoStoreController _controller;

		public StoreControllerFactory(IPromoModelFactory modelFactory,
		                              IViewUtilityFacade facade,
									  IPlayerPrefsAdapter prefs)
		{
			ModelFactory = modelFactory;
			UtilityFacade = facade;
			PrefsAdapter = prefs;
		}

		public IPromoModelFactory ModelFactory { get; protected set; }
		public IViewUtilityFacade UtilityFacade { get; protected set; }
		public IPlayerPrefsAdapter PrefsAdapter { get; protected set; }

		/// <summary>
		/// If another service type is requested before any controller exists, this returns null;
		/// once a controller has been created, it is returned whatever type is requested.
		/// </summary>
		protected override PromoStoreController CreateInstance (IContext context)
		{
			Type t = context.Request.Service;

			if (t == typeof(PromoStoreController) &&
			    _controller == null)
			{
				_controller = new PromoStoreController(ModelFactory, PrefsAdapter, UtilityFacade);
			}

			return _controller;
		}
	}
}
