/*
 * Adapts a Realm write transaction to IDataSourceTransaction, passing Commit, Rollback and Dispose
 * unchanged to the wrapped transaction.
 */
using PriroNia.DataStorage.Interfaces;
using Realms;

namespace PriroNia.DataStorage.RealmData.Services
{
    public class RealmTransaction : IDataSourceTransaction
    {
        private readonly Transaction transaction;

        public RealmTransaction(Transaction transaction)
        {
            this.transaction = transaction;
        }
        public void Commit()
        {
            transaction.Commit();
        }

        public void Rollback()
        {
            transaction.Rollback();
        }

        public void Dispose()
        {
            transaction.Dispose();
        }
    }
}
