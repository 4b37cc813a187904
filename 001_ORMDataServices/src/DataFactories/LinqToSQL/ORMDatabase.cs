/*
 * Entity Framework context in the LinqToSQL namespace. It has the same two sets and table mappings
 * as the EntityFramework one, but as a separate type it must be changed on its own.
 */
using ORMDataServices.DataServices;
using System.Linq.Dynamic;
using System.Data.Entity;
using ORMDataModel;

namespace ORMDataServices.DataFactories.LinqToSQL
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
