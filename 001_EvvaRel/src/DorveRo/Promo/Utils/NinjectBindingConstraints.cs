/*
 * Declares Ninject constraint attributes that choose among several bindings of one service by
 * their metadata. A property, field or parameter marked Banners, Blockers or CrossPromos accepts
 * only a binding whose metadata holds IsBanner, IsBlocker or IsCrossPromo respectively, set to
 * true.
 */
using System;
using UnityEngine;
using Ninject;
using Ninject.Modules;
using Ninject.Planning.Bindings;
using DorveRo.Promo.Configs;


namespace DorveRo.Promo.Utils
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = true, Inherited = true)]
    public class Banners : ConstraintAttribute
    {
        public Banners() { }
        public override bool Matches(IBindingMetadata metadata)
        {
            // Has is checked first, so a binding without the key is rejected before any read; a
            // key set to false is rejected too.
            return metadata.Has("IsBanner") && metadata.Get<bool>("IsBanner");
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = true, Inherited = true)]
    public class Blockers : ConstraintAttribute
    {
        public Blockers() { }
        public override bool Matches(IBindingMetadata metadata)
        {
            return metadata.Has("IsBlocker") && metadata.Get<bool>("IsBlocker");
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = true, Inherited = true)]
    public class CrossPromos : ConstraintAttribute
    {
        public CrossPromos() { }
        public override bool Matches(IBindingMetadata metadata)
        {
            return metadata.Has("IsCrossPromo") && metadata.Get<bool>("IsCrossPromo");
        }
    }
}
