// Stand-in for Zenject (dependency injection): [Inject], DiContainer bindings, MonoInstaller and a SceneContext that fills its scene's [Inject] members before their Awake.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class InjectAttribute : Attribute { }

	public sealed class ZenjectException : Exception { public ZenjectException(string message) : base(message) { } }

	internal sealed class BindInfo
	{
		public Type ContractType;
		public object Instance;
		public bool HasInstance;
	}

	public class DiContainer
	{
		readonly List<BindInfo> _bindings = new List<BindInfo>();

		public ConcreteIdBinderGeneric<TContract> Bind<TContract>()
		{
			var info = new BindInfo { ContractType = typeof(TContract) };
			_bindings.Add(info);
			return new ConcreteIdBinderGeneric<TContract>(info);
		}

		public object Resolve(Type type)
		{
			BindInfo[] found = _bindings.Where(b => b.ContractType == type).ToArray();
			if (found.Length == 0) throw new ZenjectException("Unable to resolve '" + type.Name + "': no binding found.");
			if (found.Length > 1) throw new ZenjectException("Found multiple matches when only one was expected for type '" + type.Name + "'.");
			if (!found[0].HasInstance) throw new ZenjectException("Binding of '" + type.Name + "' has no instance (FromInstance was not called).");
			return found[0].Instance;
		}

		/// <summary>Fills every [Inject] field and property of obj (private ones and private setters too, base classes included).</summary>
		public void Inject(object obj)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = obj.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(flags))
					if (f.IsDefined(typeof(InjectAttribute), false)) f.SetValue(obj, Resolve(f.FieldType));
				foreach (PropertyInfo p in t.GetProperties(flags))
					if (p.IsDefined(typeof(InjectAttribute), false))
					{
						MethodInfo setter = p.GetSetMethod(true);
						if (setter == null) throw new ZenjectException("[Inject] property '" + t.Name + "." + p.Name + "' has no setter.");
						setter.Invoke(obj, new[] { Resolve(p.PropertyType) });
					}
			}
		}
	}

	public class ConcreteIdBinderGeneric<TContract>
	{
		readonly BindInfo _info;
		internal ConcreteIdBinderGeneric(BindInfo info) { _info = info; }
		public ScopeConditionCopyNonLazyBinder FromInstance(TContract instance)
		{
			_info.Instance = instance;
			_info.HasInstance = true;
			return new ScopeConditionCopyNonLazyBinder();
		}
	}

	public class ScopeConditionCopyNonLazyBinder
	{
		/// <summary>One instance shared by every injection: with FromInstance, that instance.</summary>
		public ConditionCopyNonLazyBinder AsSingle() => new ConditionCopyNonLazyBinder();
	}

	public class ConditionCopyNonLazyBinder { }

	/// <summary>A MonoBehaviour that adds bindings to its SceneContext's container.</summary>
	public abstract class MonoInstaller : MonoBehaviour
	{
		protected internal DiContainer Container { get; internal set; }
		public virtual void InstallBindings() { }
	}

	public abstract class MonoInstaller<TDerived> : MonoInstaller where TDerived : MonoInstaller<TDerived> { }

	/// <summary>
	/// Put in a scene with its Installers set: when the scene is built its Awake runs first, runs each installer's
	/// InstallBindings into one container, then injects every MonoBehaviour of its scene (inactive ones too).
	/// </summary>
	[DefaultExecutionOrder(-10000)]
	public class SceneContext : MonoBehaviour
	{
		public List<MonoInstaller> Installers = new List<MonoInstaller>();
		public DiContainer Container { get; private set; }

		private void Awake()
		{
			Container = new DiContainer();
			foreach (MonoInstaller installer in Installers)
			{
				installer.Container = Container;
				installer.InstallBindings();
			}
			foreach (GameObject root in gameObject.scene.GetRootGameObjects())
				foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
					Container.Inject(mb);
		}
	}
}
