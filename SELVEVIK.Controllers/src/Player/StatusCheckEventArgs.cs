/*
 * Event data that identifies a panel status check by a connection id and a numeric id.
 */
namespace SELVEVIK.Controllers.Player
{
    using System;

    public class StatusCheckEventArgs : EventArgs
    {
        public string ConnectionId { get; set; }
        public int Id { get; set; }
    }
}
