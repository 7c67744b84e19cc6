/*
 * Checks that posted transactions change a card's points and are written to card_transaction, that
 * a repeated retry is stored once, and that nothing is stored when the card can't be used.
 * Hosted.Sql reads stored values back as scalars, with counts compared as long.
 */
using System;
using LoyaltyCardHelperUtil;
using Xunit;

namespace Albeno.LoyaltyCard.Tests
{
    public class TransactionTests
    {
        [Fact]
        public void PurchaseThenReturnChangeBalanceAndAreStored()
        {
            string card = Hosted.NewCard(2);
            // From 10 points, a purchase of 100 gives 60 (50 earned). The return of 40 leaves 40
            // (20 taken back), so the stored rows sum to 50 minus 20, which is 30.
            LoyaltyCardInfo bought = Hosted.Service.SetTransaction(new SetTransactionOnLine { CardNo = card, Amount = 100, fk_oj = 1 });
            Assert.True(bought.IsValid);
            Assert.Equal(60m, bought.Points);
            Assert.Equal(40m, Hosted.Service.SetTransaction(new SetTransactionOnLine { CardNo = card, TransactionType = TransactionType.Return, Amount = 40 }).Points);
            Assert.Equal(40m, Hosted.Sql("SELECT points FROM card WHERE cardno = @p0", card));
            Assert.Equal(30m, Hosted.Sql("SELECT sum(points) FROM card_transaction WHERE cardno = @p0", card));
        }

        [Fact]
        public void RetrySentTwiceIsStoredOnce()
        {
            string card = Hosted.NewCard(3);
            // Both calls send the same id_racuna, so the second returns the unchanged 15 with a
            // notice, and one row exists with the sent TransactionDate.
            SetTransactionOnLineRetry sale = new SetTransactionOnLineRetry { CardNo = card, Amount = 10, id_racuna = Guid.NewGuid(), TransactionDate = new DateTime(2026, 12, 1, 10, 0, 0) };
            Assert.Equal(15m, Hosted.Service.SetTransactionRetry2(3, 2, sale).Points);
            LoyaltyCardInfo again = Hosted.Service.SetTransactionRetry2(3, 2, sale);
            Assert.Equal(15m, again.Points);
            Assert.Equal("Transaction already recorded.", again.Message);
            Assert.Equal(sale.TransactionDate, Hosted.Sql("SELECT transactiondate FROM card_transaction WHERE cardno = @p0", card));
            Assert.Equal(1L, Hosted.Sql("SELECT count(*) FROM card_transaction WHERE cardno = @p0", card));
        }

        [Fact]
        public void CardNotFoundOrNotValidThereStoresNothing()
        {
            string limited = Hosted.NewCard(2, 5);
            // Neither an unknown number nor a card restricted away from unit 6 may record
            // anything, and the restricted card keeps its 10 points.
            foreach (string card in new[] { "none-" + limited, limited })
            {
                LoyaltyCardInfo info = Hosted.Service.SetTransaction(new SetTransactionOnLine { CardNo = card, Amount = 10, fk_oj = 6 });
                Assert.False(info.IsValid);
                Assert.NotNull(info.Message);
                Assert.Equal(0L, Hosted.Sql("SELECT count(*) FROM card_transaction WHERE cardno = @p0", card));
            }
            Assert.Equal(10m, Hosted.Sql("SELECT points FROM card WHERE cardno = @p0", limited));
        }
    }
}
