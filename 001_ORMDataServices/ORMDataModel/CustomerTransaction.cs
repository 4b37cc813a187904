namespace ORMDataModel
{
    /// <summary>
    /// The filters (in Customer), paging and sort of one GetCustomers call.
    /// </summary>
    public class CustomerTransaction
    {
        public Customer Customer { get; set; }
        public int PageSize { get; set; }
        public int CurrentPageNumber { get; set; }
        public string SortExpression { get; set; }
        public string SortDirection { get; set; }
    }
}
