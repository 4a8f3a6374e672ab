/*
 * Sets up Web API at startup. Attribute routes are mapped before the api/{controller}/{id}
 * convention, whose id is optional. The JSON formatter is also registered for text/html requests.
 */
using System.Net.Http.Headers;
using System.Web.Http;

namespace LMSBankApi
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.MapHttpAttributeRoutes();

            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

            config.Formatters.JsonFormatter.SupportedMediaTypes.Add(new MediaTypeHeaderValue("text/html"));
        }
    }
}
