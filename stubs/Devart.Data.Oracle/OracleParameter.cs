// Stand-in de Devart.Data.Oracle.OracleParameter (Devart dotConnect for Oracle): parâmetro com o tipo
// Oracle da Devart (OracleDbType), levado ao System.Data.OracleClient.OracleParameter na execução.
using System.Data;
using System.Data.Common;
using OracleClient = System.Data.OracleClient;

namespace Devart.Data.Oracle
{
    public class OracleParameter : DbParameter
    {
        private OracleDbType? _oracleDbType;
        private DbType _dbType = DbType.String;

        /// <summary>
        /// This stub has only the parameterless constructor, while Devart's OracleParameter also
        /// has constructors that take a parameter name with a value, or a name with an
        /// OracleDbType.
        /// </summary>
        public OracleParameter()
        {
            Direction = ParameterDirection.Input;
            SourceVersion = DataRowVersion.Current;
        }

        public OracleDbType OracleDbType
        {
            get { return _oracleDbType ?? OracleDbType.Long; }
            set { _oracleDbType = value; }
        }

        public override DbType DbType
        {
            get { return _dbType; }
            set { _dbType = value; _oracleDbType = null; }
        }

        public override void ResetDbType()
        {
            _dbType = DbType.String;
            _oracleDbType = null;
        }

        public override ParameterDirection Direction { get; set; }
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; }
        public override object Value { get; set; }

        /// <summary>
        /// Parâmetro equivalente do System.Data.OracleClient (nome sem o ':').
        /// </summary>
        internal OracleClient.OracleParameter ToOracleClient()
        {
            OracleClient.OracleParameter parameter = new OracleClient.OracleParameter();
            parameter.ParameterName = (ParameterName ?? string.Empty).TrimStart(':');
            if (_oracleDbType.HasValue)
            {
                switch (_oracleDbType.Value)
                {
                    case OracleDbType.Long:
                        parameter.OracleType = OracleClient.OracleType.Clob;
                        break;
                    case OracleDbType.Date:
                        parameter.OracleType = OracleClient.OracleType.DateTime;
                        break;
                    case OracleDbType.LongRaw:
                        parameter.OracleType = OracleClient.OracleType.Blob;
                        break;
                }
            }
            else
                parameter.DbType = _dbType;

            parameter.Direction = Direction;
            parameter.IsNullable = IsNullable;
            if (Size > 0 && !_oracleDbType.HasValue)
                parameter.Size = Size;
            parameter.SourceColumn = SourceColumn;
            parameter.SourceColumnNullMapping = SourceColumnNullMapping;
            parameter.SourceVersion = SourceVersion;
            parameter.Value = Value ?? System.DBNull.Value;
            return parameter;
        }
    }
}
