/*
 * Ninject constraint attribute: an injection target marked with it accepts only bindings whose
 * metadata contains IsStore with the value true, and bindings lacking the key are rejected.
 */
using System;
using UnityEngine;
using Ninject;
using Ninject.Planning.Bindings;

namespace DorveRo.Promo.Utils
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = true, Inherited = true)]
    public class Stores : ConstraintAttribute
    {
        public Stores()
        {
        }

        public override bool Matches(IBindingMetadata metadata)
        {
            return metadata.Has ("IsStore") && metadata.Get<bool>("IsStore");
        }
    }
}
