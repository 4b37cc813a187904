/*
 * Customer operations that each factory's service provides, on top of the IDataService session
 * calls and Dispose. GetCustomers returns one page and passes back the unpaged count through its
 * out parameter. The ValidateCustomerCode overloads return the customers holding a code, and one
 * of them leaves out a given ID.
 */
using ORMDataModel;
using System;
using System.Collections.Generic;

namespace ORMDataServices.DataServices
{
    public interface ICustomerDataService : IDataService, IDisposable
    {
        List<Customer> GetCustomers(CustomerTransaction customerTransaction, out long totalCustomers);
        List<Customer>  ValidateCustomerCode(string customerCode);
        List<Customer> ValidateCustomerCode(string customerCode, int? customerID);
        Customer GetCustomerInformation(int? customerID);
        /// <summary>
        /// Meant for reads before an update; the Entity Framework version does not lock.
        /// </summary>
        Customer GetCustomerInformationWithLock(int? customerID);
        void InsertCustomer(Customer customer);
        void InsertTransactionLog(TransactionLog transactionLog);
        void UpdateCustomer(Customer customer);
    }
}
