/*
 * Sets up the web service. ConfigureServices registers the MVC controllers and binds the Printer,
 * CashDrawer and CustomerDisplay configuration sections to their options types. Configure then
 * routes requests to those controllers.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Ixrorio.HardwareLink.Configuration;

namespace Ixrorio.HardwareLink
{
    /// <summary>
    ///   Registers the controllers and binds the hardware configuration they read.
    /// </summary>
    public class Startup
    {
        private readonly IConfiguration _configuration;

        public Startup(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public void ConfigureServices(IServiceCollection services)
        {
            services.AddControllers();

            //Section names are the ones POST /config writes into appsettings.Hardware.json.
            services.Configure<PrinterConfiguration>(_configuration.GetSection("Printer"));
            services.Configure<CashDrawerConfiguration>(_configuration.GetSection("CashDrawer"));
            services.Configure<CustomerDisplayConfiguration>(_configuration.GetSection("CustomerDisplay"));
        }

        public void Configure(IApplicationBuilder app)
        {
            // UseRouting must run before UseEndpoints. Without it, UseEndpoints throws when the
            // app starts.
            app.UseRouting();
            app.UseEndpoints(endpoints => endpoints.MapControllers());
        }
    }
}
