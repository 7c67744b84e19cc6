using System.Runtime.Serialization;

namespace LoyaltyCardHelperUtil
{
    /// <summary>
    /// Status of a promotional voucher
    /// </summary>
    public enum VoucherStatusType
    {
        Active,
        Used
    }

    /// <summary>
    /// Promotional voucher data returned to the cash desk
    /// </summary>
    [DataContract]
    public class VoucherStatusInfo
    {
        /// <summary>Voucher code</summary>
        [DataMember]
        public string Voucher { get; set; }

        /// <summary>Voucher status</summary>
        [DataMember]
        public VoucherStatusType Status { get; set; }

        /// <summary>Voucher value</summary>
        [DataMember]
        public decimal Value { get; set; }

        /// <summary>Voucher may be used, or the operation succeeded</summary>
        [DataMember]
        public bool IsValid { get; set; }

        /// <summary>Message in the caller's language, else null</summary>
        [DataMember]
        public string Message { get; set; }
    }
}
