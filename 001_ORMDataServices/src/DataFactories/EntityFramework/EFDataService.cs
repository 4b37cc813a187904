/*
 * Base for the Entity Framework services. It owns one ORMDatabase context per instance, created in
 * the constructor and disposed with the service. Only CommitTransaction does work, saving the
 * staged changes. Opening, beginning and closing do nothing, and closeSession is ignored.
 */
using System;
namespace ORMDataServices.DataFactories.EntityFramework
{
    internal class EFDataService : IDataService, IDisposable
    {
        private ORMDatabase _factory;
        public ORMDatabase ORMDatabaseFactory { get { return _factory; } }

        public EFDataService()
        {
            _factory = new ORMDatabase();
        }

        public void CommitTransaction(bool closeSession)
        {
            //save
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
            //do nothing
        }

        public void CloseSession()
        {
        }

        public void Dispose()
        {
            _factory.Dispose();
        }
    }
}
