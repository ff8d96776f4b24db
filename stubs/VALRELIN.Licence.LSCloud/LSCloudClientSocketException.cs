// Stand-in de VALRELIN.Licence.LSCloud.LSCloudClientSocketException (cliente do License Server do fabricante):
// falha de comunicação com o License Server.
using System;

namespace VALRELIN.Licence.LSCloud
{
    [Serializable]
    public class LSCloudClientSocketException : Exception
    {
        public LSCloudClientSocketException(string message) : base(message) { }
    }
}
