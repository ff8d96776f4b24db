// Stand-in de Devart.Data.Oracle.OracleNumberMappingCollection (Devart dotConnect for Oracle): os
// mapeamentos de NUMBER para tipos .NET registrados na conexão.
using System;
using System.Collections.Generic;

namespace Devart.Data.Oracle
{
    /// <summary>
    /// Mapeamentos de NUMBER para tipos .NET (OracleConnection.NumberMappings).
    /// </summary>
    public class OracleNumberMappingCollection : List<OracleNumberMapping>
    {
        public void Add(OracleNumberType numberType, int precision, Type type)
        {
            Add(new OracleNumberMapping(numberType, precision, precision, type));
        }

        public void Add(OracleNumberType numberType, int minPrecision, int maxPrecision, Type type)
        {
            Add(new OracleNumberMapping(numberType, minPrecision, maxPrecision, type));
        }
    }
}
