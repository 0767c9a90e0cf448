// Stand-in for VContainer's [Inject] (VContainer): marks a method the LifetimeScope calls with registered instances.
using System;

namespace VContainer
{
    // Only methods are honoured here (the game injects through Construct methods).
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class InjectAttribute : Attribute { }
}
