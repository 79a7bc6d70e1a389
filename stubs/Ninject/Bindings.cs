// Stands in for Ninject's bindings (namespaces Ninject.Planning.Bindings and
// Ninject.Planning.Targets): what a service is bound to, its scope and metadata, and the parameter
// or property a value is injected into.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ninject.Activation;

namespace Ninject.Planning.Bindings
{
    public interface IBindingMetadata
    {
        string Name { get; set; }
        bool Has(string key);
        T Get<T>(string key);
        T Get<T>(string key, T defaultValue);
        void Set(string key, object value);
    }

    public class BindingMetadata : IBindingMetadata
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public string Name { get; set; }

        public bool Has(string key) { return _values.ContainsKey(key); }

        public T Get<T>(string key) { return Get(key, default(T)); }

        public T Get<T>(string key, T defaultValue)
        {
            object value;
            return _values.TryGetValue(key, out value) ? (T)value : defaultValue;
        }

        public void Set(string key, object value) { _values[key] = value; }
    }

    public enum BindingTarget { Self, Type, Constant, Provider }

    public interface IBinding
    {
        Type Service { get; }
        IBindingMetadata Metadata { get; }
        BindingTarget Target { get; }
        bool IsImplicit { get; }
    }

    public class Binding : IBinding
    {
        public Binding(Type service)
        {
            Service = service;
            Metadata = new BindingMetadata();
            Target = BindingTarget.Self;
            ImplementationType = service;
        }

        public Type Service { get; private set; }
        public IBindingMetadata Metadata { get; private set; }
        public BindingTarget Target { get; set; }
        public bool IsImplicit { get; set; }

        /// <summary>The class built for Self and Type bindings.</summary>
        public Type ImplementationType { get; set; }

        /// <summary>The value of a Constant binding.</summary>
        public object Constant { get; set; }

        /// <summary>The provider class of a Provider binding; it is itself resolved from the kernel.</summary>
        public Type ProviderType { get; set; }

        public bool IsSingleton { get; set; }

        internal bool HasInstance;
        internal object Instance;
    }
}

namespace Ninject.Planning.Targets
{
    /// <summary>A constructor or method parameter, or a property, that receives an injected value.</summary>
    public interface ITarget
    {
        string Name { get; }
        Type Type { get; }
        ConstraintAttribute[] Constraints { get; }
    }

    internal class Target : ITarget
    {
        public Target(string name, Type type, ICustomAttributeProvider site)
        {
            Name = name;
            Type = type;
            Constraints = site.GetCustomAttributes(typeof(ConstraintAttribute), true).Cast<ConstraintAttribute>().ToArray();
        }

        public string Name { get; private set; }
        public Type Type { get; private set; }
        public ConstraintAttribute[] Constraints { get; private set; }
    }
}
