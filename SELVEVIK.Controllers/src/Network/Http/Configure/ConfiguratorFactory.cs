/*
 * Creates a separate Configurator, with its own web client and Id, for every call.
 */
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Network.Http.Configure
{
    public class ConfiguratorFactory : IConfiguratorFactory
    {
        public IConfigurator Create(NetworkConfiguration config)
        {
            return new Configurator(config);
        }
    }
}
