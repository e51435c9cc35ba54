/*
 * Declares a read-only, queryable join result that can report when its contents are recomputed.
 */
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velviza.Extensions.Realms
{
    public interface ILiveCollection<TResult> : IReadOnlyList<TResult>, IQueryable<TResult>
        where TResult : ILiveObject
    {
        /// <summary>
        /// Disposing the returned object stops the notifications.
        /// </summary>
        IDisposable SubscribeForNotifications(Action<ILiveCollection<TResult>, Exception> onCollectionChanged);
    }
}
