/*
 * Entity Framework context used by EFDataService. It exposes customers and transaction logs as
 * sets and maps Customer to dbo.Customer and TransactionLog to dbo.Transactions. All other mapping
 * comes from the base model builder.
 */
using ORMDataServices.DataServices;
using System.Linq.Dynamic;
using System.Data.Entity;
using ORMDataModel;

namespace ORMDataServices.DataFactories.EntityFramework
{
    internal class ORMDatabase : DbContext
    {
        public DbSet<Customer> Customers { get; set; }
        public DbSet<TransactionLog> Transactions { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            modelBuilder.Entity<Customer>().ToTable("dbo.Customer");
            modelBuilder.Entity<TransactionLog>().ToTable("dbo.Transactions");
        }
    }
}
