/// <summary>
/// Supplies the slots server base URL for each named environment and picks one the first time
/// ConfigureEndPoint runs. Most endpoints join a host to the shared API base path, and the local
/// one can come from an environment variable. ConfigureEndPoint starts from production and lets the
/// LocalNetworkConfig force flags override it. It stores the result in the inherited baseUrl and
/// the using flags.
/// </summary>
public class SlotsNetworkConfig : CommonNetworkConfig
{

    /// <summary>
    /// Shared suffix appended to each host below, except the local endpoint, which returns a whole
    /// URL.
    /// </summary>
    private static string BASEPATH = "/mobile/api/";

    protected override string PRODUCTION_ENDPOINT
    {
        get { return "https://mobile.gameservice.example" + SlotsNetworkConfig.BASEPATH; }
    }

    protected override string STAGE_ENDPOINT
    {
        get { return "https://stage.testservice.example" + SlotsNetworkConfig.BASEPATH; }
    }

    protected override string QA_ENDPOINT
    {
        get { return "http://qa.testservice.example" + SlotsNetworkConfig.BASEPATH; }
    }

    protected override string QA2_ENDPOINT
    {
        get { return "http://qa2.gameservice.example" + SlotsNetworkConfig.BASEPATH; }
    }

    protected override string QA3_ENDPOINT
    {
        get { return "http://qa3.gameservice.example" + SlotsNetworkConfig.BASEPATH; }
    }

    protected override string TRUNK_ENDPOINT
    {
        get { return "http://trunk.testservice.example" + SlotsNetworkConfig.BASEPATH; }
    }

    protected override string DEMO_ENDPOINT
    {
        get { return "https://demo.testservice.example/" + SlotsNetworkConfig.BASEPATH; }
    }

    protected override string DEV1_ENDPOINT
    {
        get { return "http://dev1.gameservice.example/" + SlotsNetworkConfig.BASEPATH; }
    }

    protected override string DEV2_ENDPOINT
    {
        get { return "http://dev2.gameservice.example/" + SlotsNetworkConfig.BASEPATH; }
    }

    protected override string DEV3_ENDPOINT
    {
        get { return "http://dev3.gameservice.example/" + SlotsNetworkConfig.BASEPATH; }
    }

    protected override string DEV4_ENDPOINT
    {
        get { return "http://dev4.gameservice.example/" + SlotsNetworkConfig.BASEPATH; }
    }

    protected override string DEV5_ENDPOINT
    {
        get { return "https://dev5.gameservice.example/" + SlotsNetworkConfig.BASEPATH; }
    }

    protected override string DEV6_ENDPOINT
    {
        get { return "https://dev6.gameservice.example/" + SlotsNetworkConfig.BASEPATH; }
    }

    protected override string DEV7_ENDPOINT
    {
        get { return "https://dev7.gameservice.example/" + SlotsNetworkConfig.BASEPATH; }
    }

    protected override string DEV8_ENDPOINT
    {
        get { return "https://dev8.gameservice.example/" + SlotsNetworkConfig.BASEPATH; }
    }

    protected override string DEV9_ENDPOINT
    {
        get { return "https://dev9.gameservice.example/" + SlotsNetworkConfig.BASEPATH; }
    }

    protected override string DEV10_ENDPOINT
    {
        get { return "https://dev10.gameservice.example/" + SlotsNetworkConfig.BASEPATH; }
    }

    protected override string SIM_ENDPOINT
    {
        get { return "https://server-simulator.example" + SlotsNetworkConfig.BASEPATH; }
    }

    protected override string LOCAL_ENDPOINT
    {
        // A set GAME_SERVER_URL environment variable takes precedence; the built-in localhost URL
        // applies only when it is unset.
        get { return System.Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://localhost/mobile/api"; }
    }

    protected override string HOTFIX_ENDPOINT
    {
        get { return "http://hotfix.testservice.example" + SlotsNetworkConfig.BASEPATH; }
    }

    protected override void ConfigureEndPoint()
    {
        // Null means no endpoint has been chosen yet; once baseUrl is set, later calls change
        // nothing, so the flags are read only once.
        if (baseUrl == null)
        {

            // Production is the fallback when no force flag is true, so it is assigned before the
            // checks.
            usingProduction = true;
            baseUrl = PRODUCTION_ENDPOINT;

            // Flags are tested in order: production, stage, QA, then local; the first true one
            // wins, so setting several picks the earliest.
            if (LocalNetworkConfig.FORCE_PROD)
            {
                usingProduction = true;
                baseUrl = PRODUCTION_ENDPOINT;
            }
            else if (LocalNetworkConfig.FORCE_STAGE)
            {
                // Each override clears usingProduction and sets only its own flag, leaving the
                // other using flags as they were.
                usingProduction = false;
                usingStage = true;
                baseUrl = STAGE_ENDPOINT;
            }
            else if (LocalNetworkConfig.FORCE_QA)
            {
                usingProduction = false;
                usingQA = true;
                baseUrl = QA_ENDPOINT;
            }
            else if ((DorveRo.Network.Device.IsRunningOnMobileDevice() && LocalNetworkConfig.FORCE_DEVICE_LOCAL) ||
                     (!DorveRo.Network.Device.IsRunningOnMobileDevice() && LocalNetworkConfig.FORCE_LOCAL))
            {
                usingProduction = false;
                usingLocal = true;
                baseUrl = LOCAL_ENDPOINT;
            }

            // Logged only when an endpoint is first chosen, because it sits inside the null check.
            System.Diagnostics.Trace.TraceInformation("BASE SERVER URL: " + baseUrl);
        }
    }
}
