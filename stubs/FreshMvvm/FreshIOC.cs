// Stands in for FreshMvvm's FreshIOC (TinyIoC semantics): instances by type and name, other classes built by constructor injection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace FreshMvvm
{
    public interface IFreshIOC
    {
        void Register<T>(T instance) where T : class;
        void Register<T>(T instance, string name) where T : class;
        T Resolve<T>() where T : class;
        T Resolve<T>(string name) where T : class;
        object Resolve(Type resolveType);
    }

    public static class FreshIOC
    {
        public static IFreshIOC Container { get; } = new FreshTinyIOCBuiltIn();
    }

    public static class Constants
    {
        public const string DefaultNavigationServiceName = "DefaultNavigationServiceName";
    }

    internal class FreshTinyIOCBuiltIn : IFreshIOC
    {
        readonly Dictionary<(Type, string), object> _instances = new Dictionary<(Type, string), object>();
        readonly HashSet<Type> _checking = new HashSet<Type>();

        public void Register<T>(T instance) where T : class => Register(instance, "");

        public void Register<T>(T instance, string name) where T : class => _instances[(typeof(T), name ?? "")] = instance;

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        // A name that was never registered falls back to the unnamed registration, then to construction.
        public T Resolve<T>(string name) where T : class =>
            _instances.TryGetValue((typeof(T), name ?? ""), out var instance) ? (T)instance : Resolve<T>();

        public object Resolve(Type resolveType)
        {
            if (_instances.TryGetValue((resolveType, ""), out var instance))
                return instance;
            var ctor = Constructor(resolveType) ?? throw new InvalidOperationException($"Unable to resolve type: {resolveType.FullName}");
            return ctor.Invoke(ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }

        bool CanResolve(Type type) => _instances.ContainsKey((type, "")) || Constructor(type) != null;

        // The greediest public constructor whose parameters are all registered or constructible classes;
        // primitives, strings and other value types are never resolvable.
        ConstructorInfo Constructor(Type type)
        {
            if (!type.IsClass || type.IsAbstract || type == typeof(string) || !_checking.Add(type))
                return null;
            try
            {
                return type.GetConstructors().OrderByDescending(c => c.GetParameters().Length)
                    .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType)));
            }
            finally { _checking.Remove(type); }
        }
    }
}

namespace TinyIoC
{
    internal class TinyIoCNamespace { }
}

namespace FreshMvvmSample.PageModels
{
    internal class FreshMvvmSampleNamespace { }
}
