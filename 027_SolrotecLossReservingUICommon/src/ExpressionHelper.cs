using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Solrotec.LossReserving.UI.Common
{
    public static class ExpressionHelper
    {
        // Extension method on Expression<Func<T>>.
        //
        // Sample usage:  expr.GetName()
        //
        // Returns the name of the underlying member underlying the expression.
        //
        // Note that the use of type T eliminates the need for any type casting on the
        // caller's part.
        public static string GetName<T>(this Expression<Func<T>> expr)
        {
            // Returns null for bodies that are not a member access, such as method calls or
            // conversions, so this throws a NullReferenceException on them.
            return GetMember(expr).Name;
        }

        // Extension method on Expression<Func<T>>.
        //
        // Sample usage:  expr.GetMember()
        //
        // Returns the member underlying the expression object.  This could be
        // a PropertyInfo or a FieldInfo.
        //
        // Note that the use of type T eliminates the need for any type casting on the
        // caller's part.
        public static MemberInfo GetMember<T>(this Expression<Func<T>> expr)
        {
            MemberInfo member = null;

            // Only a bare member access is recognised; a boxed value-type member arrives wrapped
            // in a Convert node and is not matched.
            var memberExpr = expr.Body as MemberExpression;

            if (memberExpr != null)
            {
                if (memberExpr.Member is PropertyInfo)
                {
                    member = (PropertyInfo)memberExpr.Member;
                }
                else if (memberExpr.Member is FieldInfo)
                {
                    member = (FieldInfo)memberExpr.Member;
                }
            }

            return member;
        }

        // Extension method on Expression<Func<T>>.
        //
        // Sample usage:  expr.SetValue(obj)
        //
        // Sets the value of the member to the given value parameter.
        //
        // Note that the use of type T eliminates the need for any type casting on the
        // caller's part.
        public static void SetValue<T>(this Expression<Func<T>> expr, object value)
        {
            var memberExpr = expr.Body as MemberExpression;

            if (memberExpr != null)
            {
                // Evaluates the owner of the member in a chain like () => a.b.c, so the
                // member is set on the object that owns it.
                object owner = GetOwner(memberExpr);
                
                MemberInfo member = expr.GetMember();

                if (member is PropertyInfo)
                {
                    ((PropertyInfo)member).SetValue(owner, value, null);
                }
                else if (member is FieldInfo)
                {
                    ((FieldInfo)member).SetValue(owner, value);
                }
            }
        }

        // Extension method on Expression<Func<T>>.
        //
        // Sample usage:  expr.GetValue()
        //
        // Gets the value of the class member.
        //
        // Note that the use of type T eliminates the need for any type casting on the
        // caller's part.
        public static T GetValue<T>(this Expression<Func<T>> expr)
        {
            // Stays null when the body is not a member access, so the cast below throws for
            // non-nullable value types.
            object value = null;

            var memberExpr = expr.Body as MemberExpression;

            if (memberExpr != null)
            {
                object owner = GetOwner(memberExpr);

                MemberInfo member = expr.GetMember();

                if (member is PropertyInfo)
                {
                    value = ((PropertyInfo)member).GetValue(owner, null);
                }
                else if (member is FieldInfo)
                {
                    value = ((FieldInfo)member).GetValue(owner);
                }
            }

            return (T)value;
        }

        // Extension method on Expression<Func<T>>.
        //
        // Sample usage:  expr.GetInstance()
        //
        // Gets the instance of the object from the expression.
        //
        // Note that the use of type T eliminates the need for any type casting on the
        // caller's part.
        public static object GetInstance<T>(this Expression<Func<T>> expr)
        {
            object value = null;

            var memberExpr = expr.Body as MemberExpression;

            if (memberExpr != null)
            {
                ConstantExpression constExpr = GetConstantExpression(memberExpr);

                if (constExpr != null)
                {
                    value = constExpr.Value;
                }
            }

            return value;
        }

        // Evaluates the object that owns the member; null for a static member. A captured
        // object is read as it is; only a longer chain is compiled.
        private static object GetOwner(MemberExpression expr)
        {
            if (expr.Expression is ConstantExpression constExpr)
                return constExpr.Value;
            return expr.Expression == null
                ? null
                : Expression.Lambda(expr.Expression).Compile().DynamicInvoke();
        }

        /// <summary>
        /// Returns null when the chain ends in something other than a constant, for example a
        /// static member or a method call.
        /// </summary>
        private static ConstantExpression GetConstantExpression(MemberExpression expr)
        {
            // recursively searches for a constant expression
            if (expr == null)
            {
                return null;
            }
            else if (expr.Expression is ConstantExpression)
            {
                return (ConstantExpression)expr.Expression;
            }
            else
            {
                return GetConstantExpression(expr.Expression as MemberExpression);
            }
        }
    }
}
