/*
 * Turns a lambda that reads a property, such as () => Property1, into a WPF Binding whose path is
 * that property's name, optionally with a value converter attached. Both overloads only inspect
 * the expression tree; the lambda is never compiled or run.
 */
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Data;

namespace Keysight.BenchVue.Common.ApplicationBase.Model
{
    /// <summary>
    /// Replaces hand-typed "raw" binding strings, instead of:
    ///    x = new Binding("Property1");
    /// Use:
    ///    x = BindingHelper.CreateBinding(() => Property1);
    /// <remarks><c>BindingHelper</c> Intended for ViewModel's binding properties.</remarks>
    /// </summary>
    public static class BindingHelper
    {
        public static Binding CreateBinding<TProperty>(Expression<Func<TProperty>> propertyExpression)
        {
            var body = propertyExpression.Body as MemberExpression;
            // The body must be a member access to a property; a field access or a method call
            // fails the PropertyInfo check and throws.
            if (body == null || !(body.Member is PropertyInfo))
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Expression must be of the form 'this.PropertyName'. " + "Invalid expression '{0}'.", propertyExpression), "propertyBLOCKED EXPRESSION;");
            }

            // Only the last member name is kept, so () => Outer.Inner yields the path "Inner", not
            // "Outer.Inner".
            return new Binding(body.Member.Name);
        }
		
        public static Binding CreateBinding<TProperty>(Expression<Func<TProperty>> propertyExpression, IValueConverter converter)
        {
            var body = propertyExpression.Body as MemberExpression;
            if (body == null || !(body.Member is PropertyInfo))
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Expression must be of the form 'this.PropertyName'. " + "Invalid expression '{0}'.", propertyExpression), "propertyBLOCKED EXPRESSION;");
            }

            // Same validation as the one-argument overload, then the given converter is set on the
            // new binding.
            return new Binding(body.Member.Name)
            {
                Converter = converter
            };
        }
    }
}
