/*
 * Checks two ORMUtilities helpers without a database: the page count used for paging and the
 * property diff that produces TransactionLog rows.
 */
using System.Linq;
using ORMDataModel;
using ORMUtilities;
using Xunit;

namespace ORMTests
{
    public class UtilitiesTests
    {
        [Fact]
        public void CalculateTotalPagesRoundsUpAndGivesNoPagesForNoRecords()
        {
            // 25 records at 10 a page need 3 pages, exactly 20 need 2 with no empty extra page,
            // and 0 records give 0 pages rather than 1.
            Assert.Equal(3, Functions.CalculateTotalPages(25, 10));
            Assert.Equal(2, Functions.CalculateTotalPages(20, 10));
            Assert.Equal(0, Functions.CalculateTotalPages(0, 10));
        }

        [Fact]
        public void TransactionBatchLogsChangedPropertiesOnly()
        {
            Customer oldCustomer = new Customer { CustomerID = 1, CustomerCode = "A1", CompanyName = "Old Co", ContactName = "Ann" };
            Customer newCustomer = new Customer { CustomerID = 2, CustomerCode = "A1", CompanyName = "New Co", ContactName = "Bob" };

            var logs = new TransactionLogging().TransactionBatch(newCustomer, oldCustomer, new[] { "CustomerID" });

            // CustomerCode is equal, and CustomerID differs but is excluded, leaving two names;
            // they are sorted because the test does not rely on the order of the logs.
            Assert.Equal(new[] { "CompanyName", "ContactName" }, logs.Select(l => l.TransactionEntity).OrderBy(n => n));
            TransactionLog company = logs.Single(l => l.TransactionEntity == "CompanyName");
            Assert.Equal("Old Co", company.OldValue);
            Assert.Equal("New Co", company.NewValue);
        }
    }
}
