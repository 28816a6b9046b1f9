// Stand-in for Battlehub.Utils.Strong (Battlehub runtime editor): strongly typed reflection, the member named by a lambda.
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Battlehub.Utils
{
    public static class Strong
    {
        /// <summary>
        /// The property that the lambda reads (x => x.Prop); when the body is no property access, the property of T named fallbackName.
        /// </summary>
        public static PropertyInfo PropertyInfo<T, U>(Expression<Func<T, U>> expression, string fallbackName)
        {
            Expression body = expression.Body;
            if (body is UnaryExpression unary && unary.NodeType == ExpressionType.Convert)
                body = unary.Operand;
            if (body is MemberExpression member && member.Member is PropertyInfo property)
                return property;
            return fallbackName == null ? null : typeof(T).GetProperty(fallbackName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }
    }
}
