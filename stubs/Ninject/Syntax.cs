// Stands in for Ninject's fluent binding syntax (namespace Ninject.Syntax): Bind<T>().To...(),
// then InSingletonScope() and WithMetadata(key, value).
using System;
using Ninject.Activation;
using Ninject.Planning.Bindings;

namespace Ninject.Syntax
{
    /// <summary>
    /// Only scope and metadata are offered in this stub; Ninject's interface of this name also
    /// carries When conditions, Named, constructor and property arguments, and OnActivation hooks.
    /// </summary>
    public interface IBindingWhenInNamedWithOrOnSyntax<T>
    {
        IBindingWhenInNamedWithOrOnSyntax<T> InSingletonScope();
        IBindingWhenInNamedWithOrOnSyntax<T> InTransientScope();
        IBindingWhenInNamedWithOrOnSyntax<T> WithMetadata(string key, object value);
    }

    public interface IBindingToSyntax<T>
    {
        IBindingWhenInNamedWithOrOnSyntax<T> ToSelf();
        IBindingWhenInNamedWithOrOnSyntax<T> To<TImplementation>() where TImplementation : T;
        IBindingWhenInNamedWithOrOnSyntax<T> To(Type implementation);
        IBindingWhenInNamedWithOrOnSyntax<T> ToConstant(T value);
        IBindingWhenInNamedWithOrOnSyntax<T> ToProvider<TProvider>() where TProvider : IProvider;
        IBindingWhenInNamedWithOrOnSyntax<T> ToProvider(Type providerType);
    }

    internal class BindingBuilder<T> : IBindingToSyntax<T>, IBindingWhenInNamedWithOrOnSyntax<T>
    {
        private readonly Binding _binding;

        public BindingBuilder(Binding binding)
        {
            _binding = binding;
        }

        public IBindingWhenInNamedWithOrOnSyntax<T> ToSelf()
        {
            _binding.Target = BindingTarget.Self;
            _binding.ImplementationType = typeof(T);
            return this;
        }

        public IBindingWhenInNamedWithOrOnSyntax<T> To<TImplementation>() where TImplementation : T
        {
            return To(typeof(TImplementation));
        }

        public IBindingWhenInNamedWithOrOnSyntax<T> To(Type implementation)
        {
            _binding.Target = BindingTarget.Type;
            _binding.ImplementationType = implementation;
            return this;
        }

        /// <summary>A constant is a singleton: it is injected once, the first time it is resolved.</summary>
        public IBindingWhenInNamedWithOrOnSyntax<T> ToConstant(T value)
        {
            _binding.Target = BindingTarget.Constant;
            _binding.Constant = value;
            _binding.IsSingleton = true;
            return this;
        }

        public IBindingWhenInNamedWithOrOnSyntax<T> ToProvider<TProvider>() where TProvider : IProvider
        {
            return ToProvider(typeof(TProvider));
        }

        public IBindingWhenInNamedWithOrOnSyntax<T> ToProvider(Type providerType)
        {
            _binding.Target = BindingTarget.Provider;
            _binding.ProviderType = providerType;
            return this;
        }

        public IBindingWhenInNamedWithOrOnSyntax<T> InSingletonScope()
        {
            _binding.IsSingleton = true;
            return this;
        }

        public IBindingWhenInNamedWithOrOnSyntax<T> InTransientScope()
        {
            _binding.IsSingleton = false;
            return this;
        }

        public IBindingWhenInNamedWithOrOnSyntax<T> WithMetadata(string key, object value)
        {
            _binding.Metadata.Set(key, value);
            return this;
        }
    }
}
