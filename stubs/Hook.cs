// Stand-in for the mod loader's runtime detour Hook: hands the detour on to Lib.Harmony.
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace MonoMod.RuntimeDetour
{
    public class Hook : IDisposable
    {
        private static readonly Harmony harmony = new Harmony("Hook");
        /// <summary>
        /// The map is keyed by the patched method, so a second Hook on one method replaces the
        /// first one's entry, while MonoMod chains every hook on a method.
        /// </summary>
        private static readonly Dictionary<MethodBase, Hook> hooks = new Dictionary<MethodBase, Hook>();
        [ThreadStatic]
        private static bool passing;
        private readonly MethodBase from;
        private readonly MethodInfo to;
        private readonly object target;
        private readonly Delegate orig;

        public Hook(MethodBase from, MethodInfo to, object target)
        {
            this.from = from;
            this.to = to;
            this.target = target;
            // orig lets the prefix pass once and runs the original body.
            MethodInfo invoke = to.GetParameters()[0].ParameterType.GetMethod("Invoke");
            ParameterExpression[] parameters = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
            Expression call = Expression.Call(Expression.Constant(this), GetType().GetMethod(nameof(CallOriginal), BindingFlags.Instance | BindingFlags.NonPublic),
                Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object)))));
            orig = Expression.Lambda(invoke.DeclaringType, invoke.ReturnType == typeof(void) ? call : Expression.Convert(call, invoke.ReturnType), parameters).Compile();
            hooks[from] = this;
            string prefix = from is MethodInfo method && method.ReturnType != typeof(void) ? nameof(Prefix) : nameof(VoidPrefix);
            harmony.Patch(from, new HarmonyMethod(GetType().GetMethod(prefix, BindingFlags.Static | BindingFlags.NonPublic)));
        }

        public void Dispose()
        {
            // This removes every prefix this Harmony id put on the method, so it drops all Hooks
            // on it, while MonoMod undoes only its own.
            harmony.Unpatch(from, HarmonyPatchType.Prefix, harmony.Id);
            hooks.Remove(from);
        }

        private object CallOriginal(object[] args)
        {
            passing = true;
            return from.Invoke(args[0], args[1..]);
        }

        private static bool Prefix(object __instance, object[] __args, MethodBase __originalMethod, ref object __result)
        {
            if (passing)
            {
                passing = false;
                return true;
            }
            Hook hook = hooks[__originalMethod];
            __result = hook.to.Invoke(hook.target, [hook.orig, __instance, .. __args]);
            return false;
        }

        private static bool VoidPrefix(object __instance, object[] __args, MethodBase __originalMethod)
        {
            object result = null;
            return Prefix(__instance, __args, __originalMethod, ref result);
        }
    }
}
