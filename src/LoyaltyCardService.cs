/*
 * Implements the loyalty card contract as a thin forwarding layer over Implementation. Every
 * operation first calls CreateImplementation, which reads the caller's address from the current
 * WCF operation context, builds a new Implementation from that address and the isWebApp flag, and
 * then passes the arguments on. The only state shared between calls is isWebApp, fixed when the
 * service object is constructed. Because OperationContext.Current is only set while a service
 * operation is running, the public methods work only when invoked through WCF. The methods ending
 * in 2 differ only in also passing sifraPreduzeca and jezik_id to the matching Implementation
 * overloads.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using LoyaltyCardHelperUtil;
using LoyaltyCardImplementation;

namespace Albeno.LoyaltyCard
{
    /// <summary>
    /// Class that represents client API for MMSPoslovanje
    /// </summary>
    public class LoyaltyCardService : ILoyaltyCardService
    {
        /// <summary>
        /// Flag which determines whether to ignore applicationContext settings or not
        /// </summary>
        private bool isWebApp = true;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public LoyaltyCardService()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="IsWebApp">Flag which determines whether to ignore applicationContext settings or not</param>
        public LoyaltyCardService(bool IsWebApp)
        {
            // The parameterless constructor leaves this flag true; whichever value is stored here
            // is handed to every Implementation this instance creates.
            this.isWebApp = IsWebApp;
        }

        /// <summary>
        /// Creates the implementation for the current call, using the caller's address
        /// (X-Forwarded-For header when present, otherwise the remote endpoint address)
        /// </summary>
        /// <returns>Implementation</returns>
        private Implementation CreateImplementation()
        {
            // OperationContext.Current is null outside a running service operation, so this helper
            // must only be called from inside one of the contract methods.
            MessageProperties properties = OperationContext.Current.IncomingMessageProperties;
            // The "as" cast yields null if the property is missing or of another type; the result
            // is only read further down, when no forwarded address has been found.
            RemoteEndpointMessageProperty endpoint = properties[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;
            // Starting from an empty string lets the check below treat a missing header and an
            // empty header the same way.
            string clientAddress = string.Empty;
            // The HTTP request property is present only for messages that arrive over an HTTP
            // transport; for other bindings the header lookup is skipped and the endpoint address
            // is used.
            if (properties.Keys.Contains(HttpRequestMessageProperty.Name))
            {
                HttpRequestMessageProperty httpRequest = properties[HttpRequestMessageProperty.Name] as HttpRequestMessageProperty;
                // The header value is taken as it stands, so a value naming two hops, such as "A,
                // B", becomes the client address in full rather than being split down to "A".
                if (httpRequest != null && httpRequest.Headers["X-Forwarded-For"] != null)
                {
                    clientAddress = httpRequest.Headers["X-Forwarded-For"];
                }
            }
            // True both when no usable header was found and when the header was present but empty,
            // so the endpoint address is the fallback in either case.
            if (string.IsNullOrEmpty(clientAddress))
            {
                clientAddress = endpoint.Address;
            }
            // A new Implementation is built for every call, so this class carries no per-call data
            // from one request to the next.
            return new Implementation(this.isWebApp, clientAddress);
        }

        /// <summary>
        /// Web method for fetching card information
        /// </summary>
        /// <param name="searchCard">Search query string so it could be selected by CardNo or BarCode like "CardNo = 'xxxxxxxxx'"</param>
        /// <param name="fk_orgjed">Id of Organisation Object</param>
        /// <returns>LoyaltyCardInfo</returns>
        public LoyaltyCardInfo GetCardInfo(string searchCard, int? fk_orgjed)
        {
            // A null fk_orgjed is turned into 0 before forwarding, so GetCardInfo(searchCard,
            // null) makes the same call as GetCardInfo(searchCard, 0).
            return this.CreateImplementation().GetCardInfo(searchCard, fk_orgjed ?? 0);
        }

        /// <summary>
        /// Web method for voucher data filtering and fetching
        /// </summary>
        /// <param name="voucher">Id of Promotional Voucher</param>
        /// <param name="voucherStatus">Voucher status, recieving from calling any methods not effecting voucher status should be null</param>
        /// <param name="card">Search query string so it could be selected by CardNo or BarCode like "CardNo = 'xxxxxxxxx'"</param>
        /// <param name="fk_oj">Id of Organisation Object</param>
        /// <param name="brojkase">Placement number</param>
        /// <param name="fk_kasir">Foreign Cashier key</param>
        /// <param name="id_racuna">Unique ID of receipt</param>
        /// <param name="revertToActive">Flag determines whether voucher status should be revert to active, calling function should retain False value unless they want to invalidate the voucher</param>
        /// <returns>VoucherStatusInfo</returns>
        public VoucherStatusInfo GetSetVoucherInfo(string voucher, VoucherStatusType? voucherStatus = null, string card = null, int? fk_oj = null, int? brojkase = null, int? fk_kasir = null, Guid? id_racuna = null, bool revertToActive = false)
        {
            // All optional arguments are forwarded as they are, still nullable; unlike
            // GetCardInfo, nothing is replaced with 0 here.
            return this.CreateImplementation().GetSetVoucherInfo(voucher, voucherStatus, card, fk_oj, brojkase, fk_kasir, id_racuna, revertToActive);
        }

        /// <summary>
        /// Web method for setting transaction type and bought value and add points for loyalty card
        /// </summary>
        /// <param name="sto">SetTransactionOnLine objet with provided value for transaction</param>
        /// <returns>LoyaltyCardInfo</returns>
        public LoyaltyCardInfo SetTransaction(SetTransactionOnLine sto)
        {
            // The transaction object is forwarded unchanged, and no null check is made at this
            // layer.
            return this.CreateImplementation().SetTransaction(sto);
        }

        /// <summary>
        /// General web method for changing cash repository
        /// </summary>
        /// <param name="sto">SetTransactionOnLineRetry Object containing neccessery data for storing in database</param>
        /// <returns>LoyaltyCardInfo</returns>
        public LoyaltyCardInfo SetTransactionRetry(SetTransactionOnLineRetry sto)
        {
            // This is the retry counterpart of SetTransaction; the SetTransactionOnLineRetry
            // object is passed through unchanged.
            return this.CreateImplementation().SetTransactionRetry(sto);
        }

        /// <summary>
        /// Web method for voucher data filtering and fetching
        /// </summary>
        /// <param name="voucher">Id of Promotional Voucher</param>
        /// <param name="voucherStatus">Voucher status, recieving from calling any methods not effecting voucher status should be null</param>
        /// <param name="fk_oj">Id of Organisation Object</param>
        /// <param name="brojkase">Placement number</param>
        /// <param name="fk_kasir">Foreign Cashier key</param>
        /// <param name="revertToActive">Flag determines whether voucher status should be revert to active, calling function should retain False value unless they want to invalidate the voucher</param>
        /// <returns>VoucherStatusInfo</returns>
        public VoucherStatusInfo GetSetVoucherInfoLite(string voucher, VoucherStatusType? voucherStatus = null, int? fk_oj = null, int? brojkase = null, int? fk_kasir = null, bool revertToActive = false)
        {
            // Unlike GetSetVoucherInfo, this variant has no card or receipt id parameters, so the
            // Implementation overload it calls receives only the voucher, status, location,
            // cashier and revert arguments.
            return this.CreateImplementation().GetSetVoucherInfoLite(voucher, voucherStatus, fk_oj, brojkase, fk_kasir, revertToActive);
        }

        /// <summary>
        /// Web method for fetching card information
        /// </summary>
        /// <param name="sifraPreduzeca">Sifra ustanove</param>
        /// <param name="jezik_id">Jezik ustanove</param>
        /// <param name="searchCard">Search query string so it could be selected by CardNo or BarCode like "CardNo = 'xxxxxxxxx'"</param>
        /// <param name="fk_orgjed">Id of Organisation Object</param>
        /// <returns>LoyaltyCardInfo</returns>
        public LoyaltyCardInfo GetCardInfo2(int sifraPreduzeca, int jezik_id, string searchCard, int? fk_orgjed)
        {
            // It follows the same null-to-0 rule as GetCardInfo, with the company and language ids
            // placed first for the four-argument Implementation overload.
            return this.CreateImplementation().GetCardInfo(sifraPreduzeca, jezik_id, searchCard, fk_orgjed ?? 0);
        }

        /// <summary>
        /// Web method for voucher data filtering and fetching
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
        /// <returns>VoucherStatusInfo</returns>
        public VoucherStatusInfo GetSetVoucherInfo2(int sifraPreduzeca, int jezik_id, string voucher, VoucherStatusType? voucherStatus = null, string card = null, int? fk_oj = null, int? brojkase = null, int? fk_kasir = null, Guid? id_racuna = null, bool revertToActive = false)
        {
            // It matches GetSetVoucherInfo, with sifraPreduzeca and jezik_id prepended; the
            // nullable arguments are still forwarded without defaults.
            return this.CreateImplementation().GetSetVoucherInfo(sifraPreduzeca, jezik_id, voucher, voucherStatus, card, fk_oj, brojkase, fk_kasir, id_racuna, revertToActive);
        }

        /// <summary>
        /// Web method for setting transaction type and bought value and add points for loyalty card
        /// </summary>
        /// <param name="sifraPreduzeca">Sifra ustanove</param>
        /// <param name="jezik_id">Jezik ustanove</param>
        /// <param name="sto">SetTransactionOnLine objet with provided value for transaction</param>
        /// <returns>LoyaltyCardInfo</returns>
        public LoyaltyCardInfo SetTransaction2(int sifraPreduzeca, int jezik_id, SetTransactionOnLine sto)
        {
            // It matches SetTransaction, with the two leading ids routed to the three-argument
            // Implementation overload.
            return this.CreateImplementation().SetTransaction(sifraPreduzeca, jezik_id, sto);
        }
        
        /// <summary>
        /// General web method for changing cash repository
        /// </summary>
        /// <param name="sifraPreduzeca">Sifra ustanove</param>
        /// <param name="jezik_id">Jezik ustanove</param>
        /// <param name="sto">SetTransactionOnLineRetry Object containing neccessery data for storing in database</param>
        /// <returns>LoyaltyCardInfo</returns>
        public LoyaltyCardInfo SetTransactionRetry2(int sifraPreduzeca, int jezik_id, SetTransactionOnLineRetry sto)
        {
            // It matches SetTransactionRetry, with the company and language ids passed ahead of
            // the retry object.
            return this.CreateImplementation().SetTransactionRetry(sifraPreduzeca, jezik_id, sto);
        }

        /// <summary>
        /// Web method for voucher data filtering and fetching
        /// </summary>
        /// <param name="sifraPreduzeca">Sifra ustanove</param>
        /// <param name="jezik_id">Jezik ustanove</param>
        /// <param name="voucher">Id of Promotional Voucher</param>
        /// <param name="voucherStatus">Voucher status, recieving from calling any methods not effecting voucher status should be null</param>
        /// <param name="fk_oj">Id of Organisation Object</param>
        /// <param name="brojkase">Placement number</param>
        /// <param name="fk_kasir">Foreign Cashier key</param>
        /// <param name="revertToActive">Flag determines whether voucher status should be revert to active, calling function should retain False value unless they want to invalidate the voucher</param>
        /// <returns>VoucherStatusInfo</returns>
        public VoucherStatusInfo GetSetVoucherInfoLite2(int sifraPreduzeca, int jezik_id, string voucher, VoucherStatusType? voucherStatus = null, int? fk_oj = null, int? brojkase = null, int? fk_kasir = null, bool revertToActive = false)
        {
            // It matches GetSetVoucherInfoLite, with the two leading ids prepended; there is still
            // no card or receipt id.
            return this.CreateImplementation().GetSetVoucherInfoLite(sifraPreduzeca, jezik_id, voucher, voucherStatus, fk_oj, brojkase, fk_kasir, revertToActive);
        }

    }
}
