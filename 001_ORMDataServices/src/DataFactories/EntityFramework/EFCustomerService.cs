/*
 * Serves customer reads and writes through Entity Framework. Each instance inherits its own
 * ORMDatabase context from EFDataService, so its queries, staged inserts and the SaveChanges in
 * CommitTransaction all act on that one context. Inserts reach the database only when
 * CommitTransaction runs on the same instance. The querying and inserting methods wrap their work
 * in StartLogging and EndLogging calls on a per-instance PerformanceLogging, under a
 * class-and-method name.
 */
using ORMDataModel;
using ORMUtilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;

namespace ORMDataServices.DataFactories.EntityFramework
{
    internal class EFCustomerService : EFDataService, ORMDataServices.DataServices.ICustomerDataService
    {
        private PerformanceLogging _performanceLogging;

        public EFCustomerService()
        {
            _performanceLogging = new PerformanceLogging();
        }

        /// <summary>
        /// Filters on the search fields that are not blank, loads every match, then sorts and takes
        /// one page in memory. totalCustomers is the match count before paging.
        /// </summary>
        public List<Customer> GetCustomers(CustomerTransaction customerTransaction, out long totalCustomers)
        {
            _performanceLogging.StartLogging("EFCustomerService.GetCustomers");

            string customerCode = customerTransaction.Customer.CustomerCode;
            string companyName = customerTransaction.Customer.CompanyName;
            string contactName = customerTransaction.Customer.ContactName;
            int pageSize = customerTransaction.PageSize;
            int currentPageNumber = customerTransaction.CurrentPageNumber;

            IQueryable<Customer> query = (from p in ORMDatabaseFactory.Customers.AsQueryable<Customer>()
                                          select p);

            // A null, empty or whitespace-only criterion adds no filter. Each other one narrows
            // the query with a prefix match, and the filters combine with AND.
            if (customerCode != null && customerCode.Trim().Length > 0)
            {
                query = query.Where(p => p.CustomerCode.StartsWith(customerCode));
            }

            if (companyName != null && companyName.Trim().Length > 0)
            {
                query = query.Where(p => p.CompanyName.StartsWith(companyName));
            }

            if (contactName != null && contactName.Trim().Length > 0)
            {
                query = query.Where(p => p.ContactName.StartsWith(contactName));
            }

            // The SQL runs here. Sorting and paging below work on the loaded list, so every
            // matching row is fetched on each call.
            List<Customer> allMatchingCustomers = query.ToList();
            List<Customer> customers;
            // SortExpression is a property name parsed by Dynamic LINQ at run time, such as
            // "CompanyName". Paging skips (page - 1) * size rows: page 3 with size 10 skips 20 and
            // returns rows 21 to 30.
            if (customerTransaction.SortExpression != null && customerTransaction.SortExpression.Trim().Length > 0)
            {
                // Only the exact string "DESC" sorts descending, by being appended to the
                // expression. Null, "desc" or any other value sorts ascending.
                if (customerTransaction.SortDirection == "DESC")
                    customers = allMatchingCustomers.AsQueryable().OrderBy(customerTransaction.SortExpression + " DESC").Skip((currentPageNumber - 1) * pageSize).Take(pageSize).ToList();
                else
                    customers = allMatchingCustomers.AsQueryable().OrderBy(customerTransaction.SortExpression).Skip((currentPageNumber - 1) * pageSize).Take(pageSize).ToList();
            }
            else
            {
                customers = allMatchingCustomers.AsQueryable().OrderBy(p => p.CustomerID).Skip((currentPageNumber - 1) * pageSize).Take(pageSize).ToList();

            }
            totalCustomers = allMatchingCustomers.Count;

            _performanceLogging.EndLogging("EFCustomerService.GetCustomers");

            return customers;
        }

        public Customer GetCustomerInformation(int? customerID)
        {
            _performanceLogging.StartLogging("EFCustomerService.GetCustomerInformation");
            // Returns null when no customer has that ID.
            Customer customerEntity = ORMDatabaseFactory.Customers.SingleOrDefault(c => c.CustomerID == customerID);
            _performanceLogging.EndLogging("EFCustomerService.GetCustomerInformation");

            return customerEntity;
        }

        public Customer GetCustomerInformationWithLock(int? customerID)
        {
            _performanceLogging.StartLogging("EFCustomerService.GetCustomerInformationWithLock");
            Customer customerEntity = ORMDatabaseFactory.Customers.SingleOrDefault(c => c.CustomerID == customerID);
            _performanceLogging.EndLogging("EFCustomerService.GetCustomerInformationWithLock");

            return customerEntity;
        }
        public List<Customer> ValidateCustomerCode(string customerCode, int? customerID)
        {
            _performanceLogging.StartLogging("EFCustomerService.ValidateCustomerCode1");

            // Finds another customer already using the code, leaving out the one with customerID,
            // so an edited customer does not clash with itself. SingleOrDefault throws if two or
            // more others share the code; otherwise the list holds zero or one customer.
            Customer customer = ORMDatabaseFactory.Customers.SingleOrDefault(c => c.CustomerID != customerID && c.CustomerCode == customerCode);
            List<Customer> cust = new List<Customer>();
            if (customer != null)
                cust.Add(customer);

            _performanceLogging.EndLogging("EFCustomerService.ValidateCustomerCode1");
            return cust;
        }
        public List<Customer> ValidateCustomerCode(string customerCode)
        {
            _performanceLogging.StartLogging("EFCustomerService.ValidateCustomerCode2");

            // The same check with no exclusion; an empty list means the code is unused.
            Customer customer = ORMDatabaseFactory.Customers.SingleOrDefault(c => c.CustomerCode == customerCode);
            List<Customer> cust = new List<Customer>();
            if (customer != null)
                cust.Add(customer);

            _performanceLogging.EndLogging("EFCustomerService.ValidateCustomerCode2");
            return cust.ToList();
        }
        public void InsertCustomer(Customer customer)
        {
            _performanceLogging.StartLogging("EFCustomerService.InsertCustomer");
            // Only stages the row in the context. It is written when CommitTransaction calls
            // SaveChanges on this same instance.
            ORMDatabaseFactory.Customers.Add(customer);
            _performanceLogging.EndLogging("EFCustomerService.InsertCustomer");
        }
        public void InsertTransactionLog(TransactionLog transactionLog)
        {
            _performanceLogging.StartLogging("EFCustomerService.InsertTransactionLog");
            ORMDatabaseFactory.Transactions.Add(transactionLog);
            _performanceLogging.EndLogging("EFCustomerService.InsertTransactionLog");
        }
        public void UpdateCustomer(Customer customer)
        {
        }
    }
}
