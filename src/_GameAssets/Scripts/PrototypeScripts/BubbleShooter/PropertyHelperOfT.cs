/*
 * Turns a selector such as x => x.score into its PropertyInfo, after stripping a conversion such
 * as a boxing cast; a selector that names a field throws InvalidCastException.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace QuameVio.BubbleShooter
{
    public static class PropertyHelper<T>
    {
        public static PropertyInfo GetProperty<TValue>(Expression<Func<T, TValue>> selector)
        {
            Expression body = selector.Body;
            if (body is UnaryExpression)
            {
                body = ((UnaryExpression)body).Operand;
            }
            return (PropertyInfo)((MemberExpression)body).Member;
        }
    }
}
