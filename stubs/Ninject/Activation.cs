// Stands in for Ninject's activation types (namespace Ninject.Activation): the context and request
// a provider is handed, and Provider<T>, the base of the project's factories.
using System;
using Ninject.Planning.Bindings;
using Ninject.Planning.Targets;

namespace Ninject.Activation
{
    public interface IRequest
    {
        /// <summary>The service type asked for.</summary>
        Type Service { get; }

        /// <summary>The parameter or property being injected, or null for a direct Get.</summary>
        ITarget Target { get; }
    }

    public interface IContext
    {
        IKernel Kernel { get; }
        IRequest Request { get; }
        IBinding Binding { get; }
    }

    public interface IProvider
    {
        Type Type { get; }
        object Create(IContext context);
    }

    public abstract class Provider<T> : IProvider
    {
        public virtual Type Type { get { return typeof(T); } }

        public object Create(IContext context)
        {
            return CreateInstance(context);
        }

        protected abstract T CreateInstance(IContext context);
    }

    internal class Request : IRequest
    {
        public Type Service { get; set; }
        public ITarget Target { get; set; }
    }

    internal class Context : IContext
    {
        public IKernel Kernel { get; set; }
        public IRequest Request { get; set; }
        public IBinding Binding { get; set; }
    }
}
