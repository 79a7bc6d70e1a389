// Stands in for Ninject's attributes (namespace Ninject): [Inject] marks the constructor, property
// or method the container fills; a ConstraintAttribute on a parameter or property picks the
// bindings whose metadata it matches.
using System;
using Ninject.Planning.Bindings;

namespace Ninject
{
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class InjectAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public abstract class ConstraintAttribute : Attribute
    {
        public abstract bool Matches(IBindingMetadata metadata);
    }

    /// <summary>Settings the kernel is made with; this container always injects by reflection.</summary>
    public class NinjectSettings
    {
        public bool LoadExtensions { get; set; }
        public bool UseReflectionBasedInjection { get; set; }

        public NinjectSettings()
        {
            LoadExtensions = true;
        }
    }

    /// <summary>Thrown when a service has no binding, more than one, or depends on itself.</summary>
    public class ActivationException : Exception
    {
        public ActivationException(string message) : base(message) { }
    }
}
