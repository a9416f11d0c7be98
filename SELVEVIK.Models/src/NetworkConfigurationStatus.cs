/*
 * Names four states combining whether a panel is assigned to a network configuration and whether
 * it is reachable, each carrying Description text.
 */
using System.ComponentModel;

namespace SELVEVIK.Models
{
    public enum NetworkConfigurationStatus
    {
        [Description("Panel is reachable")]
        Online,

        [Description("Panel is assigned to this unreachable network configuration")]
        Offline,

        [Description("Panel is not assigned to this reachable network configuration")]
        UnassignedOnline,

        [Description("Panel is not assigned to this unreachable network configuration")]
        UnassignedOffline
    }
}
