using System;
namespace PriroNia.DataStorage.Interfaces
{
    /// <summary>
    /// This interface is a wrapper around our data source transactions.
    /// The methods Commit() and Rollback() explicatly closes the transaction.
    /// </summary>
    public interface IDataSourceTransaction : IDisposable
    {
        /// <summary>
        /// Commit the changes done (if any) and closes the Transaction.
        /// </summary>
        void Commit();

        /// <summary>
        /// Rollback the transaction and closes the Transaction.
        /// </summary>
        void Rollback();
    }
}
