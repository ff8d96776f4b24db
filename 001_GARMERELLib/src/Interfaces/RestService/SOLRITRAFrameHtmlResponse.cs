using System;
using System.Data;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Interfaces.RestService
{
    /// <summary>
    /// Resposta do Frame/HTML5 cujos dados são um <see cref="DataSet"/> (serializada por <see cref="SOLRITRAFrameHtmlResponseJsonConverter"/>).
    /// </summary>
    [DataContract(Namespace = "http://www.valrelin.com/")]
    [Serializable]
    public class SOLRITRAFrameHtmlResponse : SOLRITRAFrameHtmlResponse<DataSet>
    {
    }
}
