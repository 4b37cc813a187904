/*
 * Runs customer searches, lookups and inserts against the ORMDatabase context that
 * LinqToSqlDataService creates, timing each public method with a labelled StartLogging/EndLogging
 * pair. GetCustomers composes optional prefix filters into one query and runs it once. It then
 * sorts, pages and counts that filtered result in memory. Inserts are only added to the shared
 * context and reach the database when the base CommitTransaction calls SaveChanges, so a customer
 * and a transaction log added through the same instance are saved together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ORMDataServices.DataServices;
using ORMDataModel;
using ORMUtilities;
using System.Linq.Expressions;
using System.Linq.Dynamic.Core;

namespace ORMDataServices.DataFactories.LinqToSQL
{
    internal class LinqToSqlCustomerService : LinqToSqlDataService, ICustomerDataService
    {
        /// <summary>
        /// One logger per service instance; the label strings passed to it are the only thing that
        /// tells the two ValidateCustomerCode overloads apart in the timings.
        /// </summary>
        private PerformanceLogging _performanceLogging;

        public LinqToSqlCustomerService(): base()
        {
            _performanceLogging = new PerformanceLogging();
        }

        public List<Customer> GetCustomers(CustomerTransaction customerTransaction, out long totalCustomers)
        {
            _performanceLogging.StartLogging("LinqToSqlCustomerService.GetCustomers");
            string customerCode = customerTransaction.Customer.CustomerCode;
            string companyName = customerTransaction.Customer.CompanyName;
            string contactName = customerTransaction.Customer.ContactName;
            int nPageSize =customerTransaction.PageSize;
            int nPageNumber = customerTransaction.CurrentPageNumber;

            // Each Where below is composed onto this query and nothing runs against the database
            // until the ToList further down.
            IQueryable<Customer> customerList = ORMDatabaseFactory.Customers.AsQueryable();

            // A blank or whitespace-only value adds no filter. A non-blank value is matched as
            // given, without trimming, so " AB" only matches codes that start with a space.
            if (customerCode != null && customerCode.Trim().Length>0)
            {
                customerList = customerList.Where(p => p.CustomerCode.StartsWith(customerCode));                
            }

            if (companyName != null && companyName.Trim().Length > 0)
            {
                customerList = customerList.Where(p => p.CompanyName.StartsWith(companyName));
            }

            if (contactName != null && contactName.Trim().Length > 0)
            {
                customerList = customerList.Where(p => p.ContactName.StartsWith(contactName));
            }

            // Copy to List
            List<Customer> tmplist = customerList.ToList();
            // tmplist holds every row that passed the filters. Sorting, paging and the total count
            // all work on this in-memory copy, so the count is the full filtered total, not the
            // page size.
            List<Customer> customers;
            
            // Sort
            if (customerTransaction.SortExpression != null && customerTransaction.SortExpression.Trim().Length > 0)
            {
                // The sort column comes as a string parsed by System.Linq.Dynamic.Core's OrderBy.
                // Only the exact value "DESC" sorts descending; anything else sorts ascending.
                // Paging skips (page - 1) * size rows; for example, page 3 with size 10 skips 20
                // rows and takes the next 10.
                if (customerTransaction.SortDirection=="DESC")
                    customers = tmplist.AsQueryable().OrderBy(customerTransaction.SortExpression + " DESC").Skip((nPageNumber - 1) * nPageSize).Take(nPageSize).ToList();
                else
                    customers = tmplist.AsQueryable().OrderBy(customerTransaction.SortExpression).Skip((nPageNumber - 1) * nPageSize).Take(nPageSize).ToList();
            }
            else
            {
                // With no sort expression the page is ordered by CustomerID, so repeated calls
                // return pages in a stable order.
                customers = tmplist.AsQueryable().OrderBy(p => p.CustomerID).Skip((nPageNumber - 1) * nPageSize).Take(nPageSize).ToList();       
            }
            
            // Count
            totalCustomers = tmplist.Count;

            _performanceLogging.EndLogging("LinqToSqlCustomerService.GetCustomers");
            return customers;
        }

        public Customer GetCustomerInformation(int? customerID)
        {
            _performanceLogging.StartLogging("LinqToSqlCustomerService.GetCustomerInformation");
            // First throws InvalidOperationException when no customer has this ID; it does not
            // return null.
            Customer customer = ORMDatabaseFactory.Customers.Where(c => c.CustomerID == customerID ).First();
            _performanceLogging.EndLogging("LinqToSqlCustomerService.GetCustomerInformation");

            return customer;
        }

        public Customer GetCustomerInformationWithLock(int? customerID)
        {
            _performanceLogging.StartLogging("LinqToSqlCustomerService.GetCustomerInformationWithLock");
            // Same query and same First behaviour as GetCustomerInformation.
            Customer customer = ORMDatabaseFactory.Customers.Where(c => c.CustomerID == customerID).First();
            _performanceLogging.EndLogging("LinqToSqlCustomerService.GetCustomerInformationWithLock");

            return customer;
        }

        public List<Customer> ValidateCustomerCode(String customerCode, int? customerID)
        {
            _performanceLogging.StartLogging("LinqToSqlCustomerService.ValidateCustomerCode1");
            // Exact code match that excludes the customer with the given ID. An empty list means
            // no other customer already uses this code.
            var customers = ORMDatabaseFactory.Customers.Where(c => c.CustomerCode == customerCode && c.CustomerID != customerID);            
            _performanceLogging.EndLogging("LinqToSqlCustomerService.ValidateCustomerCode1");

            return customers.ToList();
        }

        public List<Customer> ValidateCustomerCode(String customerCode)
        {
            _performanceLogging.StartLogging("LinqToSqlCustomerService.ValidateCustomerCode2");
            // Exact code match across all customers, for checking a code before a new customer
            // exists.
            var customers = ORMDatabaseFactory.Customers.Where(c => c.CustomerCode == customerCode);
            _performanceLogging.EndLogging("LinqToSqlCustomerService.ValidateCustomerCode2");

            return customers.ToList();
        }

        public void InsertCustomer(Customer customer)
        {
            _performanceLogging.StartLogging("LinqToSqlCustomerService.InsertCustomer");
            // Only adds the entity to the context; nothing is written until CommitTransaction
            // calls SaveChanges.
            ORMDatabaseFactory.Customers.Add(customer);            
            _performanceLogging.EndLogging("LinqToSqlCustomerService.InsertCustomer");
        }

        public void UpdateCustomer(Customer customer)
        {
        }

        public void InsertTransactionLog(TransactionLog transactionLog)
        {
            _performanceLogging.StartLogging("LinqToSqlCustomerService.InsertTransactionLog");
            // Added to the same context as customers, so one CommitTransaction saves both.
            ORMDatabaseFactory.Transactions.Add(transactionLog);
            _performanceLogging.EndLogging("LinqToSqlCustomerService.InsertTransactionLog");
        }
    }
}
