/*
 * Binds the meta-feature controllers for Ninject. Adventure and VIP controllers are each resolved
 * through a provider kept in singleton scope.
 */
using Ninject;
using Ninject.Modules;
using DorveRo.MyVegas.Mobile.Slots.Meta.Progressive;

public class MetaDependencies : NinjectModule
{
    public MetaDependencies()
    {
    }

    public override void Load()
    {
        BindAdventure();
        BindVIP();
    }

    private void BindAdventure()
    {
        Bind<AdventureQuestController>().ToProvider<AdventureControllerProvider>();
        Bind<AdventureControllerProvider>().To<AdventureControllerProvider>().InSingletonScope();
        // Read once when Load runs, so the slots meta controllers must already exist at that
        // point.
        var progressiveController = SlotsMetaControllers.GetInstance().SlotsProgressiveController;
        Bind<SlotsProgressiveController>().ToConstant(progressiveController).InSingletonScope();
    }

    private void BindVIP()
    {
        Bind<VIPController>().ToProvider<VIPControllerProvider>();
        Bind<VIPControllerProvider>().To<VIPControllerProvider>().InSingletonScope();
    }
}
