// Stand-in for the Adic dependency injection library, the part the scripts use: a ContextRoot makes its
// containers on Awake (SetupContainers, then Init); a binding maps a type (and an optional As id) to
// the component on the scene object of a given name, looked up with GameObject.Find when first
// resolved; MonoInjectionExtension.Inject fills [Inject] fields and properties from the containers
// of the context roots still alive, newest root first. MonoInjectionExtension is in the global
// namespace because some callers name it without `using Adic`.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Adic
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class InjectAttribute : Attribute
    {
        public readonly string identifier;

        public InjectAttribute(string identifier = null)
        {
            this.identifier = identifier;
        }
    }

    public class Binding
    {
        internal readonly Type type;
        internal Type componentType;
        internal string gameObjectName;
        internal string identifier;
        private Component instance;

        internal Binding(Type type)
        {
            this.type = type;
        }

        public void As(string identifier)
        {
            this.identifier = identifier;
        }

        // Looked up again when the object found before has been destroyed.
        internal Component Resolve()
        {
            if (instance == null)
            {
                var go = GameObject.Find(gameObjectName);
                instance = go != null ? go.GetComponent(componentType) : null;
                if (instance == null)
                {
                    Debug.LogError("Adic: no " + componentType.Name + " on a scene object named " + gameObjectName);
                    return null;
                }
            }
            return instance;
        }
    }

    public class Binding<T> : Binding
    {
        internal Binding() : base(typeof(T))
        {
        }

        public Binding ToGameObject<TImpl>(string name) where TImpl : Component, T
        {
            return To(typeof(TImpl), name);
        }

        public Binding ToGameObject(string name)
        {
            return To(typeof(T), name);
        }

        private Binding To(Type component, string name)
        {
            componentType = component;
            gameObjectName = name;
            return this;
        }
    }

    public interface IInjectionContainer
    {
        Binding<T> Bind<T>();
    }

    /// <summary>
    /// Bindings here can only point at a component on a named scene object, and the container has
    /// no Resolve, unlike Adic, whose InjectionContainer can also bind to singletons, transients
    /// and instances and can resolve types directly.
    /// </summary>
    public class InjectionContainer : IInjectionContainer
    {
        internal readonly List<Binding> bindings = new List<Binding>();

        public Binding<T> Bind<T>()
        {
            var binding = new Binding<T>();
            bindings.Add(binding);
            return binding;
        }
    }

    public abstract class ContextRoot : MonoBehaviour
    {
        private static readonly List<ContextRoot> roots = new List<ContextRoot>();
        private readonly List<InjectionContainer> containers = new List<InjectionContainer>();

        public abstract void SetupContainers();

        public abstract void Init();

        public T AddContainer<T>() where T : InjectionContainer, new()
        {
            var container = new T();
            containers.Add(container);
            return container;
        }

        protected virtual void Awake()
        {
            roots.Add(this);
            SetupContainers();
            Init();
        }

        // Roots that are destroyed (== null) take their containers with them.
        internal static Binding Find(Type type, string identifier)
        {
            roots.RemoveAll(root => root == null);
            for (int i = roots.Count - 1; i >= 0; i--)
            {
                foreach (var container in roots[i].containers)
                {
                    var binding = container.bindings.Find(b => b.type == type && b.identifier == identifier);
                    if (binding != null)
                    {
                        return binding;
                    }
                }
            }
            return null;
        }
    }
}

public static class MonoInjectionExtension
{
    public static void Inject(this MonoBehaviour script)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (var type = script.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
        {
            foreach (var field in type.GetFields(flags))
            {
                var attribute = field.GetCustomAttribute<Adic.InjectAttribute>();
                if (attribute != null)
                {
                    Set(script, field.FieldType, attribute.identifier, value => field.SetValue(script, value));
                }
            }
            foreach (var property in type.GetProperties(flags))
            {
                var attribute = property.GetCustomAttribute<Adic.InjectAttribute>();
                if (attribute != null && property.CanWrite)
                {
                    Set(script, property.PropertyType, attribute.identifier, value => property.SetValue(script, value));
                }
            }
        }
    }

    private static void Set(MonoBehaviour script, Type type, string identifier, Action<object> set)
    {
        var binding = Adic.ContextRoot.Find(type, identifier);
        if (binding == null)
        {
            Debug.LogWarning("Adic: no binding of " + type.Name + (identifier != null ? " as " + identifier : string.Empty)
                + " for " + script.GetType().Name);
            return;
        }
        var value = binding.Resolve();
        if (value != null)
        {
            set(value);
        }
    }
}
