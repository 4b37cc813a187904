/*
 * IDataFactory choice whose CustomerService builds a new EFCustomerService, with its own context,
 * on every read.
 */
using ORMDataServices.DataServices;

namespace ORMDataServices.DataFactories.EntityFramework
{
    public class EFDataAccessFactory : IDataFactory
    {
        public ICustomerDataService CustomerService
        {
            get
            {
                return new EFCustomerService();
            }
        }
    }
}
