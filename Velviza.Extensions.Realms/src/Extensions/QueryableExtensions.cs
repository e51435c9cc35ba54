/*
 * Extension methods that build a live join over two Realm queries and that expose the result as an
 * ILiveCollection. Join packs the two key selectors into an OperandsDescriptor, builds a
 * JoinQueryOperator and runs it once. That operator then uses GetName, GetValue and FilterBy for
 * each left item: it reads the left key value, takes the right property's name, and queries the
 * right side for equal values. FilterBy builds an equality lambda at runtime and sends it through
 * Realm's LINQ Where.
 */
using Realms;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Velviza.Extensions.Realms.Extensions
{
    public static class QueryableExtensions
    {
        public static IQueryable<TResult> Join<TLeft, TRight, TProperty, TResult>(this IQueryable<TLeft> leftDataSet, IQueryable<TRight> rightDataSet, Expression<Func<TLeft, TProperty>> leftPropertyPickerExpression, Expression<Func<TRight, TProperty>> rightPropertyPickerExpression, Func<TLeft, TRight, TResult> resultSelector)
            where TLeft : RealmObject
            where TRight : RealmObject
            where TResult: ILiveObject
        {
            var operands = new OperandsDescriptor<TLeft, TRight, TProperty>(leftPropertyPickerExpression, rightPropertyPickerExpression);
            // Both sides are converted to Realm collections; the join runs eagerly here, and later
            // data changes reach the result only after SubscribeForNotifications is called.
            var resultsCollection = new Operators.JoinQueryOperator<TLeft, TRight, TProperty, TResult>(leftDataSet.AsRealmCollection(), rightDataSet.AsRealmCollection(), operands, resultSelector);
            var collection = resultsCollection.Execute();
            return collection;
        }

        public static ILiveCollection<T> AsLiveCollection<T>(this IQueryable<T> query)
            where T : ILiveObject
        {
            var collection = query as ILiveCollection<T>;
            // Only collections built by Join pass this check; a plain Realm query throws
            // ArgumentException here.
            if (!(query is ILiveCollection<T>))
            {
                throw new ArgumentException($"{nameof(query)} must be an instance of {nameof(ILiveCollection<T>)}<{typeof(T).Name}>.", nameof(query));
            }

            return collection;
        }

        public static IDisposable SubscribeForNotifications<T>(this IQueryable<T> query, Action<ILiveCollection<T>, Exception> onCollectionChanged) where T : ILiveObject
        {
            return query.AsLiveCollection().SubscribeForNotifications(onCollectionChanged);
        }

        public static string GetName<TSource, TProperty>(this Expression<Func<TSource, TProperty>> propertySelector)
        {

            // The selector body must be a direct member access such as x => x.Id; a converted body
            // such as x => (object)x.Id is a UnaryExpression, and this cast then throws
            // InvalidCastException.
            return ((MemberExpression)propertySelector.Body).Member.Name;
        }

        public static TProperty GetValue<TSource, TProperty>(this Expression<Func<TSource, TProperty>> propertySelector, TSource source)
        {
            // The expression is compiled again on every call, and the join calls this once per
            // left item.
            var function = propertySelector.Compile();
            var value = function(source);
            return value;
        }

        public static IRealmCollection<TSource> FilterBy<TSource>(this IRealmCollection<TSource> source, string propertyName, object value)
            where TSource : RealmObject
        {
            // For example, propertyName "Id" and value 5 build the filter p => p.Id == 5.
            var expression = CreateFilter(typeof(TSource), propertyName, value);
            var lambda = AsLambdaExpression<TSource>(expression);
            var queryable = source.AsQueryable<TSource>();
            var whereMethodResults = queryable.Where(lambda);
            var collection = whereMethodResults.AsRealmCollection();
            return collection;
        }

        private static BinaryExpression CreateFilter(Type type, string propertyName, object value)
        {

            ParameterExpression parameterExpression = Expression.Parameter(type);
            MemberExpression propertyExpression = Expression.Property(parameterExpression, propertyName);
            // The constant is typed by the property type, so Expression.Equal compares like types.
            ConstantExpression constantExpression = Expression.Constant(value, propertyExpression.Type);
            BinaryExpression binaryExpression = Expression.Equal(propertyExpression, constantExpression);
            return binaryExpression;
        }

        private static Expression<Func<TSource, bool>> AsLambdaExpression<TSource>(this BinaryExpression expression)
        {
            // This parameter is the one inside the filter body, so the lambda binds the
            // property access to its own argument.
            var parameter = (ParameterExpression)((MemberExpression)expression.Left).Expression;

            return Expression.Lambda<Func<TSource, bool>>(expression, parameter);
        }
    }
}
