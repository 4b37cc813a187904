/*
 * Checks the rows that response-time logging writes to PERFORMANCE_MONITOR in
 * PerformanceMonitor.db. Each test remakes both SQLite files and adds ALFKI as customer 1. It
 * makes its calls inside TestDatabase.WithAppSettings, which runs them in a new application domain
 * with the given LogResponseTime and LogResponseTimeWarning values. It then reads the logged rows
 * back with plain SQL.
 */
using ORMDataModel;
using ORMDataServices.DataFactory;
using ORMDataServices.DataServices;
using Xunit;

namespace ORMTests
{
    /// <summary>
    /// Needs the SQL Server stand-in that the test command starts on PerformanceMonitor.db.
    /// </summary>
    public class PerformanceLoggingTests
    {
        public PerformanceLoggingTests()
        {
            TestDatabase.Create();
            TestDatabase.Execute("INSERT INTO Customer (CustomerCode, CompanyName, ContactName) VALUES ('ALFKI', 'Alfreds Futterkiste', 'Maria Anders')");
        }

        /// <summary>
        /// With logging on, a cutoff of 0 lets any call through, while 100000 is above the time one
        /// lookup takes and leaves no row; with logging off no row is written even at cutoff 0.
        /// </summary>
        [SqliteTheory]
        [InlineData("yes", "0", true)]
        [InlineData("yes", "100000", false)]
        [InlineData("no", "0", false)]
        public void ACallLeavesARowOnlyWhenLoggingIsOnAndSlowerThanTheCutoff(string logResponseTime, string cutoff, bool logged)
        {
            TestDatabase.WithAppSettings(logResponseTime, cutoff, () =>
            {
                using (ICustomerDataService customerService = new DataAccess().CustomerService)
                    customerService.GetCustomerInformation(1);
            });

            // DataAccess uses the back-end that the config's DataFactory setting names; the
            // expected row names EFCustomerService and has Parameters equal to EntityFramework, so
            // the test config must name EntityFramework.
            Assert.Equal(logged ? 1L : 0L, TestDatabase.Execute(TestDatabase.PerformanceMonitor,
                "SELECT COUNT(*) FROM PERFORMANCE_MONITOR WHERE FunctionName = 'EFCustomerService.GetCustomerInformation' AND ElapsedTime >= 0 AND Parameters = 'EntityFramework'"));
        }

        [SqliteFact]
        public void CallsWhoseEndingNameWasMendedLeaveTheirRows()
        {
            TestDatabase.WithAppSettings("yes", "0", () =>
            {
                using (ICustomerDataService customerService = new DataFactories().GetFactory("NHibernate").CustomerService)
                {
                    customerService.ValidateCustomerCode("ALFKI");
                    customerService.ValidateCustomerCode("ALFKI", 1);
                    customerService.BeginTransaction();
                    Customer customer = customerService.GetCustomerInformationWithLock(1);
                    customerService.UpdateCustomer(customer);
                    customerService.InsertCustomer(new Customer { CustomerCode = "CACTU" });
                    customerService.InsertTransactionLog(new TransactionLog { TransactionEntity = "CustomerCode" });
                    customerService.CommitTransaction(true);
                }
                using (ICustomerDataService customerService = new DataFactories().GetFactory("LinqToSQL").CustomerService)
                {
                    long totalCustomers;
                    customerService.GetCustomers(new CustomerTransaction { Customer = new Customer(), PageSize = 10, CurrentPageNumber = 1 }, out totalCustomers);
                }
            });

            // The one-argument ValidateCustomerCode is logged as ValidateCustomerCode2 and the
            // two-argument one as ValidateCustomerCode1. BeginTransaction and CommitTransaction
            // add no row. The names are expected in call order, the NHibernate calls before the
            // LINQ to SQL one.
            Assert.Equal(new[] { "NHCustomerService.ValidateCustomerCode2", "NHCustomerService.ValidateCustomerCode1",
                "NHCustomerService.GetCustomerInformationWithLock", "NHCustomerService.UpdateCustomer", "NHCustomerService.InsertCustomer",
                "NHCustomerService.InsertTransactionLog", "LinqToSqlCustomerService.GetCustomers" },
                ((string)TestDatabase.Execute(TestDatabase.PerformanceMonitor, "SELECT group_concat(FunctionName, ',') FROM PERFORMANCE_MONITOR")).Split(','));
        }
    }
}
