/*
 * Names this library's trace-log targets, grouped by area in nested static classes. Each group
 * loads one set of targets from ModuleBase.Storage with its own group number, 1 to 5, and exposes
 * each entry as a named field by its index. The pairing of names with indexes and group numbers is
 * the contract: reordering or renumbering changes which entry each name reads.
 */
using GARMEREL.Lib.Monitoring.Tracklog;

namespace GARMEREL.Lib.TargetLog
{
    public class RmLib : ModuleBase
    {
        public RmLib()
        {
        }

        public static class NotifyServer
        {
            /// <summary>
            /// Static field initializers run in textual order, so features must stay above the
            /// fields that index it; moved below them, it would still be null when they read from
            /// it.
            /// </summary>
            private static readonly Target features = ModuleBase.Storage<RmLib>(1u);
            public static readonly Target NotifyServerAffinityController = features[0];
            public static readonly Target NotifyServerRepository = features[1];
            public static readonly Target NotifyServerExecution = features[2];
            public static readonly Target HotReloadStart = features[3];
            public static readonly Target HotReloadStop = features[4];
            public static readonly Target HotReloadForceStop = features[5];
            public static readonly Target HotReloadCheck = features[6];
        }

        public static class Api
        {
            private static readonly Target features = ModuleBase.Storage<RmLib>(2u);
            public static readonly Target ExecuteCustom = features[0];
        }

        public static class Lib
        {
            private static readonly Target features = ModuleBase.Storage<RmLib>(3u);
            public static readonly Target ServerLog = features[0];
            public static readonly Target Host = features[1];
            public static readonly Target Autoinc = features[2];
            /// <summary>
            /// Inside Lib, this field's name hides the sibling class RmLib.NotifyServer.
            /// </summary>
            public static readonly Target NotifyServer = features[3];
            public static readonly Target CacheService = features[4];
            public static readonly Target DataProps = features[5];
        }

        public static class LicenseServer
        {
            private static readonly Target features = ModuleBase.Storage<RmLib>(4u);
            public static readonly Target Renew = features[0];
            public static readonly Target Others = features[1];
            public static readonly Target Instance = features[2];
        }

        public static class Chat
        {
            private static readonly Target features = ModuleBase.Storage<RmLib>(5u);
            public static readonly Target ChatServer = features[0];
            public static readonly Target ChatExecutor = features[1];
        }
    }
}
