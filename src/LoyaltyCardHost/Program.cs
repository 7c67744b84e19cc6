using System;
using System.ServiceModel;
using System.Threading;
using Albeno.LoyaltyCard;
using log4net.Config;

namespace LoyaltyCardHost
{
    /// <summary>
    /// Console host of the loyalty card service, configured by its App.config
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Opens the service and serves until the process is stopped
        /// </summary>
        public static void Main()
        {
            BasicConfigurator.Configure();
            ServiceHost host = new ServiceHost(typeof(LoyaltyCardService));
            host.Open();
            Console.WriteLine("Serving " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
