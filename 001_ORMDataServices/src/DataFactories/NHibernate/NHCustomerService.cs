/*
 * Reads and writes customers through the NHibernate ISession held by NHibernateDataService, timing
 * each public method with a labelled StartLogging/EndLogging pair. The query methods open a
 * session when SessionIsOpen is false. GetCustomers and both ValidateCustomerCode overloads close
 * the session before returning, while the two single-customer reads leave it open. InsertCustomer,
 * InsertTransactionLog and UpdateCustomer call the base Insert and Update, which use the current
 * session directly. A session must therefore already be open, for example through
 * BeginTransaction, and the changes are written when CommitTransaction commits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ORMDataServices.DataServices;
using ORMDataModel;
using ORMUtilities;
using NHibernate.Criterion;
using NHibernate;

namespace ORMDataServices.DataFactories.NHibernate
{
    internal class NHCustomerService : NHibernateDataService, ICustomerDataService
    {
        private PerformanceLogging _performanceLogging;

        public NHCustomerService() : base()
        {
            _performanceLogging = new PerformanceLogging();
        }

        public Customer GetCustomerInformation(int? customerID)
        {
            _performanceLogging.StartLogging("NHCustomerService.GetCustomerInformation");
            if (!SessionIsOpen) OpenSession();            
            // ISession.Get returns null when no row has this ID, unlike a First-based lookup,
            // which throws.
            Customer customer = Session.Get<Customer>(customerID);            
            _performanceLogging.EndLogging("NHCustomerService.GetCustomerInformation");

            return customer;
        }

        public Customer GetCustomerInformationWithLock(int? customerID)
        {
            _performanceLogging.StartLogging("NHCustomerService.GetCustomerInformationWithLock");
            if (!SessionIsOpen) OpenSession();
            // LockMode.Upgrade asks the database for a row-level update lock on the read. The lock
            // is held until the surrounding transaction ends.
            Customer customer = Session.Get<Customer>(customerID, LockMode.Upgrade);
            _performanceLogging.EndLogging("NHCustomerService.GetCustomerInformationWithLock");

            return customer;
        }

        public List<Customer> GetCustomers(CustomerTransaction customerTransaction, out long totalCustomers)
        {
            _performanceLogging.StartLogging("NHCustomerService.GetCustomers");
            string customerCode = customerTransaction.Customer.CustomerCode;
            string companyName = customerTransaction.Customer.CompanyName;
            string contactName = customerTransaction.Customer.ContactName;
            if (!SessionIsOpen) OpenSession();

            int nPageSize = customerTransaction.PageSize;
            int nPageNumber = customerTransaction.CurrentPageNumber;
            // Paging is pushed into the SQL. For example, page 2 with size 25 sets the first
            // result to 25 and the maximum to 25, returning rows 25 to 49.
            ICriteria pageCriteria = Session.CreateCriteria(typeof (Customer)).SetMaxResults(nPageSize).SetFirstResult((nPageNumber - 1)*nPageSize);
            // A second criteria with a RowCount projection gets the same filters but no paging or
            // order, so it counts the whole filtered set.
            ICriteria countCriteria = Session.CreateCriteria(typeof(Customer)).SetProjection(Projections.RowCount());

            if (customerCode != null && customerCode.Trim().Length > 0)
            {
                // Appending % makes LIKE a prefix match. Any % or _ in the user's value also act
                // as wildcards.
                pageCriteria.Add(Restrictions.Like("CustomerCode", customerCode + "%"));
                countCriteria.Add(Restrictions.Like("CustomerCode", customerCode + "%"));
            }

            if (companyName != null && companyName.Trim().Length > 0)
            {
                pageCriteria.Add(Restrictions.Like("CompanyName", companyName + "%"));
                countCriteria.Add(Restrictions.Like("CompanyName", companyName + "%"));
            }

            if (contactName != null && contactName.Trim().Length > 0)
            {
                pageCriteria.Add(Restrictions.Like("ContactName", contactName + "%"));
                countCriteria.Add(Restrictions.Like("ContactName", contactName + "%"));
            }

            // The order is added only to the page query, since the count needs none. Only "DESC"
            // sorts descending. With no sort expression, no ORDER BY is added.
            if (customerTransaction.SortExpression != null && customerTransaction.SortExpression.Trim().Length > 0)
            {
                if (customerTransaction.SortDirection == "DESC")
                    pageCriteria.AddOrder(Order.Desc(customerTransaction.SortExpression));
                else
                    pageCriteria.AddOrder(Order.Asc(customerTransaction.SortExpression));
            }

            // Both criteria run as one multi-query batch. Result 0 is the page of entities and
            // result 1 is a one-element list holding the row count.
            IList results = Session.CreateMultiCriteria().Add(pageCriteria).Add(countCriteria).List();
            IList resultsList = (IList)results[0];
            IList countIlist = (IList)results[1];
            // RowCount yields an int, which is unboxed as int and then widened into the long out
            // parameter.
            totalCustomers = (int)countIlist[0];

            List<Customer> customers = new List<Customer>();
            foreach (Customer c in resultsList)
            {
                customers.Add(c); 
            }

            // Closing the session here means the returned customers are no longer attached to any
            // session.
            CloseSession();
            _performanceLogging.EndLogging("NHCustomerService.GetCustomers");
            return customers;
        }

        public List<Customer> ValidateCustomerCode(string customerCode, int? customerID)
        {
            _performanceLogging.StartLogging("NHCustomerService.ValidateCustomerCode1");
            if (!SessionIsOpen) OpenSession();            
            // Exact code match that excludes the customer with the given ID. An empty result means
            // the code is free for that customer.
            ICriteria criteria = Session.CreateCriteria(typeof(Customer))
                .Add(Restrictions.Eq("CustomerCode", customerCode))
                .Add(Restrictions.Not(Restrictions.Eq("CustomerID", customerID)));            
            List<Customer> customers = (List<Customer>)criteria.List<Customer>();

            CloseSession();            
            _performanceLogging.EndLogging("NHCustomerService.ValidateCustomerCode1");

            return customers;
        }


        public List<Customer> ValidateCustomerCode(string customerCode)
        {
            _performanceLogging.StartLogging("NHCustomerService.ValidateCustomerCode2");
            if (!SessionIsOpen) OpenSession();
            ICriteria criteria = Session.CreateCriteria(typeof(Customer))
                .Add(Restrictions.Eq("CustomerCode", customerCode));
            List<Customer> customers = (List<Customer>)criteria.List<Customer>();

            CloseSession();
            _performanceLogging.EndLogging("NHCustomerService.ValidateCustomerCode2");

            return customers;
        }

        public void InsertCustomer(Customer customer)
        {
            _performanceLogging.StartLogging("NHCustomerService.InsertCustomer");
            // Save is queued on the current session without opening one, so a session must already
            // be open.
            Insert(customer);
            _performanceLogging.EndLogging("NHCustomerService.InsertCustomer");
        }

        public void InsertTransactionLog(TransactionLog transactionLog)
        {
            _performanceLogging.StartLogging("NHCustomerService.InsertTransactionLog");
            Insert(transactionLog);
            _performanceLogging.EndLogging("NHCustomerService.InsertTransactionLog");
        }

        public void UpdateCustomer(Customer customer)
        {
            _performanceLogging.StartLogging("NHCustomerService.UpdateCustomer");
            // Update attaches the entity to the current session; the SQL update is sent when the
            // transaction commits.
            Update(customer);
            _performanceLogging.EndLogging("NHCustomerService.UpdateCustomer");
            
        }
    }
}
