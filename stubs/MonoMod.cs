// Stand-in for MonoMod.RuntimeDetour's hooks, handing on to Harmony: a hooked method runs the hook
// delegate instead, which gets an orig delegate for the original body, then the call's own
// instance and arguments. Only the net10.0 build hooks: see Stubs.csproj.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace MonoMod.RuntimeDetour
{
    public class Hook
    {
#if NET
        private static readonly HarmonyLib.Harmony harmony = new HarmonyLib.Harmony("MonoMod.RuntimeDetour stand-in");
        private static readonly Dictionary<MethodBase, Delegate[]> hooks = new Dictionary<MethodBase, Delegate[]>();
        [ThreadStatic] private static bool callingOrig;
#endif

        private readonly MethodBase from;
        private readonly Delegate to;

        public Hook(MethodBase from, Delegate to)
        {
            this.from = from;
            this.to = to;
        }

        /// <summary>
        /// The orig delegate that the hook gets is compiled to call CallOrig with its arguments.
        /// </summary>
        public void Apply()
        {
#if !NET
            throw new PlatformNotSupportedException();
#else
            var origType = to.GetType().GetMethod("Invoke").GetParameters()[0].ParameterType;
            var parameters = origType.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
            var call = Expression.Call(typeof(Hook).GetMethod(nameof(CallOrig), BindingFlags.NonPublic | BindingFlags.Static),
                Expression.Constant(from),
                Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object)))));
            hooks[from] = new[] { to, Expression.Lambda(origType, call, parameters).Compile() };
            harmony.Patch(from, new HarmonyLib.HarmonyMethod(typeof(Hook).GetMethod(nameof(Prefix), BindingFlags.NonPublic | BindingFlags.Static)));
#endif
        }

#if NET
        private static void CallOrig(MethodBase method, object[] instanceAndArguments)
        {
            callingOrig = true;
            method.Invoke(instanceAndArguments[0], instanceAndArguments.Skip(1).ToArray());
        }

        /// <summary>
        /// Lets the original body run when CallOrig has just called it, and otherwise calls the
        /// hook in its place.
        /// </summary>
        private static bool Prefix(MethodBase __originalMethod, object __instance, object[] __args)
        {
            if (callingOrig)
            {
                callingOrig = false;
                return true;
            }
            var hook = hooks[__originalMethod];
            hook[0].DynamicInvoke(new[] { hook[1], __instance }.Concat(__args).ToArray());
            return false;
        }
#endif
    }
}

namespace MonoMod.RuntimeDetour.HookGen
{
    public static class HookEndpointManager
    {
        public static void Add(MethodBase method, Delegate hookDelegate) => new Hook(method, hookDelegate).Apply();
    }
}
