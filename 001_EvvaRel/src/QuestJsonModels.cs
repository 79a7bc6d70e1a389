/*
 * Describes the layout of a quest's JSON styling data for Newtonsoft Json.NET: a title, subtitle,
 * accumulator arm, background and milestone section. Each is built from gradients whose top and
 * bottom stops carry colour and position as lists of floats. The properties have private setters,
 * and the JsonProperty attribute lets the deserializer still assign them, so the objects cannot be
 * changed from outside once parsed.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

public class QuestJsonModels
    {    
        [JsonProperty]
        public string title { get; private set; }

        [JsonProperty]
        public SubTitle subTitle { get; private set; }

        [JsonProperty]
        public AssetGradient accumulatorArm { get; private set; }

        [JsonProperty]
        public AssetGradient background { get; private set; }

        [JsonProperty]
        public MilestoneJson milestones { get; private set; }
    }

    public class SubTitle
    {        
        [JsonProperty]
        public string text { get; private set; }

        [JsonProperty]
        public GradientJson gradient { get; private set; }
    }

    public class GradientJson
    {
        [JsonProperty]
        public TopBottom top { get; private set; }

        [JsonProperty]
        public TopBottom bottom { get; private set; }
    }

    public class TopBottom
    {
        [JsonProperty]
        public List<float> color { get; private set; }

        [JsonProperty]
        public List<float> position { get; private set; }
    }

    public class AssetGradient
    {
        [JsonProperty]
        public GradientJson gradient { get; private set; }
    }

    public class MilestoneJson
    {
        [JsonProperty]
        public List<string> names { get; private set; }

        [JsonProperty]
        public AssetGradient header { get; private set; }

        [JsonProperty]
        public ActiveInactive active { get; private set; }

        [JsonProperty]
        public ActiveInactive inactive { get; private set; }
    }

    /// <summary>
    /// Active and inactive milestone states each carry a main and an inset gradient.
    /// </summary>
    public class ActiveInactive
    {
        [JsonProperty]
        public AssetGradient main { get; private set; }

        [JsonProperty]
        public AssetGradient inset { get; private set; }
    }
