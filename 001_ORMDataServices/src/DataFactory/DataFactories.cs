using ORMDataServices.DataFactories.EntityFramework;

namespace ORMDataServices.DataFactory
{
    public class DataFactories
    {
        /// <summary>
        /// This method returns a data provider factory based upon the provider name.
        /// </summary>
        /// <param name="dataProvider">Valid parameters are "EntityFramework", "LinqToSQL","NHibernate".</param>
        /// <returns>Data Access Factory</returns>
        public IDataFactory GetFactory(string dataProvider)
        {
            // Matching is exact and case-sensitive. Any other value, including null or
            // "LinqToSQL", returns the LinqToSQL factory.
            if (dataProvider == "EntityFramework")
                return new EFDataAccessFactory();
            else if (dataProvider == "NHibernate")
                return new ORMDataServices.DataFactories.NHibernate.NHibernateDataAccessFactory();
            else
                return new ORMDataServices.DataFactories.LinqToSQL.LinqToSqlDataAccessFactory();
        }
    }
}
