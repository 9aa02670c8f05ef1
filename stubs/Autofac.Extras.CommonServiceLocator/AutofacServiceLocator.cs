// Stand-in for Autofac.Extras.CommonServiceLocator (not served by any registry): AutofacServiceLocator, an
// IServiceLocator (CommonServiceLocator) that resolves through an Autofac container.
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using CommonServiceLocator;

namespace Autofac.Extras.CommonServiceLocator
{
    public class AutofacServiceLocator : ServiceLocatorImplBase
    {
        private readonly IComponentContext _container;

        public AutofacServiceLocator(IComponentContext container)
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            if (serviceType == null)
            {
                throw new ArgumentNullException(nameof(serviceType));
            }
            return key == null ? _container.Resolve(serviceType) : _container.ResolveNamed(key, serviceType);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            if (serviceType == null)
            {
                throw new ArgumentNullException(nameof(serviceType));
            }
            var enumerableType = typeof(IEnumerable<>).MakeGenericType(serviceType);
            return ((System.Collections.IEnumerable)_container.Resolve(enumerableType)).Cast<object>().ToArray();
        }
    }
}
