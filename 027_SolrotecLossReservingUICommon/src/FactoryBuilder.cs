using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// Builds typed factory delegates for a type known only at run time: a constructor, or a
    /// public static method, whose parameters take the delegate's arguments. Built delegates are
    /// cached per delegate type, type and method.
    /// </summary>
    public static class FactoryBuilder
    {
        private static readonly ConcurrentDictionary<Tuple<Type, Type, string>, Delegate> _cache =
            new ConcurrentDictionary<Tuple<Type, Type, string>, Delegate>();

        /// <summary>
        /// A delegate that calls the constructor of <paramref name="type"/> taking the delegate's
        /// arguments, e.g. Func&lt;Window&gt; calls the parameterless one.
        /// </summary>
        public static TDelegate Generate<TDelegate>(Type type) where TDelegate : Delegate
        {
            return Generate<TDelegate>(type, null);
        }

        /// <summary>
        /// A delegate that calls the public static method <paramref name="method"/> of
        /// <paramref name="type"/> taking the delegate's arguments; a null name means the constructor.
        /// </summary>
        public static TDelegate Generate<TDelegate>(Type type, string method) where TDelegate : Delegate
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));
            return (TDelegate)_cache.GetOrAdd(Tuple.Create(typeof(TDelegate), type, method), key => Build<TDelegate>(type, method));
        }

        private static Delegate Build<TDelegate>(Type type, string method) where TDelegate : Delegate
        {
            var invoke = typeof(TDelegate).GetMethod("Invoke");
            var parameters = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            var argumentTypes = parameters.Select(p => p.Type).ToArray();

            MethodBase target;
            if (method == null)
                target = type.GetConstructors().FirstOrDefault(c => Accepts(c, argumentTypes));
            else
                target = type.GetMethods(BindingFlags.Public | BindingFlags.Static)
                    .FirstOrDefault(m => m.Name == method && Accepts(m, argumentTypes));
            if (target == null)
                throw new MissingMethodException(string.Format("{0} has no public {1} taking ({2}).",
                    type.FullName, method ?? "constructor", string.Join(", ", argumentTypes.Select(t => t.Name))));

            var targetParameters = target.GetParameters();
            var arguments = parameters.Select((p, i) => (Expression)Expression.Convert(p, targetParameters[i].ParameterType)).ToArray();
            Expression body = method == null
                ? (Expression)Expression.New((ConstructorInfo)target, arguments)
                : Expression.Call((MethodInfo)target, arguments);
            if (invoke.ReturnType != typeof(void))
                body = Expression.Convert(body, invoke.ReturnType);
            return Expression.Lambda<TDelegate>(body, parameters).Compile();
        }

        private static bool Accepts(MethodBase candidate, Type[] argumentTypes)
        {
            var candidateParameters = candidate.GetParameters();
            return candidateParameters.Length == argumentTypes.Length
                && candidateParameters.Select((p, i) => p.ParameterType.IsAssignableFrom(argumentTypes[i])).All(ok => ok);
        }
    }
}
