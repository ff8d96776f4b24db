/*
 * Exception subtype carrying only a message; Application and ErrorCode stay null.
 */
using System.Windows.Forms;

namespace GARMEREL.Lib
{
    public class SOLRITRACustomInitException : SOLRITRAApplicationException
    {
        #region Constructors
        public SOLRITRACustomInitException(string message) : base(message) { }
        #endregion
    }
}
