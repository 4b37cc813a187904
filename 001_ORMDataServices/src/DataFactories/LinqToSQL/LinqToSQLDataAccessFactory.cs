/*
 * IDataFactory choice whose CustomerService returns a new LinqToSqlCustomerService on every read,
 * so callers should keep the instance they get.
 */
using ORMDataServices.DataServices;

namespace ORMDataServices.DataFactories.LinqToSQL
{
    internal class LinqToSqlDataAccessFactory : IDataFactory
    {
        public ICustomerDataService CustomerService
        {
            get
            {
                return new LinqToSqlCustomerService();
            }
        }
    }
}
