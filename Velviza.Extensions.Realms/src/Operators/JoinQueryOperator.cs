/*
 * Runs an inner join between two Realm collections and stores the matches in an in-memory list.
 * Execute goes through each left item, reads its key, queries the right collection for items whose
 * same-named property equals that key, and adds each non-null selector result. The queryable
 * members wrap that list, so further LINQ runs over the stored snapshot. SubscribeForNotifications
 * listens to both Realm collections and rebuilds the whole join on any change before calling the
 * single stored callback.
 */
using Velviza.Extensions.Realms.Extensions;
using Realms;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Velviza.Extensions.Realms.Operators
{
    internal class JoinQueryOperator<TLeft, TRight, TProperty, TResult> : ILiveCollection<TResult>
                where TLeft : RealmObject
                where TRight : RealmObject
                where TResult : ILiveObject
    {
        /// <summary>
        /// Rebuilt from scratch on every Execute; readers see the last computed snapshot.
        /// </summary>
        private readonly List<TResult> results;
        private readonly Func<TLeft, TRight, TResult> resultSelector;
        private readonly OperandsDescriptor<TLeft, TRight, TProperty> operands;

        public JoinQueryOperator
            (IRealmCollection<TLeft> leftCollection, IRealmCollection<TRight> rightCollection, OperandsDescriptor<TLeft, TRight, TProperty> operands, Func<TLeft, TRight, TResult> resultSelector)
        {
            this.results = new List<TResult>();
            this.operands = operands;
            this.resultSelector = resultSelector;

            this.LeftCollection = leftCollection;
            this.RightCollection = rightCollection;
        }

        public int Count => this.results.Count;

        public TResult this[int index] => this.results[index];

        public IRealmCollection<TLeft> LeftCollection { get; }
        public IRealmCollection<TRight> RightCollection { get; }

        /// <summary>
        /// Holds at most one callback; setting it to null makes the Realm handlers ignore
        /// notifications.
        /// </summary>
        public Action<ILiveCollection<TResult>, Exception> OnCollectionChanged { get; set; }

        /// <summary>
        /// Each access wraps the list in a new LINQ-to-Objects queryable, so queries on this object
        /// run in memory, not against Realm.
        /// </summary>
        public Type ElementType => this.results.AsQueryable().ElementType;

        public Expression Expression => this.results.AsQueryable().Expression;

        public IQueryProvider Provider => this.results.AsQueryable().Provider;

        public IEnumerator<TResult> GetEnumerator()
        {
            return this.results.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// The left notification handler passes in the collection Realm reports; otherwise the
        /// stored left collection is used.
        /// </summary>
        public ILiveCollection<TResult> Execute(IRealmCollection<TLeft> realmCollection = null)
        {
            if (realmCollection == null)
            {
                realmCollection = LeftCollection;
            }


            results.Clear();
            // The left count is only a starting size, since one left item can match several right
            // items.
            this.results.Capacity = realmCollection.Count;
            foreach (var leftItem in realmCollection)
            {
                var propertyName = this.operands.RightOperandDescriptor.GetName();
                var propertyValue = this.operands.LeftOperandDescriptor.GetValue(leftItem);
                // A left item with a null key matches nothing and is left out, as in an inner
                // join.
                if (propertyValue == null)
                {
                    continue;
                }

                // This runs one Realm query per left item; for left keys 1, 1 and 2 it runs three
                // queries, and a right item with key 1 appears in the results twice.
                foreach (var rightItem in RightCollection.FilterBy(propertyName, propertyValue))
                {
                    var resultValue = this.resultSelector(leftItem, rightItem);
                    // A selector that returns null drops that pair, so the selector can also act
                    // as a filter.
                    if (resultValue == null)
                    {
                        continue;
                    }

                    this.results.Add(resultValue);
                }
            }

            return this;
        }

        private void LeftCollectionChanged(IRealmCollection<TLeft> realmCollection, ChangeSet changes)
        {
            // A null change set carries nothing to apply, so the join is not rebuilt and the
            // callback is not called.
            if (changes == null)
            {
                return;
            }

            Execute(realmCollection);
            OnCollectionChanged?.Invoke(this, null);
        }

        private void RightCollectionChanged(IRealmCollection<TRight> realmCollection, ChangeSet changes)
        {
            if (changes == null)
            {
                return;
            }

            results.Clear();
            this.results.Capacity = realmCollection.Count;
            // A change on the right side can alter the matches of any left item, so the whole join
            // is rebuilt from the stored left collection.
            Execute(LeftCollection);
            OnCollectionChanged?.Invoke(this, null);
        }

        public IDisposable SubscribeForNotifications(Action<ILiveCollection<TResult>, Exception> onCollectionChanged)
        {
            // A later subscription replaces this callback, and the Exception argument passed to it
            // is always null.
            this.OnCollectionChanged = onCollectionChanged;

            var outerSubscription = LeftCollection.SubscribeForNotifications((realmCollection, changes) =>
            {
                // After disposal the callback is null, so late Realm notifications neither rebuild
                // the join nor call back.
                if (this.OnCollectionChanged != null)
                {
                    LeftCollectionChanged(realmCollection, changes);
                }
            });
            var innerSubscription = RightCollection.SubscribeForNotifications((realmCollection, changes) =>
            {
                if (this.OnCollectionChanged != null)
                {
                    RightCollectionChanged(realmCollection, changes);
                }
            });

            return new DisposableAction(() =>
            {
                // Both Realm subscriptions are released, but the results keep their last snapshot.
                outerSubscription.Dispose();
                innerSubscription.Dispose();
                this.OnCollectionChanged = null;
            });
        }
    }
}
