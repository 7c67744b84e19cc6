using System;
using System.Configuration;
using System.ServiceModel;
using Npgsql;

namespace Albeno.LoyaltyCard.Tests
{
    /// <summary>
    /// The service hosted on loopback as the tests call it, and the database rows they insert
    /// </summary>
    internal static class Hosted
    {
        /// <summary>Service reading the host's settings (this assembly's App.config)</summary>
        public static readonly ILoyaltyCardService Service = Open(new ServiceHost(typeof(LoyaltyCardService)), "web");

        /// <summary>Singleton service reading applicationContext.config</summary>
        public static readonly ILoyaltyCardService Context = Open(new ServiceHost(new LoyaltyCardService(false)), "context");

        private static ILoyaltyCardService Open(ServiceHost host, string path)
        {
            string address = "http://localhost:8081/" + path;
            host.Description.Behaviors.Find<ServiceBehaviorAttribute>().InstanceContextMode = InstanceContextMode.Single;
            host.AddServiceEndpoint(typeof(ILoyaltyCardService), new BasicHttpBinding(), address);
            host.Open();
            ILoyaltyCardService channel = new ChannelFactory<ILoyaltyCardService>(new BasicHttpBinding(), address).CreateChannel();
            ((IClientChannel)channel).Open();
            return channel;
        }

        /// <summary>Runs SQL with the values as parameters @p0, @p1, ... and returns the first value</summary>
        public static object Sql(string sql, params object[] values)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(ConfigurationManager.AppSettings["ConnectionString"]))
            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
            {
                connection.Open();
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
                }
                return command.ExecuteScalar();
            }
        }

        /// <summary>Inserts a card of 10 points with bar code "B" + its number, and returns its number</summary>
        public static string NewCard(int sifraPreduzeca, int? fk_orgjed = null)
        {
            string card = Guid.NewGuid().ToString("N");
            Sql("INSERT INTO card VALUES (@p0, @p1, @p2, 'Owner', 10, @p3)", sifraPreduzeca, card, "B" + card, fk_orgjed);
            return card;
        }
    }
}
