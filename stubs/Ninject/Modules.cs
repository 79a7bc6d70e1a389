// Stands in for Ninject's modules (namespace Ninject.Modules): a module's Load() makes its bindings
// on the kernel that loads it.
using Ninject.Syntax;

namespace Ninject.Modules
{
    public interface INinjectModule
    {
        string Name { get; }
        void OnLoad(IKernel kernel);
    }

    public abstract class NinjectModule : INinjectModule
    {
        public IKernel Kernel { get; private set; }

        public virtual string Name { get { return GetType().FullName; } }

        public void OnLoad(IKernel kernel)
        {
            Kernel = kernel;
            Load();
        }

        public abstract void Load();

        protected IBindingToSyntax<T> Bind<T>()
        {
            return Kernel.Bind<T>();
        }
    }
}
