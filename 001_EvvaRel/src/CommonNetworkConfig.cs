/*
 * Reports which server environment the build targets and supplies its base URL. A subclass
 * implements ConfigureEndPoint, which sets the protected using* flags and baseUrl. Every Is* query
 * and GetBaseUrl call it first, so it runs again on each query. GetEnvironment and GetAppName test
 * the flags in a fixed order and return the label for the first flag that is set. The
 * per-environment endpoint strings are abstract here and are not read by this class.
 */
using System;
using UnityEngine;

public abstract class CommonNetworkConfig
{
    /// <summary>
    /// Nothing here keeps these flags exclusive. If several are set, the first matching branch in
    /// GetEnvironment and GetAppName wins, and production is checked first.
    /// </summary>
    protected bool usingProduction { get; set; }
    protected bool usingStage { get; set; }
    protected bool usingQA { get; set; }
    protected bool usingQA2 { get; set; }
    protected bool usingQA3 { get; set; }
    protected bool usingTrunk { get; set; }
    protected bool usingDemo { get; set; }
    protected bool usingDev1 { get; set; }
    protected bool usingDev2 { get; set; }
    protected bool usingDev3 { get; set; }
    protected bool usingDev4 { get; set; }
    protected bool usingDev5 { get; set; }
    protected bool usingDev6 { get; set; }
    protected bool usingDev7 { get; set; }
    protected bool usingDev8 { get; set; }
    protected bool usingDev9 { get; set; }
    protected bool usingDev10 { get; set; }
    protected bool usingLocal { get; set; }
    protected bool usingHotfix { get; set; }
    protected bool usingSim { get; set; }

    /// <summary>
    /// Each Is* method re-runs ConfigureEndPoint before reading its flag, so the subclass refreshes
    /// the flag on every query.
    /// </summary>
    public bool IsProd()
    {
        this.ConfigureEndPoint();
        return this.usingProduction;
    }

    public bool IsStage()
    {
        this.ConfigureEndPoint();
        return this.usingStage;
    }

    public bool IsQA()
    {
        this.ConfigureEndPoint();
        return  this.usingQA;
    }

    public bool IsQA2()
    {
        this.ConfigureEndPoint();
        return  this.usingQA2;
    }

    public bool IsQA3()
    {
        this.ConfigureEndPoint();
        return  this.usingQA3;
    }
    
    public bool IsTrunk()
    {
        this.ConfigureEndPoint();
        return  this.usingTrunk;
    }

    public bool IsDemo()
    {
        this.ConfigureEndPoint();
        return  this.usingDemo;
    }

    public bool IsDev1()
    {
        this.ConfigureEndPoint(); 
        return this.usingDev1;
    }

    public bool IsDev2()
    {
        this.ConfigureEndPoint();
        return this.usingDev2;
    }

    public bool IsDev3()
    {
        this.ConfigureEndPoint(); 
        return this.usingDev3;
    }

    public bool IsDev4()
    {
        this.ConfigureEndPoint();
        return this.usingDev4;
    }
    
    public bool IsDev5()
    {
        this.ConfigureEndPoint();
        return this.usingDev5;
    }

    public bool IsDev6()
    {
        this.ConfigureEndPoint(); 
        return this.usingDev6;
    }

    public bool IsDev7()
    {
        this.ConfigureEndPoint();
        return this.usingDev7;
    }

    public bool IsDev8()
    {
        this.ConfigureEndPoint();
        return this.usingDev8;
    }

    public bool IsDev9()
    {
        this.ConfigureEndPoint(); 
        return this.usingDev9;
    }
    
    public bool IsDev10()
    {
        this.ConfigureEndPoint();
        return this.usingDev10;
    }

    public bool IsHotfix()
    {
        this.ConfigureEndPoint();
        return this.usingHotfix;
    }

    /// <summary>
    /// Neither GetEnvironment nor GetAppName consults this flag, so a local setup gets their
    /// fallback labels unless another flag is also set.
    /// </summary>
    public bool IsLocalDev()
    {
        this.ConfigureEndPoint();
        return this.usingLocal;
    }
    
    public bool IsSim()
    {
        this.ConfigureEndPoint();
        return this.usingSim;
    }

    /// <summary>
    /// Checks up to 19 flags, each through an Is* call that re-runs ConfigureEndPoint, and returns
    /// the label of the first one set. With only usingDev3 set, it tests production, stage, QA,
    /// QA2, QA3, trunk, demo, Dev1 and Dev2 before returning "DEV3". Demo is reported as "D", and
    /// when no flag is set the result is "DEV".
    /// </summary>
    public string GetEnvironment()
    {
        if (this.IsProd())
        {
            return "PROD";
        }
        if (this.IsStage())
        {
            return "STAGE";
        }
        if (this.IsQA())
        {
            return "QA";
        }
        if (this.IsQA2())
        {
            return "QA2";
        }
        if (this.IsQA3())
        {
            return "QA3";
        }
        if (this.IsTrunk())
        {
            return "TRUNK";
        }
        if (this.IsDemo())
        {
            return "D";
        }
        if (this.IsDev1())
        {
            return "DEV1";
        }
        if (this.IsDev2())
        {
            return "DEV2";
        }
        if (this.IsDev3())
        {
            return "DEV3";
        }
        if (this.IsDev4())
        {
            return "DEV4";
        }
        if (this.IsDev5())
        {
            return "DEV5";
        }
        if (this.IsDev6())
        {
            return "DEV6";
        }
        if (this.IsDev7())
        {
            return "DEV7";
        }
        if (this.IsDev8())
        {
            return "DEV8";
        }
        if (this.IsDev9())
        {
            return "DEV9";
        }
        if (this.IsDev10())
        {
            return "DEV10";
        }
        if (this.IsHotfix())
        {
            return "HOTFIX";
        }
        if (this.IsSim())
        {
            return "SIM";
        }
        return "DEV";
    }

    /// <summary>
    /// Uses the same order of checks as GetEnvironment, mapping each environment to a display name.
    /// The fallback when no flag is set is the same string as the demo branch returns, so those two
    /// cases cannot be told apart by name.
    /// </summary>
    public string GetAppName()
    {
        if (this.IsProd())
        {
            return "myVEGAS";
        }
        if (this.IsStage())
        {
            return "myVEGAS S";
        }
        if (this.IsQA())
        {
            return "myVEGAS QA";
        }
        if (this.IsQA2())
        {
            return "myVEGAS QA2";
        }
        if (this.IsQA3())
        {
            return "myVEGAS QA3";
        }
        if (this.IsTrunk())
        {
            return "myVEGAS T";
        }
        if (this.IsDemo())
        {
            return "myVEGAS D";
        }
        if (this.IsDev1())
        {
            return "myVEGAS d1";
        }
        if (this.IsDev2())
        {
            return "myVEGAS d2";
        }
        if (this.IsDev3())
        {
            return "myVEGAS d3";
        }
        if (this.IsDev4())
        {
            return "myVEGAS d4";
        }
        if (this.IsDev5())
        {
            return "myVEGAS d5";
        }
        if (this.IsDev6())
        {
            return "myVEGAS d6";
        }
        if (this.IsDev7())
        {
            return "myVEGAS d7";
        }
        if (this.IsDev8())
        {
            return "myVEGAS d8";
        }
        if (this.IsDev9())
        {
            return "myVEGAS d9";
        }
        if (this.IsDev10())
        {
            return "myVEGAS d10";
        }
        if (this.IsHotfix())
        {
            return "myVEGAS HF";
        }
        if (this.IsSim())
        {
            return "myVEGAS SIM";
        }

        return "myVEGAS D";
    }

    /// <summary>
    /// One endpoint per environment, required of every subclass; this class reads only baseUrl,
    /// never these.
    /// </summary>
    protected abstract string PRODUCTION_ENDPOINT { get; }
    protected abstract string STAGE_ENDPOINT { get; }
    protected abstract string QA_ENDPOINT { get; }
    protected abstract string QA2_ENDPOINT { get; }
    protected abstract string QA3_ENDPOINT { get; }
    protected abstract string TRUNK_ENDPOINT { get; }
    protected abstract string DEMO_ENDPOINT { get; }
    protected abstract string DEV1_ENDPOINT { get; }
    protected abstract string DEV2_ENDPOINT { get; }
    protected abstract string DEV3_ENDPOINT { get; }
    protected abstract string DEV4_ENDPOINT { get; }
    protected abstract string DEV5_ENDPOINT { get; }
    protected abstract string DEV6_ENDPOINT { get; }
    protected abstract string DEV7_ENDPOINT { get; }
    protected abstract string DEV8_ENDPOINT { get; }
    protected abstract string DEV9_ENDPOINT { get; }
    protected abstract string DEV10_ENDPOINT { get; }
    protected abstract string SIM_ENDPOINT { get; }
    protected abstract string LOCAL_ENDPOINT { get; }
    protected abstract string HOTFIX_ENDPOINT { get; }

    /// <summary>
    /// Written by ConfigureEndPoint and read only through GetBaseUrl.
    /// </summary>
    protected string baseUrl { get; set; }

    /// <summary>
    /// Configures first, then throws InvalidOperationException if the subclass left baseUrl null or
    /// empty. The trailing slash matters when relative URIs are resolved against the result: a base
    /// ending in /api resolves "login" to /login, while /api/ resolves it to /api/login. The Uri
    /// constructor throws if the string is not a valid absolute URI.
    /// </summary>
    public Uri GetBaseUrl()
    {
        this.ConfigureEndPoint();

        string urlString = this.baseUrl;
        if (string.IsNullOrEmpty(urlString))
        {
            throw new System.InvalidOperationException("NetworkConfig.baseUrl is null or empty. (After executing ConfigureEndPoint().)");
        }

        if (!urlString.EndsWith("/"))
        {
            urlString += '/';
        }

        return new System.Uri(urlString);
    }

    /// <summary>
    /// Both web getters return Unity's Application.absoluteURL unchanged and do not depend on the
    /// configured environment.
    /// </summary>
    public string GetWebGLUrl()
    {
        return Application.absoluteURL.ToString();
    }
    public string GetWebPlayerUrl()
    {
        return Application.absoluteURL.ToString();
    }

    /// <summary>
    /// Has to set baseUrl and the using* flags. Because it is invoked on every query, repeated runs
    /// need to leave the same state.
    /// </summary>
    protected abstract void ConfigureEndPoint();
}
