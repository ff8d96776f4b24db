/*
 * Pairs an executor instance with the server class name it is registered under.
 */
namespace GARMEREL.Lib.Server
{
    public class ServerExecutorInfo
    {
        public string ServerClassName { get; set; }
        public object ExecutorInstance { get; set; }
    }
}
