// Stand-in for Battlehub.RTCommon.IOC (Battlehub runtime editor): the editor's service registry, one instance per type.
using System;
using System.Collections.Generic;

namespace Battlehub.RTCommon
{
    public static class IOC
    {
        static readonly Dictionary<Type, object> s_Instances = new Dictionary<Type, object>();

        public static void Register<T>(T instance)
        {
            s_Instances[typeof(T)] = instance;
        }

        public static void Unregister<T>(T instance)
        {
            if (s_Instances.TryGetValue(typeof(T), out object o) && ReferenceEquals(o, instance))
                s_Instances.Remove(typeof(T));
        }

        public static T Resolve<T>()
        {
            return s_Instances.TryGetValue(typeof(T), out object o) ? (T)o : default(T);
        }
    }
}
