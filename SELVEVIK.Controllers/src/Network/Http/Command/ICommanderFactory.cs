/*
 * Creates a commander for one given network configuration.
 */
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Network.Http.Command
{
    public interface ICommanderFactory
    {
        ICommander Create(NetworkConfiguration config);

    }
}
