// Stand-in for VContainer's LifetimeScope (VContainer.Unity): Configure, then every [Inject] method of what was registered.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace VContainer.Unity
{
    // The Unity stand-in wakes LifetimeScope-derived components before the scene's others.
    public class LifetimeScope : UnityEngine.MonoBehaviour
    {
        protected virtual void Awake() => Build();

        protected virtual void Configure(IContainerBuilder builder) { }

        void Build()
        {
            var builder = new ContainerBuilder();
            Configure(builder);
            var injected = new HashSet<object>(ReferenceEqualityComparer.Instance);
            foreach (var (_, instance) in builder.Registrations)
            {
                if (!injected.Add(instance)) continue;
                var chain = new List<Type>();   // base classes first
                for (var t = instance.GetType(); t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
                var called = new HashSet<MethodInfo>();
                foreach (var t in chain)
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!m.IsDefined(typeof(InjectAttribute), false) || !called.Add(m.GetBaseDefinition())) continue;
                        var ps = m.GetParameters();
                        var args = new object[ps.Length];
                        for (int i = 0; i < ps.Length; i++)
                        {
                            args[i] = builder.Resolve(ps[i].ParameterType);
                            if (args[i] == null)
                            {
                                UnityEngine.Debug.LogError(
                                    $"VContainer: No such registration of type: {ps[i].ParameterType.Name} " +
                                    $"(parameter '{ps[i].Name}' of {m.DeclaringType.Name}.{m.Name}, scope {GetType().Name})");
                                // Real VContainer throws a VContainerException here; this stub
                                // logs the error and ends the whole build, so later methods and
                                // instances are never injected.
                                return;
                            }
                        }
                        m.Invoke(instance, BindingFlags.DoNotWrapExceptions, null, args, null);
                    }
            }
        }
    }
}
