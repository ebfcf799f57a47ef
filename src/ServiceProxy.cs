using System.Configuration;

namespace IXVEVO.EVTEDEX.EUS.Encryption.Installation.Wrapper
{
    /// <summary>
    /// Makes the proxies of the encryption server's web service.
    /// </summary>
    public static class ServiceProxy
    {
        /// <summary>
        /// A new proxy for the address of the McAfeeServiceUrl setting.
        /// </summary>
        public static McAfee.McAfeeService GetService()
        {
            McAfee.McAfeeService service = new McAfee.McAfeeService();
            service.Url = ConfigurationManager.AppSettings["McAfeeServiceUrl"];
            return service;
        }
    }
}
