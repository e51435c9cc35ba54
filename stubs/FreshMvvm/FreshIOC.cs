// Stand-in for FreshMvvm's IoC container (FreshIOC / IFreshIOC / IRegisterOptions): the FreshMvvm package is not
// served here. Constructor injection: the greediest public constructor whose parameters can all be filled is used;
// as in TinyIoC, a registration of an interface or abstract class keeps one object (AsMultiInstance() makes a new one
// on each Resolve), one of a concrete class makes a new one unless AsSingleton() is called; an instance registration
// always hands back that instance; concrete classes that were never registered are built the same way, each time anew.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace FreshMvvm
{
    /// <summary>
    /// FreshMvvm's IRegisterOptions also offers reference and constructor choices (such as
    /// WithWeakReference and UsingConstructor); this stub has only the two lifetime switches.
    /// </summary>
    public interface IRegisterOptions
    {
        IRegisterOptions AsSingleton();
        IRegisterOptions AsMultiInstance();
    }

    /// <summary>
    /// This stub has two Register and two Resolve overloads; FreshMvvm's IFreshIOC also has named
    /// registrations, named resolutions and Unregister.
    /// </summary>
    public interface IFreshIOC
    {
        IRegisterOptions Register<RegisterType, RegisterImplementation>()
            where RegisterType : class
            where RegisterImplementation : class, RegisterType;

        IRegisterOptions Register<RegisterType>(RegisterType instance) where RegisterType : class;

        ResolveType Resolve<ResolveType>() where ResolveType : class;

        object Resolve(Type resolveType);
    }

    public static class FreshIOC
    {
        public static IFreshIOC Container { get; } = new FreshIOCContainer();
    }

    public class FreshIOCResolutionException : Exception
    {
        public FreshIOCResolutionException(Type type, string reason)
            : base($"Cannot resolve {type.FullName}: {reason}") { }
    }

    internal sealed class FreshIOCContainer : IFreshIOC
    {
        private sealed class Registration : IRegisterOptions
        {
            public Type Implementation;
            public bool Singleton;
            public bool IsInstance;
            public object Instance;

            public IRegisterOptions AsSingleton()
            {
                Singleton = true;
                return this;
            }

            public IRegisterOptions AsMultiInstance()
            {
                if (IsInstance)
                    throw new InvalidOperationException("An instance registration cannot be made multi-instance.");
                Singleton = false;
                Instance = null;
                return this;
            }
        }

        private readonly Dictionary<Type, Registration> registrations = new Dictionary<Type, Registration>();

        [ThreadStatic] private static HashSet<Type> building;

        public IRegisterOptions Register<RegisterType, RegisterImplementation>()
            where RegisterType : class
            where RegisterImplementation : class, RegisterType
        {
            var registration = new Registration
            {
                Implementation = typeof(RegisterImplementation),
                Singleton = typeof(RegisterType).IsInterface || typeof(RegisterType).IsAbstract
            };
            lock (registrations)
                registrations[typeof(RegisterType)] = registration;
            return registration;
        }

        public IRegisterOptions Register<RegisterType>(RegisterType instance) where RegisterType : class
        {
            if (instance == null)
                throw new ArgumentNullException(nameof(instance));
            var registration = new Registration
            {
                Implementation = instance.GetType(), Singleton = true, IsInstance = true, Instance = instance
            };
            lock (registrations)
                registrations[typeof(RegisterType)] = registration;
            return registration;
        }

        public ResolveType Resolve<ResolveType>() where ResolveType : class => (ResolveType)Resolve(typeof(ResolveType));

        public object Resolve(Type resolveType)
        {
            var registration = Find(resolveType);
            if (registration == null)
                return Build(resolveType);
            if (!registration.Singleton)
                return Build(registration.Implementation);
            lock (registration)
                return registration.Instance ??= Build(registration.Implementation);
        }

        private Registration Find(Type type)
        {
            lock (registrations)
                return registrations.TryGetValue(type, out var registration) ? registration : null;
        }

        private static bool IsBuildable(Type type) =>
            type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && type != typeof(string)
            && !typeof(Delegate).IsAssignableFrom(type);

        private bool CanResolve(Type type, HashSet<Type> visiting)
        {
            if (Find(type) != null)
                return true;
            if (!IsBuildable(type) || !visiting.Add(type))
                return false;
            try
            {
                return PublicConstructors(type).Any(c => CanFill(c, visiting));
            }
            finally
            {
                visiting.Remove(type);
            }
        }

        private bool CanFill(ConstructorInfo constructor, HashSet<Type> visiting) =>
            constructor.GetParameters().All(p => p.HasDefaultValue || CanResolve(p.ParameterType, visiting));

        private static IEnumerable<ConstructorInfo> PublicConstructors(Type type) =>
            type.GetConstructors(BindingFlags.Public | BindingFlags.Instance).OrderByDescending(c => c.GetParameters().Length);

        private object Build(Type type)
        {
            if (!IsBuildable(type))
                throw new FreshIOCResolutionException(type, "it is not registered and is not a concrete class");

            building ??= new HashSet<Type>();
            if (!building.Add(type))
                throw new FreshIOCResolutionException(type, "its constructor depends on itself");
            try
            {
                var constructors = PublicConstructors(type).ToList();
                var constructor = constructors.FirstOrDefault(c => CanFill(c, new HashSet<Type> { type }))
                    ?? throw new FreshIOCResolutionException(type, "no public constructor whose parameters can all be resolved"
                        + (constructors.Count == 0 ? "" : "; unresolved: " + string.Join(", ", constructors[0].GetParameters()
                            .Where(p => !p.HasDefaultValue && !CanResolve(p.ParameterType, new HashSet<Type> { type }))
                            .Select(p => p.ParameterType.FullName))));

                var arguments = constructor.GetParameters()
                    .Select(p => p.HasDefaultValue && !CanResolve(p.ParameterType, new HashSet<Type>())
                        ? p.DefaultValue
                        : Resolve(p.ParameterType))
                    .ToArray();
                try
                {
                    return constructor.Invoke(arguments);
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    // The constructor's own exception is rethrown unwrapped, with its original
                    // stack trace, whereas TinyIoC, which FreshMvvm builds on, wraps a failing
                    // constructor's exception in its TinyIoCResolutionException.
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    throw;
                }
            }
            finally
            {
                building.Remove(type);
            }
        }
    }
}
