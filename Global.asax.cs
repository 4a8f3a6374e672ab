/*
 * At application start, passes WebApiConfig.Register to the global Web API configuration.
 */
using System.Web;
using System.Web.Http;

namespace LMSBankApi
{
    public class WebApiApplication : HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(WebApiConfig.Register);
        }
    }
}
