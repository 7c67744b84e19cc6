/*
 * Runs card lookups end to end through Hosted, which supplies new cards, a service client and SQL
 * access. Each test makes its own card and checks the returned validity flag, owner, points and
 * message, covering search matching, unit limits, company and message language per entry point,
 * and logging of the caller.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using LoyaltyCardHelperUtil;
using log4net.Appender;
using log4net.Config;
using Xunit;

namespace Albeno.LoyaltyCard.Tests
{
    public class CardTests
    {
        [Fact]
        public void FindsCardByCardNoAndByBarCode()
        {
            // A card made with 2 is found with owner Owner and 10 points, and its bar code is the
            // card number prefixed with B.
            string card = Hosted.NewCard(2);
            LoyaltyCardInfo byCardNo = Hosted.Service.GetCardInfo("CardNo = '" + card + "'", null);
            Assert.True(byCardNo.IsValid);
            Assert.Equal("Owner", byCardNo.Owner);
            Assert.Equal(10m, byCardNo.Points);
            Assert.Null(byCardNo.Message);
            Assert.Equal(card, Hosted.Service.GetCardInfo("BarCode = 'B" + card + "'", null).CardNo);
        }

        [Fact]
        public void UnknownCardOrOtherConditionIsNotFound()
        {
            string card = Hosted.NewCard(2);
            // An unknown number, a condition on another column and a matching number with an extra
            // OR clause must all come back as not found.
            foreach (string search in new[] { "CardNo = 'none'", "Owner = 'Owner'", "CardNo = '" + card + "' OR 1 = 1" })
            {
                LoyaltyCardInfo info = Hosted.Service.GetCardInfo(search, null);
                Assert.False(info.IsValid);
                Assert.Equal("Card not found.", info.Message);
            }
        }

        [Fact]
        public void CardLimitedToAnotherUnitIsNotValidThere()
        {
            // A card made with 5 passes for unit 5 and when no unit is given, but unit 6 gets the
            // organisation unit message.
            string search = "CardNo = '" + Hosted.NewCard(2, 5) + "'";
            Assert.True(Hosted.Service.GetCardInfo(search, 5).IsValid);
            Assert.True(Hosted.Service.GetCardInfo(search, null).IsValid);
            LoyaltyCardInfo info = Hosted.Service.GetCardInfo(search, 6);
            Assert.False(info.IsValid);
            Assert.Equal("Card is not valid in this organisation unit.", info.Message);
        }

        [Fact]
        public void GetCardInfo2UsesGivenCompanyAndLanguage()
        {
            // A card made with 3 is seen by GetCardInfo2 with 3 and 1 but not by GetCardInfo, and
            // that call also returns translated message text.
            string search = "CardNo = '" + Hosted.NewCard(3) + "'";
            Assert.True(Hosted.Service.GetCardInfo2(3, 1, search, null).IsValid);
            Assert.False(Hosted.Service.GetCardInfo(search, null).IsValid);
            Assert.Equal("Kartica nije pronađena.", Hosted.Service.GetCardInfo2(3, 1, "CardNo = 'none'", null).Message);
        }

        [Fact]
        public void ServiceOutsideWebAppReadsApplicationContext()
        {
            // Hosted.Context sees cards made with 1 and answers in the same translated text, while
            // Hosted.Service does not find that card.
            string search = "CardNo = '" + Hosted.NewCard(1) + "'";
            Assert.True(Hosted.Context.GetCardInfo(search, null).IsValid);
            Assert.Equal("Kartica nije pronađena.", Hosted.Context.GetCardInfo("CardNo = 'none'", null).Message);
            Assert.False(Hosted.Service.GetCardInfo(search, null).IsValid);
        }

        [Fact]
        public void LogsOperationWithForwardedCallerAddress()
        {
            // BasicConfigurator attaches the memory appender to the root logger, so log events can
            // be read back after the call.
            MemoryAppender appender = new MemoryAppender();
            BasicConfigurator.Configure(appender);
            // The scope on the client channel lets the test put an X-Forwarded-For header on the
            // outgoing HTTP request, and the logged caller must be taken from it.
            using (new OperationContextScope((IContextChannel)Hosted.Service))
            {
                HttpRequestMessageProperty request = new HttpRequestMessageProperty();
                request.Headers["X-Forwarded-For"] = "desk-7";
                OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = request;
                Hosted.Service.GetCardInfo("CardNo = 'none'", null);
            }
            Assert.Contains(appender.GetEvents(), e => e.RenderedMessage == "GetCardInfo called by desk-7");
        }
    }
}
