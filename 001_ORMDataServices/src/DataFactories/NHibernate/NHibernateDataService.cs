using System;
using ORMDataModel;
using NHibernate;
using NHibernate.Cfg;
using ORMDataServices.DataServices;

namespace ORMDataServices.DataFactories.NHibernate
{
    /// <summary>
    /// Base data service that provides the NHibernate session and data access methods.
    /// </summary>
    internal class NHibernateDataService : IDataService
    {
        private ISession _session;

        /// <summary>
        /// This property allows the inherited data service to have access to the factory's
        /// NHibernate session.
        /// </summary>
        public ISession Session
        {
            get
            {
                return _session;
            }
        }

        /// <summary>
        /// This property indicates whether an NHibernate session is currently open.
        /// </summary>
        public bool SessionIsOpen
        {
            get
            {
                return _sessionIsOpen;
            }
        }

        private bool _sessionIsOpen = false;
        private Configuration _nHibernateConfiguration;
        private ISessionFactory _nHibernateFactory;
        private ITransaction _dbTransaction;

        public NHibernateDataService()
        {
            _nHibernateConfiguration = new Configuration();
            // Every instance loads the mappings from the "ORMNhibernateMaps" assembly and builds
            // its own session factory.
            _nHibernateConfiguration.AddAssembly("ORMNhibernateMaps");
            _nHibernateFactory = _nHibernateConfiguration.BuildSessionFactory();
        }

        /// <summary>
        /// Starts the database transaction context and opens a session if necessary.
        /// </summary>
        public void BeginTransaction()
        {
            // Opens a session when none exists, so a transaction always has a session to run on.
            if (!_sessionIsOpen) OpenSession();

            _dbTransaction = _session.BeginTransaction();
            _sessionIsOpen = true;
        }

        /// <summary>
        /// Inserts a new database record for the supplied entity object.
        /// </summary>
        /// <param name="entity">Object to be inserted into the database.</param>
        public void Insert(Object entity)
        {
            // Insert and Update never open a session. Before OpenSession or BeginTransaction,
            // _session is null and these throw.
            _session.Save(entity);
        }

        /// <summary>
        /// Updates a new database record for the supplied entity object.
        /// </summary>
        /// <param name="entity">Object to be updated into the database.</param>
        public void Update(Object entity)
        {
            _session.Update(entity);
        }

        /// <summary>
        /// This method will complete the database transaction.
        /// </summary>
        /// <param name="closeSession">If TRUE the open session will be closed when the transaction is completed.</param>
        public void CommitTransaction(bool closeSession)
        {
             // BeginTransaction must have run first; until then _dbTransaction is null.
             _dbTransaction.Commit();  
            
            if(closeSession)                        
                CloseSession();
        }

        /// <summary>
        /// Opens an NHibernate session for the datbase.
        /// </summary>
        public void OpenSession()
        {
            // A second call keeps the existing session rather than replacing it.
            if (!_sessionIsOpen)
            {
                _session = _nHibernateFactory.OpenSession();
                _sessionIsOpen = true;
            }
        }

        /// <summary>
        /// Closes and disposes of an NHibernate session.
        /// </summary>
        public void CloseSession()
        {
            // There is no open-state check here; before any OpenSession, _session is null and this
            // throws.
            _session.Close();
            _sessionIsOpen = false;
            _session.Dispose();
        }

        public void Dispose()
        {
            // Only an open session is closed, so Dispose may follow CloseSession. The transaction
            // is disposed after the session, and this instance's own session factory last.
            if (_sessionIsOpen)
                CloseSession();

            if (_dbTransaction != null) _dbTransaction.Dispose();
            _nHibernateFactory.Dispose();
        }
    }
}
