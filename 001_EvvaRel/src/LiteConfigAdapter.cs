/*
 * Connects the FlatBuffers slots model to LiteConfigManager: Initialize hands over the URLs, the
 * interval and this adapter as deserializer, then stores each loaded model and raises
 * OnConfigChange.
 */
using System;
using DorveRo.LiteConfig;
using UnityEngine;

public class LiteConfigAdapter : IDeserializer
{
    public static LiteConfigAdapter Instance = new LiteConfigAdapter();

    public event Action<SlotsDataModel> OnConfigChange;
    public SlotsDataModel DataModel { get; private set; }
    
    public void Initialize(string versionUrl, string configUrlTemplate, TimeSpan updateInterval)
    {
        LiteConfigManager.Instance.LoadConfig<SlotsDataModel>(versionUrl, configUrlTemplate, updateInterval,
            this, dataModel =>
            {
                // DataModel is set before the event fires, so handlers reading Instance.DataModel
                // see the new model.
                DataModel = dataModel;

                if (OnConfigChange != null)
                    OnConfigChange(DataModel);
            });
    }

    public T Deserialize<T>(byte[] configData)
    {
        var buffer = new FlatBuffers.ByteBuffer(configData);
        if (!SlotsDataModel.SlotsDataModelBufferHasIdentifier(buffer))
            throw new Exception("Invalid configuration data - expected identifier");
        
        // T must be SlotsDataModel or a type it converts to, otherwise the cast throws
        // InvalidCastException.
        object result = SlotsDataModel.GetRootAsSlotsDataModel(buffer);
        return (T)result;
    }
}
