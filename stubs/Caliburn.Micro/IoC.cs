// Stand-in for Caliburn.Micro 2.x: the static service locator that a bootstrapper fills in.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Caliburn.Micro
{
    public static class IoC
    {
        public static Func<Type, string, object> GetInstance = (type, key) => throw new InvalidOperationException("IoC is not initialized.");
        public static Func<Type, IEnumerable<object>> GetAllInstances = type => throw new InvalidOperationException("IoC is not initialized.");

        /// <summary>Fills an object the container did not create; the bootstrapper sets it.</summary>
        internal static Action<object> BuildUp = instance => { };

        public static T Get<T>(string key = null) => (T)GetInstance(typeof(T), key);

        public static IEnumerable<T> GetAll<T>() => GetAllInstances(typeof(T)).Cast<T>();
    }
}
