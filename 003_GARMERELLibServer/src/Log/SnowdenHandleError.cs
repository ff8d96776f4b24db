/*
 * Holds an error payload: identifier, code, short message and detailed message.
 */
namespace GARMEREL.Lib.Server.Log
{
    public class SnowdenHandleError
    {
        public System.Guid guid { get; set; }
        public string code { get; set; }
        public string message { get; set; }
        public string detailedMessage { get; set; }
    }
}
