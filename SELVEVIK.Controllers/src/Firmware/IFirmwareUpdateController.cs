/*
 * Declares firmware updating for a list of network configurations, with start, finish and failure
 * events plus a per-panel change event. Retrieving updateable panels is a void call, so its result
 * arrives through the UpdateablePanels event.
 */
using SELVEVIK.Models;
using System;
using System.Collections.Generic;

namespace SELVEVIK.Controllers.Firmware
{
    public interface IFirmwareUpdateController
    {
        event EventHandler UpdatingPanels;
        event EventHandler UpdatedPanels;
        event EventHandler<UpdatePanelsFailedEventArgs> UpdatePanelsFailed;

        event EventHandler<UpdatingPanelChangedEventArgs> UpdatingPanelChanged;

        event EventHandler<UpdateablePanelsEventArgs> UpdateablePanels;

        void UpdatePanels(List<NetworkConfiguration> configurations);
        void CancelUpdate(FirmwareUpdateStatus panel);

        void RetrieveUpdateablePanels();
    }
}
