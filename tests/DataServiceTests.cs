/*
 * Runs the same checks on each of three back-ends, EntityFramework, LinqToSQL and NHibernate,
 * chosen by name through DataFactories. xUnit runs the constructor before each test. It remakes
 * the database from the schema and inserts four customers, so ALFKI, ANATR, ANTON and BERGS get
 * IDs 1 to 4 in that order and every test starts from the same rows. Tests that touch SQLite use
 * SqliteTheory, which skips them on machines that are not x86_64. The factory-name test needs no
 * database and runs everywhere.
 */
using System.Linq;
using ORMDataModel;
using ORMDataServices.DataFactory;
using ORMDataServices.DataServices;
using Xunit;

namespace ORMTests
{
    public class DataServiceTests
    {
        public DataServiceTests()
        {
            TestDatabase.Create();
            TestDatabase.Execute("INSERT INTO Customer (CustomerCode, CompanyName, ContactName) VALUES " +
                "('ALFKI', 'Alfreds Futterkiste', 'Maria Anders'), ('ANATR', 'Ana Trujillo', 'Ana Trujillo'), " +
                "('ANTON', 'Antonio Moreno', 'Antonio Moreno'), ('BERGS', 'Berglunds snabbkop', 'Anna Berglund')");
        }

        static ICustomerDataService CustomerService(string backEnd)
        {
            // Goes through DataFactories by name rather than DataAccess, so each back-end is
            // tested whatever the DataFactory setting says.
            return new DataFactories().GetFactory(backEnd).CustomerService;
        }

        [SqliteTheory]
        [InlineData("EntityFramework")]
        [InlineData("LinqToSQL")]
        [InlineData("NHibernate")]
        public void GetCustomersCombinesFiltersSortsBothWaysAndPages(string backEnd)
        {
            // Only ANATR and ANTON have a code starting with A and a contact starting with An:
            // Maria Anders does not start with An, and BERGS fails on its code. So the filters
            // combine and totalCustomers is 2. Descending by company gives Antonio Moreno, Ana
            // Trujillo, so page 2 of size 1 is ANATR; ascending flips the order to ANTON.
            CustomerTransaction customerTransaction = new CustomerTransaction
            {
                Customer = new Customer { CustomerCode = "A", ContactName = "An" },
                PageSize = 1,
                CurrentPageNumber = 2,
                SortExpression = "CompanyName",
                SortDirection = "DESC"
            };
            long totalCustomers;
            using (ICustomerDataService customerService = CustomerService(backEnd))
            {
                Assert.Equal(new[] { "ANATR" }, customerService.GetCustomers(customerTransaction, out totalCustomers).Select(c => c.CustomerCode));
                Assert.Equal(2, totalCustomers);
                customerTransaction.SortDirection = "ASC";
                Assert.Equal(new[] { "ANTON" }, customerService.GetCustomers(customerTransaction, out totalCustomers).Select(c => c.CustomerCode));
            }
        }

        [SqliteTheory]
        [InlineData("EntityFramework")]
        [InlineData("LinqToSQL")]
        [InlineData("NHibernate")]
        public void ValidateCustomerCodeFindsAClashButNotTheRecordBeingEdited(string backEnd)
        {
            using (ICustomerDataService customerService = CustomerService(backEnd))
            {
                // ALFKI was inserted first and has ID 1; passing ID 1 leaves out that very record
                // so no clash remains, while passing 2 (ANATR) still finds ALFKI as a clash.
                Assert.Equal(1, customerService.ValidateCustomerCode("ALFKI").Single().CustomerID);
                Assert.Empty(customerService.ValidateCustomerCode("ZZZZZ"));
                Assert.Empty(customerService.ValidateCustomerCode("ALFKI", 1));
                Assert.Single(customerService.ValidateCustomerCode("ALFKI", 2));
            }
        }

        [SqliteTheory]
        [InlineData("EntityFramework")]
        [InlineData("LinqToSQL")]
        [InlineData("NHibernate")]
        public void GetCustomerInformationReadsTheCustomer(string backEnd)
        {
            using (ICustomerDataService customerService = CustomerService(backEnd))
            {
                Customer customer = customerService.GetCustomerInformation(2);
                Assert.Equal(new[] { "ANATR", "Ana Trujillo" }, new[] { customer.CustomerCode, customer.CompanyName });
            }
        }

        [SqliteTheory]
        [InlineData("EntityFramework")]
        [InlineData("LinqToSQL")]
        [InlineData("NHibernate")]
        public void InsertedCustomerAndLogAreSavedOnCommit(string backEnd)
        {
            using (ICustomerDataService customerService = CustomerService(backEnd))
            {
                customerService.BeginTransaction();
                customerService.InsertCustomer(new Customer { CustomerCode = "CACTU", CompanyName = "Cactus Comidas", ContactName = "Patricio Simpson" });
                customerService.InsertTransactionLog(new TransactionLog { TransactionEntity = "CustomerCode", NewValue = "CACTU" });
                // Counted through a separate SQLite connection: the new row must not be in the
                // table before the commit, and afterwards both it and its log row must be.
                Assert.Equal(0L, TestDatabase.Execute("SELECT COUNT(*) FROM Customer WHERE CustomerCode = 'CACTU'"));
                customerService.CommitTransaction(true);
            }
            Assert.Equal(1L, TestDatabase.Execute("SELECT COUNT(*) FROM Customer WHERE CustomerCode = 'CACTU'"));
            Assert.Equal("CACTU", TestDatabase.Execute("SELECT NewValue FROM Transactions WHERE TransactionEntity = 'CustomerCode'"));
        }

        [SqliteTheory]
        [InlineData("EntityFramework")]
        [InlineData("LinqToSQL")]
        [InlineData("NHibernate")]
        public void UpdateAfterReadWithLockIsSavedOnCommit(string backEnd)
        {
            using (ICustomerDataService customerService = CustomerService(backEnd))
            {
                customerService.BeginTransaction();
                Customer customer = customerService.GetCustomerInformationWithLock(1);
                Assert.Equal("Maria Anders", customer.ContactName);
                customer.ContactName = "Maria Schmidt";
                customerService.UpdateCustomer(customer);
                customerService.CommitTransaction(true);
            }
            // Read through a separate connection after the service is disposed, so only a
            // committed change can pass.
            Assert.Equal("Maria Schmidt", TestDatabase.Execute("SELECT ContactName FROM Customer WHERE CustomerID = 1"));
        }
    }

    public class DataFactoriesTests
    {
        [Theory]
        [InlineData("EntityFramework", "EFDataAccessFactory")]
        [InlineData("NHibernate", "NHibernateDataAccessFactory")]
        [InlineData("nhibernate", "LinqToSqlDataAccessFactory")]
        public void GetFactoryPicksTheBackEndByItsExactName(string dataProvider, string factory)
        {
            Assert.Equal(factory, new DataFactories().GetFactory(dataProvider).GetType().Name);
        }
    }
}
