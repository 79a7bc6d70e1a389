/*
 * Ninject provider that builds one VIPController on the first request for that service and returns
 * the same instance afterwards, combining the injected view facade and prefs adapter with a
 * network manager and network controller looked up lazily.
 */
using Ninject.Activation;
using DorveRo.DI.Utils;
using DorveRo.Network;
using DorveRo.Network.Controllers;
using DorveRo.Promo.Utils;

public class VIPControllerProvider : 
  Provider<VIPController> {
  private IViewUtilityFacade _utilityFacade;
  private IPlayerPrefsAdapter _prefsAdapter;
  private VIPController _controller;

  private VIPNetworkController _networkController;

  private INetworkManager _networkManager;

  public VIPControllerProvider(
    IViewUtilityFacade utilityFacade,
    IPlayerPrefsAdapter prefsAdapter) {
    this._utilityFacade = utilityFacade;
    this._prefsAdapter = prefsAdapter;
  }

  protected override VIPController CreateInstance(
    IContext context) {
    if (context.Request.Service == typeof (VIPController)) {
      if (this._controller == null) {
        // The lookup runs only while both are null; when no DotNetMobileServer instance exists,
        // the controller is built with a null network controller.
        if (this._networkManager == null && this._networkController == null) {
          this._networkManager = Singleton<INetworkManager, NetworkManager>.Instance;
          this._networkController = !(DotNetMobileServer.GetInstance() != null) ? null : DotNetMobileServer.GetInstance().VIPApiController;
        }
        this._controller = new VIPController(this._utilityFacade, this._networkManager, this._networkController, this._prefsAdapter);
      }
    }
    return this._controller;
  }
}
