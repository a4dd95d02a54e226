namespace IXVEVO.Ralvidor.Common.DependencyInjection
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Unity;

    /// <summary>
    /// IContainer over Unity. Modules are listed from the most specific to the base one (see
    /// ExtendedContainer), and a module may resolve, while it registers, types that a module
    /// listed after it registers. So the extensions are added to Unity on first use, last listed
    /// first: the base registrations exist before the modules built on them.
    /// </summary>
    public abstract class BaseContainer : IContainer
    {
        private readonly IUnityContainer unity = new UnityContainer();
        private readonly List<IContainerModule> pendingModules = new List<IContainerModule>();

        public abstract void AddDefaultModules();

        public void AddModule(IContainerModule module)
        {
            this.pendingModules.Add(module);
        }

        public T Resolve<T>()
        {
            return (T)this.Resolve(typeof(T));
        }

        public object Resolve(Type type)
        {
            return this.Run(() => this.unity.Resolve(type, null));
        }

        public IEnumerable<T> ResolveAll<T>()
        {
            return this.ResolveAll(typeof(T)).Cast<T>().ToArray();
        }

        public IEnumerable<object> ResolveAll(Type type)
        {
            return this.Run(() => this.unity.ResolveAll(type));
        }

        public bool IsRegistered(Type type)
        {
            return this.Run(() => this.unity.IsRegistered(type));
        }

        private TResult Run<TResult>(Func<TResult> job)
        {
            try
            {
                for (var i = this.pendingModules.Count - 1; i >= 0; i--)
                {
                    var module = this.pendingModules[i];
                    this.pendingModules.RemoveAt(i);
                    this.unity.AddExtension(module.Extension);
                }

                return job();
            }
            catch (ResolutionFailedException exc)
            {
                throw new ContainerException(exc.Message, exc);
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.unity.Dispose();
            }
        }
    }
}
