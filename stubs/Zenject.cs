// Plain stand-in for Zenject, not the package itself: a container of bound instances, [Inject]
// fields and methods, MonoInstallers, and a scene context that injects its scene before any other
// Awake; the first scene's container serves every later scene, as Zenject's ProjectContext does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    /// <summary>
    /// Binds instances under types in containers that fall back to a parent, then injects them into
    /// the [Inject] fields and methods of every behaviour in a scene when that scene's SceneContext
    /// wakes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Method)]
    public class InjectAttribute : Attribute { }

    public class DiContainer
    {
        private readonly Dictionary<Type, object> _instances = new();
        private readonly DiContainer _parent;

        public DiContainer(DiContainer parent = null) => _parent = parent;

        public Binder<T> Bind<T>() => new(this, typeof(T));

        /// <summary>Under the type and every interface it implements.</summary>
        public Binder<T> BindInterfacesAndSelfTo<T>() => new(this, typeof(T).GetInterfaces().Prepend(typeof(T)).ToArray());

        /// <summary>
        /// An unbound type throws InvalidOperationException in this stub, while Zenject throws its
        /// own ZenjectException.
        /// </summary>
        public object Resolve(Type type) =>
            _instances.TryGetValue(type, out var instance) ? instance
            : _parent != null ? _parent.Resolve(type)
            : throw new InvalidOperationException($"Unable to resolve '{type.Name}'");

        /// <summary>[Inject] fields first, then [Inject] methods with their parameters resolved.</summary>
        public void Inject(object target)
        {
            var members = Types(target.GetType()).SelectMany(t => t.GetMembers(
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(m => m.IsDefined(typeof(InjectAttribute))).ToList();
            foreach (var field in members.OfType<FieldInfo>())
                field.SetValue(target, Resolve(field.FieldType));
            foreach (var method in members.OfType<MethodInfo>())
                method.Invoke(target, method.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }

        private static IEnumerable<Type> Types(Type type) =>
            type == null ? Enumerable.Empty<Type>() : Types(type.BaseType).Append(type);

        public class Binder<T>
        {
            private readonly DiContainer _container;
            private readonly Type[] _types;

            internal Binder(DiContainer container, params Type[] types)
            {
                _container = container;
                _types = types;
            }

            public Binder<T> FromInstance(T instance)
            {
                foreach (var type in _types) _container._instances[type] = instance;
                return this;
            }

            /// <summary>
            /// AsSingle has no effect in this stub, where FromInstance already stored the instance;
            /// in Zenject it sets the binding's scope.
            /// </summary>
            public Binder<T> AsSingle() => this;
        }
    }

    public abstract class MonoInstaller : MonoBehaviour
    {
        protected DiContainer Container { get; private set; }

        public abstract void InstallBindings();

        internal void Install(DiContainer container)
        {
            Container = container;
            InstallBindings();
        }
    }

    [DefaultExecutionOrder(-9999)]
    public class SceneContext : MonoBehaviour
    {
        private static SceneContext _project;

        [SerializeField] private List<MonoInstaller> _monoInstallers = new();

        public DiContainer Container { get; private set; }

        private void Awake()
        {
            if (!_project) _project = this;
            Container = new DiContainer(_project == this ? null : _project.Container);
            foreach (var installer in _monoInstallers) installer.Install(Container);
            foreach (var root in gameObject.scene.GetRootGameObjects())
                foreach (var behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
                    Container.Inject(behaviour);
        }
    }
}
