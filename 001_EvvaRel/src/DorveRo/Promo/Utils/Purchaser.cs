/*
 * Ninject constraint attribute: an injection target marked with it accepts only bindings whose
 * metadata contains IsPurchaser with the value true, and bindings lacking the key are rejected.
 */
using System;
using UnityEngine;
using Ninject;
using Ninject.Planning.Bindings;

namespace DorveRo.Promo.Utils
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = true, Inherited = true)]
    public class Purchaser : ConstraintAttribute
    {
        public Purchaser()
        {
        }

        public override bool Matches(IBindingMetadata metadata)
        {
            return metadata.Has ("IsPurchaser") && metadata.Get<bool>("IsPurchaser");
        }
    }
}
