using ORMDataServices.DataServices;
using System.Configuration;

namespace ORMDataServices.DataFactory
{
    public class DataAccess
    {
        private IDataFactory _factory;

        public DataAccess()
        {
            // The "DataFactory" app setting picks the back-end once per DataAccess; the choice is
            // fixed for the life of this instance.
            string dataFactory = ConfigurationManager.AppSettings["DataFactory"];
            DataFactories dataFactories = new DataFactories();
            _factory = dataFactories.GetFactory(dataFactory);
        }

        /// <summary>
        /// Each read goes through the factory, and the factories build a new service on every
        /// get, so callers should keep one reference per unit of work.
        /// </summary>
        public ICustomerDataService CustomerService
        {
            get
            {
                return _factory.CustomerService;
            }
        }
    }
}
