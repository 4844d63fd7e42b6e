/*
 * Stand-in for the DryIoc container, which the package feed here does not serve: only what the
 * dashboards' Apps call. Services are registered by type, singleton or transient; Resolve builds
 * them through the public constructor with the most parameters, injecting registered services
 * and resolving Func<T> parameters as factories that resolve T at each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace DryIoc
{
    public interface IReuse
    {
    }

    public static class Reuse
    {
        private class ReuseKind : IReuse
        {
        }

        public static readonly IReuse Transient = new ReuseKind();
        public static readonly IReuse Singleton = new ReuseKind();
    }

    public class Container
    {
        private readonly Dictionary<Type, KeyValuePair<Type, IReuse>> registrations = new Dictionary<Type, KeyValuePair<Type, IReuse>>();
        private readonly Dictionary<Type, object> singletons = new Dictionary<Type, object>();

        public void Register<TService, TImplementation>(IReuse reuse = null) where TImplementation : TService
        {
            registrations[typeof(TService)] = new KeyValuePair<Type, IReuse>(typeof(TImplementation), reuse ?? Reuse.Transient);
        }

        public void Register<TService>(IReuse reuse = null)
        {
            Register<TService, TService>(reuse);
        }

        public TService Resolve<TService>()
        {
            return (TService)Resolve(typeof(TService));
        }

        private object Resolve(Type service)
        {
            if (service.IsGenericType && service.GetGenericTypeDefinition() == typeof(Func<>))
            {
                var target = service.GetGenericArguments()[0];
                var call = Expression.Call(Expression.Constant(this), typeof(Container).GetMethod(nameof(Resolve), Type.EmptyTypes).MakeGenericMethod(target));
                return Expression.Lambda(service, call).Compile();
            }
            if (!registrations.TryGetValue(service, out var registration))
            {
                throw new InvalidOperationException($"Unable to resolve {service}: it is not registered.");
            }
            lock (singletons)
            {
                if (registration.Value == Reuse.Singleton && singletons.TryGetValue(service, out var existing)) return existing;
            }
            var constructor = registration.Key.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            var instance = constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
            if (registration.Value == Reuse.Singleton)
            {
                lock (singletons) singletons[service] = instance;
            }
            return instance;
        }
    }
}
