/*
 * One controller-table row: which server owns a notify executor and when it last polled.
 */
using System;

namespace GARMEREL.Lib.Server.NotifyServer.Domain
{
    public class ControllerEntity
    {
        public string NotifyServerName { get; set; }
        public string ExecutorName { get; set; }
        public string ServerName { get; set; }
        public DateTime LastPoolDate { get; set; }
    }
}
