using System.Text.RegularExpressions;

namespace GARMEREL.Lib;

public class SOLRITRAConsSQLParser
{
    #region MÉTODOS PÚBLICOS ESTÁTICOS
    public static string GetConsSQLWithoutComments(string sql)
    {
        if (!string.IsNullOrEmpty(sql))
        {
            string consSQLSemComentario = RemoveComments(sql);
            return consSQLSemComentario;
        }

        return sql;
    }
    #endregion

    #region MÉTODOS PRIVADOS ESTÁTICOS
    private static string RemoveComments(string sql)
    {
        Regex regEx = new Regex("(--.*)|(((\\/\\*)+?[\\w\\W]+?(\\*\\/)+))");
        string normalizedStr = regEx.Replace(sql, " ");

        return normalizedStr;
    }
    #endregion
}
