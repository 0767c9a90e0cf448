// Stand-in for VContainer's IContainerBuilder (VContainer): RegisterComponent only.
using System;
using System.Collections.Generic;

namespace VContainer
{
    public interface IContainerBuilder
    {
        void RegisterComponent<TInterface>(TInterface component);
    }

    internal sealed class ContainerBuilder : IContainerBuilder
    {
        internal readonly List<(Type type, object instance)> Registrations = new List<(Type, object)>();

        // A missing (null or destroyed) component is left out; whoever needs its type reports it.
        public void RegisterComponent<TInterface>(TInterface component)
        {
            if (component == null || (component is UnityEngine.Object o && o == null)) return;
            Registrations.Add((typeof(TInterface), component));
        }

        // Exact type first (registered or actual), then any instance assignable to it.
        internal object Resolve(Type type)
        {
            foreach (var (t, i) in Registrations)
                if (t == type || i.GetType() == type) return i;
            foreach (var (_, i) in Registrations)
                if (type.IsInstanceOfType(i)) return i;
            return null;
        }
    }
}
