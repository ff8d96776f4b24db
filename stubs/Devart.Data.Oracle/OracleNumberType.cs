// Stand-in de Devart.Data.Oracle.OracleNumberType (Devart dotConnect for Oracle), que não tem pacote
// público: tipos numéricos do Oracle usados nos mapeamentos de NUMBER (OracleConnection.NumberMappings).
namespace Devart.Data.Oracle
{
    public enum OracleNumberType
    {
        Number,
        Integer
    }
}
