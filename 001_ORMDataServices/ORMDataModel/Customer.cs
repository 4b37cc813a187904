/*
 * One customer's ID, code, company and contact name, as the data services read and write it.
 */
namespace ORMDataModel
{
    public class Customer
    {
        public int CustomerID { get; set; }
        public string CustomerCode { get; set; }
        public string CompanyName { get; set; }
        public string ContactName { get; set; }
    }
}
