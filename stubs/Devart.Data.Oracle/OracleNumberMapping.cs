// Stand-in de Devart.Data.Oracle.OracleNumberMapping (Devart dotConnect for Oracle): um mapeamento de
// NUMBER (tipo e faixa de precisão) para um tipo .NET.
using System;

namespace Devart.Data.Oracle
{
    public class OracleNumberMapping
    {
        public OracleNumberMapping(OracleNumberType numberType, int minPrecision, int maxPrecision, Type type)
        {
            NumberType = numberType;
            MinPrecision = minPrecision;
            MaxPrecision = maxPrecision;
            Type = type;
        }

        public OracleNumberType NumberType { get; private set; }
        public int MinPrecision { get; private set; }
        public int MaxPrecision { get; private set; }
        public Type Type { get; private set; }
    }
}
