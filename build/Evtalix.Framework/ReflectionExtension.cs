/*
 * Reflection helpers for type checks, property lookup from lambda selectors, and spotting async
 * methods. Property lookups go through ExpressionExtensions.GetMemberInfo and cast the result to
 * PropertyInfo. The generic-ancestry check walks base classes only, not interfaces.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Evtalix.Framework
{
    public static class ReflectionExtension
    {
        public static bool IsInterfaceImplemented(this Type type, Type interfaceType)
        {
            // A type counts as implementing itself, so an interface passed as both arguments gives
            // true.
            return type == interfaceType || type.GetTypeInfo().ImplementedInterfaces.Any(x => x == interfaceType);
        }

        public static bool IsInheritedFrom(this Type type, Type classType)
        {
            // IsSubclassOf is false for the type itself and ignores interfaces.
            return type.GetTypeInfo().IsSubclassOf(classType);
        }

        public static PropertyInfo GetPropertyInfo<T>(this T obj, Expression<Func<T, object>> property)
        {
            return property.GetMemberInfo() as PropertyInfo;
        }

        public static PropertyInfo GetPropertyInfo<T>(this Type type, Expression<Func<T, object>> property)
        {
            return property.GetMemberInfo() as PropertyInfo;
        }

        public static bool Is<T>(this PropertyInfo propInfo, Expression<Func<T, object>> property)
        {
            // Compares against the property the selector names on T. The selector's member is
            // null, rather than a PropertyInfo, when it reads a field.
            return Equals(propInfo, GetPropertyInfo(typeof(T), property));
        }

        public static bool IsAsyncMethod(this MethodInfo methodInfo)
        {
            Type attType = typeof(AsyncStateMachineAttribute);
            // Obtain the custom attribute for the method.
            // The value returned contains the StateMachineType property.
            // Null is returned if the attribute isn't present for the method.
            var attrib = (AsyncStateMachineAttribute)methodInfo.GetCustomAttribute(attType);
            // The attribute is present only on methods declared with the async modifier, not on
            // other methods that return a Task.
            return attrib != null;
        }

        public static bool IsSubclassOfRawGeneric(this Type generic, Type toCheck)
        {
            while (toCheck != null && toCheck != typeof(object))
            {
                // For example, with generic typeof(List<>) and a class MyList deriving from
                // List<int>, MyList fails the check. Its base List<int> reduces to List<> and
                // matches, so the result is true.
                var cur = toCheck.GetTypeInfo().IsGenericType ? toCheck.GetGenericTypeDefinition() : toCheck;
                if (generic == cur)
                    return true;
                toCheck = toCheck.GetTypeInfo().BaseType;
            }

            return false;
        }
    }
}
