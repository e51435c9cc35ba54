/*
 * Keyed disposables; DisposeAndRemoveAll disposes each value before emptying the dictionary.
 */
using System;
using System.Collections.Generic;
namespace PriroNia.DataStorage.Models
{
    public class DisposableDictionary<K> : Dictionary<K, IDisposable>
    {
        public void DisposeAndRemoveAll()
        {
            foreach (var disposable in this.Values)
            {
                disposable.Dispose();
            }
            this.Clear();
        }
    }
}
