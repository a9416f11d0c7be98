/*
 * Creates a configurator for one given network configuration.
 */
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Network.Http.Configure
{
    public interface IConfiguratorFactory
    {
        IConfigurator Create(NetworkConfiguration config);
    }
}
