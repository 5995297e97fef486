// Part of the stand-in for the XAE shell (Visual Studio with TwinCAT): an object of the shell
// behind one of EnvDTE's interfaces. Only the members given to it answer; any other member throws
// NotImplementedException naming it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace XaeShell
{
    public class ShellObject : DispatchProxy
    {
        private Type _type;
        private Dictionary<string, Func<object[], object>> _members;

        /// <summary>An object behind T whose members are named as compiled (get_Count, Item, ...).</summary>
        internal static T Create<T>(Dictionary<string, Func<object[], object>> members) where T : class
        {
            var proxy = Create<T, ShellObject>();
            var me = (ShellObject)(object)proxy;
            me._type = typeof(T);
            me._members = members;
            return proxy;
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            if (_members.TryGetValue(targetMethod.Name, out var member))
                return member(args);

            throw new NotImplementedException($"'{_type.FullName}.{targetMethod.Name}' is not implemented by the XAE shell stand-in.");
        }
    }
}
