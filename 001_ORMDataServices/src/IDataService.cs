/*
 * Session and transaction calls that each data service exposes for its callers to drive.
 */
namespace ORMDataServices
{
    public interface IDataService
    {
        void OpenSession();
        void BeginTransaction();
        void CommitTransaction(bool closeSession);

        void CloseSession();
    }
}
