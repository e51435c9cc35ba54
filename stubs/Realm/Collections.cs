// Stand-in for Realm .NET's collections and queries: All<T>() and the LINQ over it (live results, evaluated over
// the stored objects on each read), managed lists, collection notifications with their ChangeSet, and the
// string query language as far as the code uses it ("marketId == $0 AND showrooms.floorMapId == $1": stored
// names, ==, AND, $n arguments, a path through a list meaning any of its elements).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using Realms.Helpers;
using Realms.Native;

namespace Realms
{
    public delegate void NotificationCallbackDelegate<T>(IRealmCollection<T> sender, ChangeSet changes);

    public interface IRealmCollection<T> : IReadOnlyList<T>
    {
        IDisposable SubscribeForNotifications(NotificationCallbackDelegate<T> callback);
    }

    /// <summary>What changed in a collection's results at a commit: indices in the results before and after it.</summary>
    public class ChangeSet
    {
        internal ChangeSet(int[] inserted, int[] modified, int[] newModified, int[] deleted)
        {
            InsertedIndices = inserted;
            ModifiedIndices = modified;
            NewModifiedIndices = newModified;
            DeletedIndices = deleted;
        }

        public int[] InsertedIndices { get; }

        public int[] ModifiedIndices { get; }

        public int[] NewModifiedIndices { get; }

        public int[] DeletedIndices { get; }

        /// <summary>Results are compared as sets, so no moves are reported.</summary>
        public Move[] Moves { get; } = new Move[0];

        public bool IsCleared => false;

        public readonly struct Move
        {
            public int From { get; }

            public int To { get; }
        }
    }

    public static class CollectionExtensions
    {
        /// <summary>Copies an object's list into its managed list, adding the objects in it with the same update flag.</summary>
        public static void PopulateCollection<T>(this ICollection<T> source, ICollection<T> target, bool update, bool skipDefaults)
        {
            foreach (var item in source.ToList())
            {
                if (target is RealmList<T> list)
                {
                    list.Add(item, update);
                }
                else
                {
                    target.Add(item);
                }
            }
        }

        public static IRealmCollection<T> AsRealmCollection<T>(this IQueryable<T> query) where T : IRealmObjectBase =>
            query as IRealmCollection<T> ?? throw new ArgumentException("The query is not a realm query.", nameof(query));

        public static IDisposable SubscribeForNotifications<T>(this IQueryable<T> query, NotificationCallbackDelegate<T> callback) where T : IRealmObjectBase =>
            query.AsRealmCollection().SubscribeForNotifications(callback);

        public static IQueryable<T> Filter<T>(this IQueryable<T> query, string predicate, params QueryArgument[] arguments) where T : IRealmObjectBase
        {
            var clauses = Regex.Split(predicate.Trim(), @"\s+AND\s+", RegexOptions.IgnoreCase).Select(clause =>
            {
                var match = Regex.Match(clause, @"^([\w.]+)\s*==\s*\$(\d+)$");
                return match.Success
                    ? (Path: match.Groups[1].Value.Split('.'), Value: arguments[int.Parse(match.Groups[2].Value)].Value)
                    : throw new NotSupportedException($"The stand-in's query language has ==, AND and $n arguments only: {predicate}");
            }).ToList();
            Func<T, bool> test = item => clauses.All(clause => Matches(((ManagedAccessor)item.Accessor).Row, clause.Path, 0, clause.Value));
            return query.Where(item => test(item));
        }

        private static bool Matches(ObjectRow row, string[] path, int step, RealmValue value)
        {
            var values = row.Lists.TryGetValue(path[step], out var list) ? list : new List<RealmValue> { row.Values.GetValueOrDefault(path[step]) };
            return step == path.Length - 1
                ? values.Any(v => v.Equals(value))
                : values.Any(v => v.Row != null && Matches(v.Row, path, step + 1, value));
        }
    }

    /// <summary>
    /// A live query: the whole of a type's stored objects (All), or a LINQ query over them. Each read runs the
    /// query over the objects stored at that moment.
    /// </summary>
    internal sealed class RealmResults<T> : IRealmCollection<T>, IOrderedQueryable<T>, IQueryProvider, ITableRoot
    {
        private readonly Realm realm;

        public RealmResults(Realm realm)
        {
            this.realm = realm;
            Expression = Expression.Constant(this);
        }

        private RealmResults(Realm realm, Expression expression)
        {
            this.realm = realm;
            Expression = expression;
        }

        public Type ElementType => typeof(T);

        public Expression Expression { get; }

        public IQueryProvider Provider => this;

        public int Count => Items().Count;

        public T this[int index] => Items()[index];

        public IEnumerator<T> GetEnumerator() => Items().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        IQueryable ITableRoot.Objects() => realm.Objects<T>().AsQueryable();

        public IQueryable CreateQuery(Expression expression)
        {
            var element = expression.Type.GetInterfaces().Append(expression.Type)
                .First(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>)).GetGenericArguments()[0];
            return (IQueryable)Activator.CreateInstance(typeof(RealmResults<>).MakeGenericType(element), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { realm, expression }, null);
        }

        public IQueryable<TElement> CreateQuery<TElement>(Expression expression) => new RealmResults<TElement>(realm, expression);

        public object Execute(Expression expression) => ((IQueryProvider)Enumerable.Empty<T>().AsQueryable()).Execute(new QueryRewriter().Visit(expression));

        public TResult Execute<TResult>(Expression expression) => ((IQueryProvider)Enumerable.Empty<T>().AsQueryable()).Execute<TResult>(new QueryRewriter().Visit(expression));

        public IDisposable SubscribeForNotifications(NotificationCallbackDelegate<T> callback) =>
            realm.File.Subscribe(() => Items().Select(item => ((ManagedAccessor)((IRealmObjectBase)item).Accessor).Row).ToList(), changes => callback(this, changes));

        private List<T> Items() => Execute<IEnumerable<T>>(Expression).ToList();
    }

    /// <summary>A managed list: its items are kept in the owning object's row.</summary>
    internal sealed class RealmList<T> : IList<T>
    {
        private readonly Realm realm;
        private readonly ObjectRow row;
        private readonly string name;

        public RealmList(Realm realm, ObjectRow row, string name)
        {
            this.realm = realm;
            this.row = row;
            this.name = name;
        }

        public int Count => Stored.Count;

        public bool IsReadOnly => false;

        private List<RealmValue> Stored => row.Lists.TryGetValue(name, out var list) ? list : new List<RealmValue>();

        public T this[int index]
        {
            get => Stored[index].In(realm).As<T>();
            set => realm.File.ListSet(realm, row, name, index, RealmValue.From(value));
        }

        public void Add(T item) => Add(item, update: false);

        public void Add(T item, bool update) => realm.File.ListInsert(realm, row, name, Count, RealmValue.From(item), update);

        public void Insert(int index, T item) => realm.File.ListInsert(realm, row, name, index, RealmValue.From(item), update: false);

        public void RemoveAt(int index) => realm.File.ListRemoveAt(row, name, index);

        public bool Remove(T item)
        {
            var index = IndexOf(item);
            if (index >= 0)
            {
                RemoveAt(index);
            }

            return index >= 0;
        }

        public void Clear() => realm.File.ListClear(row, name);

        public int IndexOf(T item) => Stored.IndexOf(RealmValue.From(item));

        public bool Contains(T item) => IndexOf(item) >= 0;

        public void CopyTo(T[] array, int arrayIndex) => Items().CopyTo(array, arrayIndex);

        public IEnumerator<T> GetEnumerator() => Items().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private List<T> Items() => Stored.Select(value => value.In(realm).As<T>()).ToList();
    }
}

namespace Realms.Helpers
{
    /// <summary>The root of a query: a type's stored objects.</summary>
    internal interface ITableRoot
    {
        IQueryable Objects();
    }

    /// <summary>Puts the stored objects in place of a query's root, to run it with LINQ to objects.</summary>
    internal sealed class QueryRewriter : ExpressionVisitor
    {
        protected override Expression VisitConstant(ConstantExpression node) =>
            node.Value is ITableRoot root ? Expression.Constant(root.Objects(), typeof(IQueryable<>).MakeGenericType(node.Type.GetGenericArguments())) : node;
    }
}
