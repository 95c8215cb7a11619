/*
 * Pulls reflection data out of lambda expressions: the MethodInfo of a lambda whose body is a
 * single method call, and the MemberInfo or name of a lambda that reads one member. The typed
 * GetMethodInfo overloads all hand off to the LambdaExpression version, and GetMemberName relies
 * on GetMemberInfo.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization.Formatters;

namespace Evtalix.Framework
{
    public static class ExpressionExtensions
    {
        public static MethodInfo GetMethodInfo(this Expression<Action> expression)
        {
            // The cast makes the call bind to the LambdaExpression overload; without it, the call
            // would resolve to this same method and recurse forever.
            return ((LambdaExpression)expression).GetMethodInfo();
        }

        public static MethodInfo GetMethodInfo<T>(this Expression<Action<T>> expression)
        {
            return ((LambdaExpression)expression).GetMethodInfo();
        }

        public static MethodInfo GetMethodInfo<T, TResult>(this Expression<Func<T, TResult>> expression)
        {
            return ((LambdaExpression)expression).GetMethodInfo();
        }

        public static MethodInfo GetMethodInfo(this LambdaExpression expression)
        {
            MethodCallExpression methodCallExpression = expression.Body as MethodCallExpression;

            // For example, x => x.Name has a member body, not a call, and is rejected here.
            if (methodCallExpression == null)
                throw new ArgumentException("Invalid Expression. Expression should consist of a Method call only.");

            return methodCallExpression.Method;
        }

        /// <summary>
        /// The name of the member the expression reads, e.g. "Entries" for x => x.Entries.
        /// </summary>
        public static string GetMemberName<T, TProperty>(T source, Expression<Func<T, TProperty>> expression)
        {
            return expression.GetMemberInfo().Name;
        }

        public static MemberInfo GetMemberInfo(this Expression expression)
        {
            LambdaExpression lambda = (LambdaExpression)expression;

            MemberExpression memberExpression;

            // A value-type member read through Func<T, object> is wrapped in a Convert node, so
            // the member access sits inside the unary operand. Any other body shape makes the hard
            // cast throw InvalidCastException.
            if (lambda.Body is UnaryExpression unaryExpression)
            {
                memberExpression = (MemberExpression)unaryExpression.Operand;
            }
            else
            {
                memberExpression = (MemberExpression)lambda.Body;
            }

            return memberExpression.Member;
        }
    }
}
