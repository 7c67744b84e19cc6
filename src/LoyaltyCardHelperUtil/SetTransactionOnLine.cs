using System;
using System.Runtime.Serialization;

namespace LoyaltyCardHelperUtil
{
    /// <summary>
    /// Type of a card transaction
    /// </summary>
    public enum TransactionType
    {
        Purchase,
        Return
    }

    /// <summary>
    /// Sale recorded on a loyalty card
    /// </summary>
    [DataContract]
    public class SetTransactionOnLine
    {
        /// <summary>Card number</summary>
        [DataMember]
        public string CardNo { get; set; }

        /// <summary>Purchase or return</summary>
        [DataMember]
        public TransactionType TransactionType { get; set; }

        /// <summary>Bought value</summary>
        [DataMember]
        public decimal Amount { get; set; }

        /// <summary>Id of Organisation Object</summary>
        [DataMember]
        public int? fk_oj { get; set; }

        /// <summary>Cash desk number</summary>
        [DataMember]
        public int? brojkase { get; set; }

        /// <summary>Cashier Id</summary>
        [DataMember]
        public int? fk_kasir { get; set; }

        /// <summary>Receipt Id</summary>
        [DataMember]
        public Guid? id_racuna { get; set; }
    }

    /// <summary>
    /// Sale the cash desk kept in its cache while it could not reach the service
    /// </summary>
    [DataContract]
    public class SetTransactionOnLineRetry : SetTransactionOnLine
    {
        /// <summary>When the cash desk recorded the sale</summary>
        [DataMember]
        public DateTime TransactionDate { get; set; }
    }
}
