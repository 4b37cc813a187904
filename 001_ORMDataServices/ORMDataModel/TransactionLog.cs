namespace ORMDataModel
{
    /// <summary>
    /// One changed property, stored in the Transactions table.
    /// </summary>
    public class TransactionLog
    {
        public int TransactionLogID { get; set; }
        public string TransactionEntity { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }
    }
}
