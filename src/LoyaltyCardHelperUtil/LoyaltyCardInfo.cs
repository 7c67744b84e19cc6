using System.Runtime.Serialization;

namespace LoyaltyCardHelperUtil
{
    /// <summary>
    /// Loyalty card data returned to the cash desk
    /// </summary>
    [DataContract]
    public class LoyaltyCardInfo
    {
        /// <summary>Card number</summary>
        [DataMember]
        public string CardNo { get; set; }

        /// <summary>Bar code printed on the card</summary>
        [DataMember]
        public string BarCode { get; set; }

        /// <summary>Card holder's name</summary>
        [DataMember]
        public string Owner { get; set; }

        /// <summary>Points balance</summary>
        [DataMember]
        public decimal Points { get; set; }

        /// <summary>Card was found and may be used here, or the operation succeeded</summary>
        [DataMember]
        public bool IsValid { get; set; }

        /// <summary>Message in the caller's language, else null</summary>
        [DataMember]
        public string Message { get; set; }
    }
}
