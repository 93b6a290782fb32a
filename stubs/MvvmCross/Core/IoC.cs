// Stand-in for MvvmCross's IoC container: constructor injection, singletons and lazy singletons.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Exceptions;
using MvvmCross.IoC;

namespace MvvmCross
{
    /// <summary>
    /// A dictionary from service type to factory backs the container. A plain registration builds a
    /// new object on each resolve, a singleton returns one instance, and a lazy singleton builds
    /// its instance once, thread-safely, on first resolve. Registering a type again replaces the
    /// earlier entry. Construction picks the public constructor with the most parameters and
    /// resolves each parameter from the container; it falls back to the parameter's default value
    /// and otherwise throws. Mvx.Reset swaps in an empty container, so every earlier registration
    /// is lost. The convention helpers give all interfaces of one creatable class a single shared
    /// lazy instance.
    /// </summary>
    public static class Mvx
    {
        public static IMvxIoCProvider IoCProvider { get; private set; } = new MvxIoCProvider();

        /// <summary>Starts a fresh container (a new app process).</summary>
        public static void Reset() => IoCProvider = new MvxIoCProvider();
    }
}

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        T Resolve<T>() where T : class;
        object Resolve(Type type);
        bool CanResolve<T>() where T : class;
        bool CanResolve(Type type);
        bool TryResolve<T>(out T resolved) where T : class;
        void RegisterSingleton<T>(T instance) where T : class;
        void RegisterSingleton<T>(Func<T> factory) where T : class;
        void RegisterSingleton(Type type, object instance);
        void LazyConstructAndRegisterSingleton(Type interfaceType, Type implementationType);
        void RegisterType<TInterface, TImplementation>() where TInterface : class where TImplementation : class, TInterface;
        void RegisterType(Type interfaceType, Type implementationType);
        T IoCConstruct<T>() where T : class;
        object IoCConstruct(Type type);
    }

    public class MvxIoCProvider : IMvxIoCProvider
    {
        private readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();
        private readonly object _lock = new object();

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            if (TryResolve(type, out var resolved))
                return resolved;
            throw new MvxIoCResolveException("Failed to resolve type {0}", type.FullName);
        }

        public bool CanResolve<T>() where T : class => CanResolve(typeof(T));

        public bool CanResolve(Type type)
        {
            lock (_lock) return _resolvers.ContainsKey(type);
        }

        public bool TryResolve<T>(out T resolved) where T : class
        {
            var found = TryResolve(typeof(T), out var value);
            resolved = (T)value;
            return found;
        }

        private bool TryResolve(Type type, out object resolved)
        {
            Func<object> resolver;
            lock (_lock)
            {
                if (!_resolvers.TryGetValue(type, out resolver))
                {
                    resolved = null;
                    return false;
                }
            }
            resolved = resolver();
            return true;
        }

        public void RegisterSingleton<T>(T instance) where T : class => RegisterSingleton(typeof(T), instance);

        public void RegisterSingleton<T>(Func<T> factory) where T : class => Register(typeof(T), Lazy(() => factory()));

        public void RegisterSingleton(Type type, object instance) => Register(type, () => instance);

        public void LazyConstructAndRegisterSingleton(Type interfaceType, Type implementationType) =>
            Register(interfaceType, Lazy(() => IoCConstruct(implementationType)));

        public void RegisterType<TInterface, TImplementation>() where TInterface : class where TImplementation : class, TInterface =>
            RegisterType(typeof(TInterface), typeof(TImplementation));

        public void RegisterType(Type interfaceType, Type implementationType) =>
            Register(interfaceType, () => IoCConstruct(implementationType));

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        /// <summary>
        /// Uses the constructor with the most parameters and resolves each of them.
        /// </summary>
        public object IoCConstruct(Type type)
        {
            var constructor = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                .OrderByDescending(c => c.GetParameters().Length).FirstOrDefault()
                ?? throw new MvxIoCResolveException("No public constructor on {0}", type.FullName);
            var arguments = constructor.GetParameters().Select(p =>
            {
                if (TryResolve(p.ParameterType, out var value)) return value;
                if (p.HasDefaultValue) return p.DefaultValue;
                throw new MvxIoCResolveException("Failed to resolve parameter {0} of type {1} for {2}", p.Name, p.ParameterType.Name, type.FullName);
            }).ToArray();
            return constructor.Invoke(arguments);
        }

        internal void Register(Type type, Func<object> resolver)
        {
            lock (_lock) _resolvers[type] = resolver;
        }

        private Func<object> Lazy(Func<object> create)
        {
            var lazy = new Lazy<object>(create, true);
            return () => lazy.Value;
        }
    }

    /// <summary>Keeps a class out of CreatableTypes.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxUnconventionalAttribute : Attribute
    {
    }

    public class MvxIoCResolveException : MvxException
    {
        public MvxIoCResolveException(string message, params object[] args) : base(message, args) { }
    }

    public class ServiceTypeAndImplementationTypePair
    {
        public ServiceTypeAndImplementationTypePair(List<Type> serviceTypes, Type implementationType)
        {
            ServiceTypes = serviceTypes;
            ImplementationType = implementationType;
        }

        public List<Type> ServiceTypes { get; }
        public Type ImplementationType { get; }
    }

    public static class MvxTypeExtensions
    {
        /// <summary>Public, non-abstract classes with a public constructor, not marked unconventional.</summary>
        public static IEnumerable<Type> CreatableTypes(this Assembly assembly) =>
            assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition
                                           && !t.IsDefined(typeof(MvxUnconventionalAttribute), true)
                                           && t.GetConstructors(BindingFlags.Public | BindingFlags.Instance).Any());

        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string endingWith) =>
            types.Where(t => t.Name.EndsWith(endingWith, StringComparison.Ordinal));

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types) =>
            types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));

        public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs, IMvxIoCProvider provider)
        {
            foreach (var pair in pairs)
            {
                if (pair.ServiceTypes.Count == 0) continue;
                // All the interfaces of one class share a single instance.
                var lazy = new Lazy<object>(() => provider.IoCConstruct(pair.ImplementationType), true);
                foreach (var serviceType in pair.ServiceTypes)
                    ((MvxIoCProvider)provider).Register(serviceType, () => lazy.Value);
            }
        }
    }
}
