/*
 * Drives voucher status changes through the service. It covers marking a voucher used, refusing
 * further use, reverting it to active, the short form without card and receipt, and the not-found
 * reply. Vouchers are inserted directly so each test starts from a fresh row.
 */
using System;
using LoyaltyCardHelperUtil;
using Xunit;

namespace Albeno.LoyaltyCard.Tests
{
    public class VoucherTests
    {
        [Fact]
        public void UsedVoucherIsRefusedUntilReverted()
        {
            string voucher = NewVoucher();
            Guid receipt = Guid.NewGuid();
            // Marking used returns the inserted value 25. Afterwards both another use and a plain
            // query with null status are refused, and the row keeps the receipt, card C1 and the
            // last number as fk_kasir.
            VoucherStatusInfo used = Hosted.Service.GetSetVoucherInfo(voucher, VoucherStatusType.Used, "C1", 1, 2, 3, receipt);
            Assert.True(used.IsValid);
            Assert.Equal(VoucherStatusType.Used, used.Status);
            Assert.Equal(25m, used.Value);
            foreach (VoucherStatusType? status in new VoucherStatusType?[] { VoucherStatusType.Used, null })
            {
                VoucherStatusInfo refused = Hosted.Service.GetSetVoucherInfo(voucher, status);
                Assert.False(refused.IsValid);
                Assert.Equal("Voucher already used.", refused.Message);
            }
            Assert.Equal(receipt, Hosted.Sql("SELECT id_racuna FROM voucher WHERE voucher = @p0 AND status = 'Used' AND cardno = 'C1' AND fk_kasir = 3", voucher));
            VoucherStatusInfo reverted = Hosted.Service.GetSetVoucherInfo(voucher, revertToActive: true);
            Assert.True(reverted.IsValid);
            Assert.Equal(VoucherStatusType.Active, reverted.Status);
            Assert.Equal("Active", Hosted.Sql("SELECT status FROM voucher WHERE voucher = @p0", voucher));
        }

        [Fact]
        public void LiteFormUsesVoucherWithoutCardAndReceipt()
        {
            string voucher = NewVoucher();
            // The last of the three numbers lands in fk_kasir, while cardno and id_racuna stay
            // null.
            Assert.True(Hosted.Service.GetSetVoucherInfoLite(voucher, VoucherStatusType.Used, 4, 5, 6).IsValid);
            Assert.Equal(1L, Hosted.Sql("SELECT count(*) FROM voucher WHERE voucher = @p0 AND status = 'Used' AND fk_kasir = 6 AND cardno IS NULL AND id_racuna IS NULL", voucher));
        }

        [Fact]
        public void UnknownVoucherIsNotFound()
        {
            // An unknown code gets the translated not-found text.
            VoucherStatusInfo info = Hosted.Service.GetSetVoucherInfo2(2, 1, "none", VoucherStatusType.Used);
            Assert.False(info.IsValid);
            Assert.Equal("Vaučer nije pronađen.", info.Message);
        }

        private static string NewVoucher()
        {
            // A hex GUID code keeps vouchers from different tests apart. The row gets company 2
            // and value 25.
            string voucher = Guid.NewGuid().ToString("N");
            Hosted.Sql("INSERT INTO voucher (sifrapreduzeca, voucher, value) VALUES (2, @p0, 25)", voucher);
            return voucher;
        }
    }
}
