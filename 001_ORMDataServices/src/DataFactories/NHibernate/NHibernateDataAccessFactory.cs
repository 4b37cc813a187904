/*
 * IDataFactory choice whose CustomerService builds a new NHCustomerService on every read.
 */
using ORMDataServices.DataServices;

namespace ORMDataServices.DataFactories.NHibernate
{
    internal class NHibernateDataAccessFactory : IDataFactory
    {
        public ICustomerDataService CustomerService
        {
            get
            {
                return new NHCustomerService();
            }
        }
    }
}
