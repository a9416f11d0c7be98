/*
 * Builds a new Commander for each network configuration it is given.
 */
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Network.Http.Command
{
    public class CommanderFactory : ICommanderFactory
    {
        public ICommander Create(NetworkConfiguration config)
        {
            return new Commander(config);
        }
    }
}
