/*
 * Runs the customer service end to end on one back-end. It inserts four customers with their
 * change logs in one transaction, checks code clashes, reads a filtered and sorted page, reads one
 * customer, then updates it under a lock and reads it again. Each step gets
 * DataAccess.CustomerService inside its own using block, which disposes it when the step ends. The
 * first customer's CustomerID, read after the insert commits, ties the later steps together.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using ORMDataModel;
using ORMDataServices.DataFactory;
using ORMDataServices.DataServices;
using ORMUtilities;

namespace ORMDataServicesExample
{
    /// <summary>
    /// Runs each job of the data library once through DataAccess, on the back-end that the
    /// DataFactory setting names, and prints what it got.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("DataFactory: " + ConfigurationManager.AppSettings["DataFactory"]);
            DataAccess dataAccess = new DataAccess();
            List<Customer> newCustomers = new List<Customer>
            {
                new Customer { CustomerCode = "ALFKI", CompanyName = "Alfreds Futterkiste", ContactName = "Maria Anders" },
                new Customer { CustomerCode = "ANATR", CompanyName = "Ana Trujillo Emparedados", ContactName = "Ana Trujillo" },
                new Customer { CustomerCode = "AROUT", CompanyName = "Around the Horn", ContactName = "Thomas Hardy" },
                new Customer { CustomerCode = "BERGS", CompanyName = "Berglunds snabbkop", ContactName = "Christina Berglund" }
            };

            // Insert: each customer with a log of its new values, saved on commit.
            using (ICustomerDataService customerService = dataAccess.CustomerService)
            {
                customerService.BeginTransaction();
                foreach (Customer customer in newCustomers)
                {
                    customerService.InsertCustomer(customer);
                    // TransactionBatch(new, old, excluded) logs each property that differs.
                    // Against a blank Customer every filled-in property differs, so ALFKI gives
                    // logs for CustomerCode, CompanyName and ContactName with no old value, and
                    // the exclusion list leaves out CustomerID.
                    foreach (TransactionLog transactionLog in new TransactionLogging().TransactionBatch(customer, new Customer(), new[] { "CustomerID" }))
                        customerService.InsertTransactionLog(transactionLog);
                }
                // The rows above reach the tables only at this commit, as the insert test in
                // DataServiceTests checks by counting before and after.
                customerService.CommitTransaction(true);
            }
            // Read from the object passed to InsertCustomer, so the service must have written the
            // new key back into it; the clash checks, the read and the update all use it.
            int customerID = newCustomers[0].CustomerID;
            Console.WriteLine("Inserted " + newCustomers.Count + " customers, the first with ID " + customerID);

            using (ICustomerDataService customerService = dataAccess.CustomerService)
            {
                Console.WriteLine("Code ALFKI taken: " + (customerService.ValidateCustomerCode("ALFKI").Count > 0));
                Console.WriteLine("Code ZZZZZ taken: " + (customerService.ValidateCustomerCode("ZZZZZ").Count > 0));
                // The second argument leaves out the customer with that ID, as when editing it. On
                // a database where ALFKI exists once, this line prints False because ALFKI is
                // customerID itself, while ANATR on the next line belongs to another customer and
                // prints True.
                Console.WriteLine("Code ALFKI taken by another than customer " + customerID + ": " + (customerService.ValidateCustomerCode("ALFKI", customerID).Count > 0));
                Console.WriteLine("Code ANATR taken by another than customer " + customerID + ": " + (customerService.ValidateCustomerCode("ANATR", customerID).Count > 0));
            }

            using (ICustomerDataService customerService = dataAccess.CustomerService)
            {
                // On a database holding only these four, code prefix A matches ALFKI, ANATR and
                // AROUT. By company name descending that is Around the Horn, Ana Trujillo, Alfreds
                // Futterkiste, so page 1 of size 2 shows AROUT and ANATR, totalCustomers is 3 and
                // CalculateTotalPages(3, 2) gives 2.
                CustomerTransaction customerTransaction = new CustomerTransaction
                {
                    Customer = new Customer { CustomerCode = "A" },
                    PageSize = 2,
                    CurrentPageNumber = 1,
                    SortExpression = "CompanyName",
                    SortDirection = "DESC"
                };
                // Receives the count of matching customers over all pages, not the length of this
                // page, which the page count needs.
                long totalCustomers;
                List<Customer> customers = customerService.GetCustomers(customerTransaction, out totalCustomers);
                Console.WriteLine("Codes starting with A, by company name descending, page 1 of " + Functions.CalculateTotalPages(totalCustomers, customerTransaction.PageSize) + " (" + totalCustomers + " customers):");
                foreach (Customer customer in customers)
                    Print(customer);
            }

            using (ICustomerDataService customerService = dataAccess.CustomerService)
            {
                Console.Write("Read: ");
                Print(customerService.GetCustomerInformation(customerID));
            }

            // Update: the read with lock and the change run inside the transaction.
            using (ICustomerDataService customerService = dataAccess.CustomerService)
            {
                customerService.BeginTransaction();
                Customer customer = customerService.GetCustomerInformationWithLock(customerID);
                customer.ContactName = "Maria Anders-Schmidt";
                customerService.UpdateCustomer(customer);
                customerService.CommitTransaction(true);
            }

            using (ICustomerDataService customerService = dataAccess.CustomerService)
            {
                Console.Write("After the update: ");
                // Read through a new service block, so this shows what the commit saved, which
                // should be the new contact name.
                Print(customerService.GetCustomerInformation(customerID));
            }
        }

        /// <summary>
        /// Null properties print as empty text, as string concatenation treats null as empty.
        /// </summary>
        static void Print(Customer customer)
        {
            Console.WriteLine(customer.CustomerID + " " + customer.CustomerCode + " " + customer.CompanyName + " (" + customer.ContactName + ")");
        }
    }
}
