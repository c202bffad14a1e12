/*
 * Holds one Unity container and passes each Resolve<T> call straight to it, so callers can resolve
 * types without touching the container.
 */
using Microsoft.Practices.Unity;

namespace Keysight.BenchVue.Common.ApplicationBase.IoC
{
    public class DependencyResolver
    {
        IUnityContainer _container;

        public DependencyResolver(IUnityContainer container)
        {
            _container = container;
        }

        public T Resolve<T>()
        {
            return _container.Resolve<T>();
        }
    }
}
