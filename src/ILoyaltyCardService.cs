using System;
using System.ServiceModel;
using LoyaltyCardHelperUtil;

namespace Albeno.LoyaltyCard
{
    /// <summary>
    /// Service contract for client API for MMSPoslovanje
    /// </summary>
    [ServiceContract]
    public interface ILoyaltyCardService
    {
        /// <summary>
        /// Contract for fatching LoyaltyCardInfo object
        /// </summary>
        /// <param name="searchCard">Serach query string so it could be selected by CardNo or BarCode like "CardNo = 'xxxxxxxxx'"</param>
        /// <param name="fk_orgjed">Organisation Object</param>
        /// <returns>LoyaltyCardInfo object</returns>
        [OperationContract]
        LoyaltyCardInfo GetCardInfo(string searchCard, int? fk_orgjed);

		/// <summary>
		/// Contract for voucher data filtering,fetching and inserting
		/// </summary>
		/// <param name="voucher">Id of promotional voucher</param>
		/// <param name="voucherStatus">Status of voucher</param>
		/// <param name="card">Loyalty card number</param>
		/// <param name="fk_oj">Id of department</param>
		/// <param name="brojkase">Cash desk number</param>
		/// <param name="fk_kasir">Cashier Id</param>
		/// <param name="id_racuna">Receipt Id</param>
		/// <param name="revertToActive">Flag indicating whether voucher status should be revert to active (true) or not (false)</param>
		/// <returns>Information about promotional voucher operation</returns>
		[OperationContract]
		VoucherStatusInfo GetSetVoucherInfo(string voucher, VoucherStatusType? voucherStatus = null, string card = null, int? fk_oj = null, int? brojkase = null, int? fk_kasir = null, Guid? id_racuna = null, bool revertToActive = false);

        /// <summary>
        /// Contract for tracking sells and add it over transaction type
        /// </summary>
        /// <param name="sto">SetTransactionOnLine object</param>
        /// <returns>LoyaltyCardInfo object</returns>
        [OperationContract]
        LoyaltyCardInfo SetTransaction(SetTransactionOnLine sto);

        /// <summary>
        /// Contract for changing cashe repository
        /// </summary>
        /// <param name="sto">SetTransactionOnLineRetry object</param>
        /// <returns>LoyaltyCardInfo object</returns>
        [OperationContract]
        LoyaltyCardInfo SetTransactionRetry(SetTransactionOnLineRetry sto);

		/// <summary>
		/// Contract for voucher data filtering,fetching and inserting
		/// </summary>
		/// <param name="voucher">Id of promotional voucher</param>
		/// <param name="voucherStatus">Status of voucher</param>
		/// <param name="fk_oj">Id of department</param>
		/// <param name="brojkase">Cash desk number</param>
		/// <param name="fk_kasir">Cashier Id</param>
		/// <param name="revertToActive">Flag indicating whether voucher status should be revert to active (true) or not (false)</param>
		/// <returns>Information about promotional voucher operation</returns>
		[OperationContract]
		VoucherStatusInfo GetSetVoucherInfoLite(string voucher, VoucherStatusType? voucherStatus = null, int? fk_oj = null, int? brojkase = null, int? fk_kasir = null, bool revertToActive = false);

        /// <summary>
        /// Contract for fatching LoyaltyCardInfo object
        /// </summary>
        /// <param name="sifraPreduzeca">Sifra ustanove</param>
        /// <param name="jezik_id">Jezik ustanove</param>
        /// <param name="searchCard">Serach query string so it could be selected by CardNo or BarCode like "CardNo = 'xxxxxxxxx'"</param>
        /// <param name="fk_orgjed">Organisation Object</param>
        /// <returns>LoyaltyCardInfo object</returns>
        [OperationContract]
        LoyaltyCardInfo GetCardInfo2(int sifraPreduzeca, int jezik_id, string searchCard, int? fk_orgjed);

        /// <summary>
        /// Contract for voucher data filtering,fetching and inserting
        /// </summary>
        /// <param name="sifraPreduzeca">Sifra ustanove</param>
        /// <param name="jezik_id">Jezik ustanove</param>
        /// <param name="voucher">Id of Promotional Voucher</param>
        /// <param name="voucherStatus">Voucher status, recieving from calling any methods not effecting voucher status should be null</param>
        /// <param name="card">Search query string so it could be selected by CardNo or BarCode like "CardNo = 'xxxxxxxxx'"</param>
        /// <param name="fk_oj">Id of Organisation Object</param>
        /// <param name="brojkase">Placement number</param>
        /// <param name="fk_kasir">Foreign Cashier key</param>
        /// <param name="id_racuna">Unique ID of receipt</param>
        /// <param name="revertToActive">Flag determines whether voucher status should be revert to active, calling function should retain False value unless they want to invalidate the voucher</param>
        /// <returns>VoucherStatusInfo object</returns>
        [OperationContract]
        VoucherStatusInfo GetSetVoucherInfo2(int sifraPreduzeca, int jezik_id, string voucher, VoucherStatusType? voucherStatus = null, string card = null, int? fk_oj = null, int? brojkase = null, int? fk_kasir = null, Guid? id_racuna = null, bool revertToActive = false);

        /// <summary>
        /// Contract for tracking sells and add it over transaction type
        /// </summary>
        /// <param name="sifraPreduzeca">Sifra ustanove</param>
        /// <param name="jezik_id">Jezik ustanove</param>
        /// <param name="sto">SetTransactionOnLine object</param>
        /// <returns>LoyaltyCardInfo object</returns>
        [OperationContract]
        LoyaltyCardInfo SetTransaction2(int sifraPreduzeca, int jezik_id, SetTransactionOnLine sto);
        
        /// <summary>
        /// Contract for changing cashe repository
        /// </summary>
        /// <param name="sifraPreduzeca">Sifra ustanove</param>
        /// <param name="jezik_id">Jezik ustanove</param>
        /// <param name="sto">SetTransactionOnLineRetry object</param>
        /// <returns>LoyaltyCardInfo object</returns>
        [OperationContract]
        LoyaltyCardInfo SetTransactionRetry2(int sifraPreduzeca, int jezik_id, SetTransactionOnLineRetry sto);

        /// <summary>
        /// Contract for voucher data filtering,fetching and inserting
        /// </summary>
        /// <param name="sifraPreduzeca">Sifra ustanove</param>
        /// <param name="jezik_id">Jezik ustanove</param>
        /// <param name="voucher">Id of Promotional Voucher</param>
        /// <param name="voucherStatus">Voucher status, recieving from calling any methods not effecting voucher status should be null</param>
        /// <param name="fk_oj">Id of Organisation Object</param>
        /// <param name="brojkase">Placement number</param>
        /// <param name="fk_kasir">Foreign Cashier key</param>
        /// <param name="revertToActive">Flag determines whether voucher status should be revert to active, calling function should retain False value unless they want to invalidate the voucher</param>
        /// <returns>VoucherStatusInfo object</returns>
        [OperationContract]
        VoucherStatusInfo GetSetVoucherInfoLite2(int sifraPreduzeca, int jezik_id, string voucher, VoucherStatusType? voucherStatus = null, int? fk_oj = null, int? brojkase = null, int? fk_kasir = null, bool revertToActive = false);

    }
}
