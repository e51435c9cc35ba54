/*
 * Holds the two key selector expressions of a join.
 */
using System;
using System.Linq.Expressions;

namespace Velviza.Extensions.Realms
{
    internal class OperandsDescriptor<TLeft, TRight, TProperty>
    {
        /// <summary>
        /// The left selector is compiled and evaluated against each left item, while only the
        /// member name is read from the right selector.
        /// </summary>
        public OperandsDescriptor(Expression<Func<TLeft, TProperty>> leftPropertyPickerExpression, Expression<Func<TRight, TProperty>> rightPropertyPickerExpression)
        {
            this.LeftOperandDescriptor = leftPropertyPickerExpression;
            this.RightOperandDescriptor = rightPropertyPickerExpression;
        }

        public Expression<Func<TLeft, TProperty>> LeftOperandDescriptor { get; set; }

        public Expression<Func<TRight, TProperty>> RightOperandDescriptor { get; set; }
    }
}
