// Stand-in for MvvmCross's IoC container (the MvvmCross package is not served here).
// Holds only what the app calls: registration by factory, resolution, and construction of
// unregistered classes through their widest constructor.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MvvmCross.IoC
{
	public interface IMvxIoCProvider
	{
		void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class;
		void RegisterType<TInterface, TParameter1>(Func<TParameter1, TInterface> constructor) where TInterface : class where TParameter1 : class;
		void RegisterType(Type interfaceType, Type implementationType);
		void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class;
		T Resolve<T>() where T : class;
		object Resolve(Type type);
	}

	public class MvxIoCProvider : IMvxIoCProvider
	{
		readonly Dictionary<Type, Func<object>> _factories = new Dictionary<Type, Func<object>>();

		public void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class
			=> _factories[typeof(TInterface)] = () => constructor();

		public void RegisterType<TInterface, TParameter1>(Func<TParameter1, TInterface> constructor) where TInterface : class where TParameter1 : class
			=> _factories[typeof(TInterface)] = () => constructor(Resolve<TParameter1>());

		public void RegisterType(Type interfaceType, Type implementationType)
			=> _factories[interfaceType] = () => Construct(implementationType);

		public void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
			=> _factories[typeof(TInterface)] = () => instance;

		public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

		public object Resolve(Type type)
		{
			if (_factories.TryGetValue(type, out var factory))
				return factory();
			// An interface or abstract class with no registration fails here with
			// InvalidOperationException, whereas MvvmCross throws its own MvxIoCResolveException.
			if (type.IsInterface || type.IsAbstract)
				throw new InvalidOperationException($"No implementation registered for {type.FullName}");
			return Construct(type);
		}

		object Construct(Type type)
		{
			var constructor = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
				.OrderByDescending(c => c.GetParameters().Length).First();
			var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
			return constructor.Invoke(arguments);
		}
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
		public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string suffix)
			=> types.Where(t => t.Name.EndsWith(suffix, StringComparison.Ordinal));

		public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types)
			=> types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));

		public static void RegisterAsDynamic(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
		{
			foreach (var pair in pairs)
				foreach (var serviceType in pair.ServiceTypes)
					Mvx.IoCProvider.RegisterType(serviceType, pair.ImplementationType);
		}
	}
}

namespace MvvmCross
{
	using MvvmCross.IoC;

	public static class Mvx
	{
		public static IMvxIoCProvider IoCProvider { get; private set; } = new MvxIoCProvider();

		/// <summary>A new, empty container, as a fresh start of the app has.</summary>
		public static void Initialize() => IoCProvider = new MvxIoCProvider();
	}
}
