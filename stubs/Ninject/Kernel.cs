// Stands in for Ninject's kernel (namespace Ninject): a small working container. It resolves a
// service through its binding (a class built through its constructor, a constant, or a provider
// that is itself resolved), keeps singletons, binds a concrete class to itself when asked for one
// that has no binding, filters bindings by the ConstraintAttributes on the target, and fills the
// [Inject] properties and methods of each instance once, the first time it is activated.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ninject.Activation;
using Ninject.Modules;
using Ninject.Planning.Bindings;
using Ninject.Planning.Targets;
using Ninject.Syntax;

namespace Ninject
{
    public interface IKernel
    {
        NinjectSettings Settings { get; }
        void Load(params INinjectModule[] modules);
        IBindingToSyntax<T> Bind<T>();
        T Get<T>();
        object Get(Type service);
    }

    public class StandardKernel : IKernel
    {
        private readonly Dictionary<Type, List<Binding>> _bindings = new Dictionary<Type, List<Binding>>();
        private readonly HashSet<object> _activated = new HashSet<object>(ReferenceEqualityComparer.Instance);
        private readonly List<Binding> _resolving = new List<Binding>();

        public StandardKernel(params INinjectModule[] modules) : this(new NinjectSettings(), modules) { }

        public StandardKernel(NinjectSettings settings, params INinjectModule[] modules)
        {
            Settings = settings;
            Bind<IKernel>().ToConstant(this);
            Load(modules);
        }

        public NinjectSettings Settings { get; private set; }

        /// <summary>
        /// Modules are not recorded by name here, so loading the same module twice simply adds its
        /// bindings again, whereas Ninject's kernel refuses a module whose name is already loaded.
        /// </summary>
        public void Load(params INinjectModule[] modules)
        {
            foreach (INinjectModule module in modules)
                module.OnLoad(this);
        }

        public IBindingToSyntax<T> Bind<T>()
        {
            Binding binding = new Binding(typeof(T));
            Add(binding);
            return new BindingBuilder<T>(binding);
        }

        public T Get<T>()
        {
            return (T)Get(typeof(T));
        }

        public object Get(Type service)
        {
            return Resolve(new Request { Service = service });
        }

        private void Add(Binding binding)
        {
            List<Binding> list;
            if (!_bindings.TryGetValue(binding.Service, out list))
                _bindings[binding.Service] = list = new List<Binding>();
            list.Add(binding);
        }

        private List<Binding> Matching(Type service, ITarget target)
        {
            List<Binding> list;
            if (!_bindings.TryGetValue(service, out list))
                return new List<Binding>();
            if (target == null || target.Constraints.Length == 0)
                return list.ToList();
            return list.Where(b => target.Constraints.All(c => c.Matches(b.Metadata))).ToList();
        }

        private static bool IsSelfBindable(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && type != typeof(string)
                && !typeof(Delegate).IsAssignableFrom(type);
        }

        private bool CanResolve(Type service, ITarget target)
        {
            if (Matching(service, target).Count > 0)
                return true;
            return (target == null || target.Constraints.Length == 0) && IsSelfBindable(service);
        }

        private object Resolve(Request request)
        {
            List<Binding> matches = Matching(request.Service, request.Target);
            if (matches.Count == 0)
            {
                if ((request.Target != null && request.Target.Constraints.Length > 0) || !IsSelfBindable(request.Service))
                    throw new ActivationException("No matching bindings are available for " + request.Service.FullName);
                Binding self = new Binding(request.Service) { IsImplicit = true };
                Add(self);
                matches.Add(self);
            }
            if (matches.Count > 1)
                matches = matches.Where(b => !b.IsImplicit).ToList();
            if (matches.Count > 1)
                throw new ActivationException("More than one matching bindings are available for " + request.Service.FullName);
            return Activate(matches[0], request);
        }

        private object Activate(Binding binding, Request request)
        {
            if (binding.IsSingleton && binding.HasInstance)
                return binding.Instance;
            if (_resolving.Contains(binding))
                throw new ActivationException("Cyclical dependency detected while activating " + binding.Service.FullName);
            _resolving.Add(binding);
            try
            {
                Context context = new Context { Kernel = this, Request = request, Binding = binding };
                object instance;
                if (binding.Target == BindingTarget.Constant)
                {
                    instance = binding.Constant;
                }
                else if (binding.Target == BindingTarget.Provider)
                {
                    IProvider provider = Get(binding.ProviderType) as IProvider;
                    if (provider == null)
                        throw new ActivationException(binding.ProviderType.FullName + " is not a provider, so it cannot provide " + binding.Service.FullName);
                    // Settings is never read, so a null from Create comes back to the caller even
                    // when null injection is not allowed; Ninject throws an ActivationException
                    // for a provider that returns null unless AllowNullInjection is set.
                    instance = provider.Create(context);
                }
                else
                {
                    instance = Construct(binding.ImplementationType);
                }
                // A null from a provider is handed back as it is, and not kept as the singleton.
                if (instance == null)
                    return null;
                if (binding.IsSingleton)
                {
                    binding.Instance = instance;
                    binding.HasInstance = true;
                }
                if (_activated.Add(instance))
                    Inject(instance);
                return instance;
            }
            finally
            {
                _resolving.Remove(binding);
            }
        }

        /// <summary>
        /// Builds the class through its [Inject] constructor, else through the public constructor
        /// with the most parameters that can all be resolved.
        /// </summary>
        private object Construct(Type type)
        {
            if (!IsSelfBindable(type))
                throw new ActivationException("Cannot build " + type.FullName + ": it is not a concrete class");
            ConstructorInfo[] constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance);
            // A tie between equally good constructors goes to the first in this ordering, while
            // Ninject throws an ActivationException when more than one constructor scores best.
            ConstructorInfo chosen = constructors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), true))
                ?? constructors.OrderByDescending(c => c.GetParameters().All(p => CanResolve(p.ParameterType, TargetOf(p))))
                               .ThenByDescending(c => c.GetParameters().Length)
                               .FirstOrDefault();
            if (chosen == null)
                throw new ActivationException(type.FullName + " has no public constructor");
            return chosen.Invoke(Arguments(chosen.GetParameters()));
        }

        private static ITarget TargetOf(ParameterInfo parameter)
        {
            return new Target(parameter.Name, parameter.ParameterType, parameter);
        }

        private object[] Arguments(ParameterInfo[] parameters)
        {
            return parameters.Select(p => Resolve(new Request { Service = p.ParameterType, Target = TargetOf(p) })).ToArray();
        }

        /// <summary>Fills the public [Inject] properties, then calls the public [Inject] methods.</summary>
        private void Inject(object instance)
        {
            Type type = instance.GetType();
            // Only public members are read and Settings.InjectNonPublic is ignored, unlike
            // Ninject's kernel, which also injects non-public [Inject] members when that setting
            // is on.
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetSetMethod() == null || !property.IsDefined(typeof(InjectAttribute), true))
                    continue;
                ITarget target = new Target(property.Name, property.PropertyType, property);
                property.SetValue(instance, Resolve(new Request { Service = property.PropertyType, Target = target }), null);
            }
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (method.IsSpecialName || method.ContainsGenericParameters || !method.IsDefined(typeof(InjectAttribute), true))
                    continue;
                method.Invoke(instance, Arguments(method.GetParameters()));
            }
        }
    }
}
