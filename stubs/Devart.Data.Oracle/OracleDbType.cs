// Stand-in de Devart.Data.Oracle.OracleDbType (Devart dotConnect for Oracle): os tipos que o DbServices
// atribui aos parâmetros (textos e binários longos, datas).
namespace Devart.Data.Oracle
{
    public enum OracleDbType
    {
        Long,
        Date,
        LongRaw
    }
}
