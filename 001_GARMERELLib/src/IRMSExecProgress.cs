/*
 * A progress reporter contract: callers set MaxSteps and Steps, push updates through
 * UpdateProgress, and read Progress, which has no setter. The interface is IDisposable, so holders
 * should dispose it when done.
 */
namespace GARMEREL.Lib
{
    public interface IRMSExecProgress : System.IDisposable, IFactoryItem
    {
        int MaxSteps { get; set; }
        int Progress { get;}
        string ProgressMessage { get; set; }
        int Steps { get; set; }
        void UpdateProgress(int step, string progressMessage);
        bool ForceUpdateMessageStatus { get; set; }
    }
}
