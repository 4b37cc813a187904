/*
 * Chooses which data layer builds customer services, through one property.
 */
using ORMDataServices.DataServices;

namespace ORMDataServices
{
    public interface IDataFactory
    {
        ICustomerDataService CustomerService { get; }
    }
}
