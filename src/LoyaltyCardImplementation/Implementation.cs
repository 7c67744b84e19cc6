using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using LoyaltyCardHelperUtil;
using log4net;
using Npgsql;

namespace LoyaltyCardImplementation
{
    /// <summary>
    /// Loyalty card operations of the service, on the database named by the settings
    /// </summary>
    public class Implementation
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(Implementation));

        /// <summary>Card search condition: "CardNo = 'xxxxxxxxx'" or "BarCode = 'xxxxxxxxx'"</summary>
        private static readonly Regex SearchCard = new Regex(@"^\s*(CardNo|BarCode)\s*=\s*'([^']*)'\s*$", RegexOptions.IgnoreCase);

        /// <summary>applicationContext.config in the application's folder, read once like the host's own settings</summary>
        private static readonly Lazy<Configuration> ApplicationContextFile = new Lazy<Configuration>(() => ConfigurationManager.OpenMappedExeConfiguration(
            new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "applicationContext.config") }, ConfigurationUserLevel.None));

        private readonly string clientAddress;

        /// <summary>Settings of applicationContext.config; null when the host's own are read</summary>
        private readonly Configuration applicationContext;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="isWebApp">True: read the host's settings; false: those of applicationContext.config</param>
        /// <param name="clientAddress">Caller's address, for the log</param>
        public Implementation(bool isWebApp, string clientAddress)
        {
            this.clientAddress = clientAddress;
            if (!isWebApp)
            {
                this.applicationContext = ApplicationContextFile.Value;
            }
        }

        private int SifraPreduzeca => int.Parse(this.Setting("SifraPreduzeca"));

        private int JezikId => int.Parse(this.Setting("JezikId"));

        /// <summary>
        /// Card information for the company and language of the settings
        /// </summary>
        public LoyaltyCardInfo GetCardInfo(string searchCard, int fk_orgjed)
        {
            return this.GetCardInfo(this.SifraPreduzeca, this.JezikId, searchCard, fk_orgjed);
        }

        /// <summary>
        /// Card information; not valid when not found or limited to another organisation unit than fk_orgjed (0: any)
        /// </summary>
        public LoyaltyCardInfo GetCardInfo(int sifraPreduzeca, int jezik_id, string searchCard, int fk_orgjed)
        {
            this.WriteLog();
            Match match = SearchCard.Match(searchCard ?? string.Empty);
            using (NpgsqlConnection connection = this.Open())
            {
                return FindCard(connection, sifraPreduzeca, jezik_id, match.Success ? match.Groups[1].Value : null, match.Groups[2].Value, fk_orgjed);
            }
        }

        /// <summary>
        /// Reports or sets a voucher for the company and language of the settings
        /// </summary>
        public VoucherStatusInfo GetSetVoucherInfo(string voucher, VoucherStatusType? voucherStatus, string card, int? fk_oj, int? brojkase, int? fk_kasir, Guid? id_racuna, bool revertToActive)
        {
            return this.GetSetVoucherInfo(this.SifraPreduzeca, this.JezikId, voucher, voucherStatus, card, fk_oj, brojkase, fk_kasir, id_racuna, revertToActive);
        }

        /// <summary>
        /// Reports a voucher, or sets its status (Active on revertToActive) with who changed it; a Used one is not Used again
        /// </summary>
        public VoucherStatusInfo GetSetVoucherInfo(int sifraPreduzeca, int jezik_id, string voucher, VoucherStatusType? voucherStatus, string card, int? fk_oj, int? brojkase, int? fk_kasir, Guid? id_racuna, bool revertToActive)
        {
            this.WriteLog();
            return this.Voucher(sifraPreduzeca, jezik_id, voucher, voucherStatus, card, fk_oj, brojkase, fk_kasir, id_racuna, revertToActive);
        }

        /// <summary>
        /// Reports or sets a voucher without card and receipt, for the company and language of the settings
        /// </summary>
        public VoucherStatusInfo GetSetVoucherInfoLite(string voucher, VoucherStatusType? voucherStatus, int? fk_oj, int? brojkase, int? fk_kasir, bool revertToActive)
        {
            return this.GetSetVoucherInfoLite(this.SifraPreduzeca, this.JezikId, voucher, voucherStatus, fk_oj, brojkase, fk_kasir, revertToActive);
        }

        /// <summary>
        /// Reports or sets a voucher as GetSetVoucherInfo does, without card and receipt
        /// </summary>
        public VoucherStatusInfo GetSetVoucherInfoLite(int sifraPreduzeca, int jezik_id, string voucher, VoucherStatusType? voucherStatus, int? fk_oj, int? brojkase, int? fk_kasir, bool revertToActive)
        {
            this.WriteLog();
            return this.Voucher(sifraPreduzeca, jezik_id, voucher, voucherStatus, null, fk_oj, brojkase, fk_kasir, null, revertToActive);
        }

        /// <summary>
        /// Records a sale for the company and language of the settings
        /// </summary>
        public LoyaltyCardInfo SetTransaction(SetTransactionOnLine sto)
        {
            return this.SetTransaction(this.SifraPreduzeca, this.JezikId, sto);
        }

        /// <summary>
        /// Records a sale dated now and adds its points to the card (takes them off for a return)
        /// </summary>
        public LoyaltyCardInfo SetTransaction(int sifraPreduzeca, int jezik_id, SetTransactionOnLine sto)
        {
            this.WriteLog();
            return this.Store(sifraPreduzeca, jezik_id, sto, null);
        }

        /// <summary>
        /// Records a sale the cash desk kept in its cache, for the company and language of the settings
        /// </summary>
        public LoyaltyCardInfo SetTransactionRetry(SetTransactionOnLineRetry sto)
        {
            return this.SetTransactionRetry(this.SifraPreduzeca, this.JezikId, sto);
        }

        /// <summary>
        /// Records a sale dated TransactionDate, unless its receipt and type are recorded already
        /// </summary>
        public LoyaltyCardInfo SetTransactionRetry(int sifraPreduzeca, int jezik_id, SetTransactionOnLineRetry sto)
        {
            this.WriteLog();
            return this.Store(sifraPreduzeca, jezik_id, sto, sto.TransactionDate);
        }

        /// <summary>
        /// Stores a sale on a valid card and returns the card with its new balance; a retry (with its date) is stored once
        /// </summary>
        private LoyaltyCardInfo Store(int sifraPreduzeca, int jezik_id, SetTransactionOnLine sto, DateTime? retryDate)
        {
            using (NpgsqlConnection connection = this.Open())
            {
                LoyaltyCardInfo info = FindCard(connection, sifraPreduzeca, jezik_id, "cardno", sto.CardNo, sto.fk_oj ?? 0);
                if (!info.IsValid)
                {
                    return info;
                }
                string type = sto.TransactionType.ToString();
                if (retryDate != null && Command(connection, "SELECT 1 FROM card_transaction WHERE sifrapreduzeca = @p0 AND id_racuna = @p1 AND transactiontype = @p2", sifraPreduzeca, sto.id_racuna, type).ExecuteScalar() != null)
                {
                    info.Message = GetMessage(connection, jezik_id, "TransactionRecorded");
                    return info;
                }
                decimal points = sto.Amount * decimal.Parse(this.Setting("PointsRate"), CultureInfo.InvariantCulture) * (sto.TransactionType == TransactionType.Return ? -1 : 1);
                info.Points = (decimal)Command(
                    connection,
                    "WITH t AS (INSERT INTO card_transaction (sifrapreduzeca, cardno, transactiontype, amount, points, fk_oj, brojkase, fk_kasir, id_racuna, transactiondate) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)) "
                    + "UPDATE card SET points = points + @p4 WHERE sifrapreduzeca = @p0 AND cardno = @p1 RETURNING points",
                    sifraPreduzeca, info.CardNo, type, sto.Amount, points, sto.fk_oj, sto.brojkase, sto.fk_kasir, sto.id_racuna, retryDate ?? DateTime.Now).ExecuteScalar();
                return info;
            }
        }

        /// <summary>
        /// Voucher info after setting its status (Active on revertToActive; neither: only report) with who changed it
        /// </summary>
        private VoucherStatusInfo Voucher(int sifraPreduzeca, int jezik_id, string voucher, VoucherStatusType? voucherStatus, string card, int? fk_oj, int? brojkase, int? fk_kasir, Guid? id_racuna, bool revertToActive)
        {
            VoucherStatusType? status = revertToActive ? VoucherStatusType.Active : voucherStatus;
            VoucherStatusInfo info = new VoucherStatusInfo { Voucher = voucher };
            using (NpgsqlConnection connection = this.Open())
            {
                using (NpgsqlDataReader reader = Command(connection, "SELECT status, value FROM voucher WHERE sifrapreduzeca = @p0 AND voucher = @p1", sifraPreduzeca, voucher).ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        reader.Close();
                        info.Message = GetMessage(connection, jezik_id, "VoucherNotFound");
                        return info;
                    }
                    info.Status = (VoucherStatusType)Enum.Parse(typeof(VoucherStatusType), reader.GetString(0));
                    info.Value = reader.GetDecimal(1);
                }
                if (status != null && !(status == VoucherStatusType.Used && info.Status == VoucherStatusType.Used))
                {
                    Command(
                        connection,
                        "UPDATE voucher SET status = @p2, cardno = @p3, fk_oj = @p4, brojkase = @p5, fk_kasir = @p6, id_racuna = @p7, changed = now() WHERE sifrapreduzeca = @p0 AND voucher = @p1",
                        sifraPreduzeca, voucher, status.ToString(), card, fk_oj, brojkase, fk_kasir, id_racuna).ExecuteNonQuery();
                    info.Status = status.Value;
                    info.IsValid = true;
                }
                else
                {
                    info.IsValid = info.Status == VoucherStatusType.Active;
                    info.Message = info.IsValid ? null : GetMessage(connection, jezik_id, "VoucherUsed");
                }
                return info;
            }
        }

        /// <summary>
        /// Card whose column (CardNo or BarCode; null: none) holds value, valid in organisation unit fk_orgjed
        /// </summary>
        private static LoyaltyCardInfo FindCard(NpgsqlConnection connection, int sifraPreduzeca, int jezik_id, string column, string value, int fk_orgjed)
        {
            LoyaltyCardInfo info = new LoyaltyCardInfo();
            string message = "CardNotFound";
            if (column != null)
            {
                using (NpgsqlDataReader reader = Command(connection, "SELECT cardno, barcode, owner, points, fk_orgjed FROM card WHERE sifrapreduzeca = @p0 AND " + column + " = @p1", sifraPreduzeca, value).ExecuteReader())
                {
                    if (reader.Read())
                    {
                        info.CardNo = reader.GetString(0);
                        info.BarCode = reader[1] as string;
                        info.Owner = reader[2] as string;
                        info.Points = reader.GetDecimal(3);
                        info.IsValid = fk_orgjed == 0 || reader.IsDBNull(4) || reader.GetInt32(4) == fk_orgjed;
                        message = "CardNotValidHere";
                    }
                }
            }
            info.Message = info.IsValid ? null : GetMessage(connection, jezik_id, message);
            return info;
        }

        /// <summary>Text of a message code in the language jezik_id</summary>
        private static string GetMessage(NpgsqlConnection connection, int jezik_id, string code)
        {
            return (string)Command(connection, "SELECT text FROM message WHERE jezik_id = @p0 AND code = @p1", jezik_id, code).ExecuteScalar();
        }

        /// <summary>Command taking the values as parameters @p0, @p1, ...</summary>
        private static NpgsqlCommand Command(NpgsqlConnection connection, string sql, params object[] values)
        {
            NpgsqlCommand command = new NpgsqlCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
            }
            return command;
        }

        private NpgsqlConnection Open()
        {
            NpgsqlConnection connection = new NpgsqlConnection(this.Setting("ConnectionString"));
            connection.Open();
            return connection;
        }

        private string Setting(string key)
        {
            return this.applicationContext == null ? ConfigurationManager.AppSettings[key] : this.applicationContext.AppSettings.Settings[key].Value;
        }

        private void WriteLog([CallerMemberName] string operation = null)
        {
            Log.InfoFormat("{0} called by {1}", operation, this.clientAddress);
        }
    }
}
