/*
 * Names the single trace-log target of the Windows Forms MDI area, read as entry 0 of group 1.
 */
using GARMEREL.Lib.Monitoring.Tracklog;

namespace GARMEREL.Lib.TargetLog
{
    public class Winforms : ModuleBase
    {
        public Winforms()
        {
        }

        public static class Mdi
        {
            private static readonly Target features = ModuleBase.Storage<Winforms>(1u);
            public static readonly Target Traducao = features[0];
        }
    }
}
