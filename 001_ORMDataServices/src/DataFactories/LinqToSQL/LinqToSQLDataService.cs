using ORMDataModel;
using System.Data.Entity;
using System.Linq.Expressions;
using ORMUtilities;
using ORMDataServices.DataServices;

namespace ORMDataServices.DataFactories.LinqToSQL
{
    /// <summary>
    /// Base data service that provides the database context and data access methods.
    /// </summary>
    internal class LinqToSqlDataService: IDataService
    {
        /// <summary>
        /// One context is created per service instance and shared by every query and insert until
        /// Dispose.
        /// </summary>
        private ORMDatabase _factory;

        /// <summary>
        /// This property allows the inherited data service to have access to the factory's
        /// ORMDatabase context.
        /// </summary>
        public ORMDatabase ORMDatabaseFactory
        {
            get
            {
                return _factory;
            }
        }

        /// <summary>
        /// Default constructor is used to create an ORMDatabase context instance.
        /// </summary>
        public LinqToSqlDataService()
        {
            _factory = new ORMDatabase();
        }

        /// <summary>
        /// This method will commit changes to the database.
        /// </summary>
        /// <param name="closeSession">Not used by this data service.</param>
        public void CommitTransaction(bool closeSession)
        {
            // Customers and transaction logs added through the context are written only here;
            // closeSession is ignored.
            _factory.SaveChanges();
        }

        public void Save(object entity)
        {
            
        }

        public void OpenSession()
        {
        }

        public void BeginTransaction()
        {
        }

        public void CloseSession()
        {
        }

        public void Dispose()
        {
            // After this the context is released, so the service must not be used again.
            _factory.Dispose();
        }
    }
}
