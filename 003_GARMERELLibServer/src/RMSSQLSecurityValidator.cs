using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Server.FieldLevelSecurity;

namespace GARMEREL.Lib.Server
{
    public class RMSSQLSecurityValidator
    {
        public bool CheckFilter(object[] filter, IEnumerable<FieldLevelSecurityInfo> fieldsRestrictions)
        {
            if(filter == null || !filter.Any())
            {
                return true;
            }
            string whereClausule = RemoveSingleQuoteStrings(SOLRITRAConvert.ToString(filter[0]));
            DenySQLActions(whereClausule);

            if ((fieldsRestrictions == null) || (!fieldsRestrictions.Any()))
            {
                return true;
            }

            
            foreach (FieldLevelSecurityInfo restriction in fieldsRestrictions.Where(x=>x.PodeConsultar == "F"))
            {
                int indexOfRestriction = whereClausule.IndexOf(restriction.ColumnName, StringComparison.InvariantCultureIgnoreCase);

                bool ocurencyIsOk = true;
                if (indexOfRestriction != -1)
                {
                    ocurencyIsOk = CheckOcurrenceOfRestrictions(whereClausule,restriction);
                }
                if(!ocurencyIsOk)
                    throw new SOLRITRAFieldsSecurityException(Properties.Resources.SLibNotAllowedColumnAtFilter);
            }
            return true;
        }

        public bool CheckOrder(SOLRITRAApiQuery query, IEnumerable<FieldLevelSecurityInfo> fieldsRestrictions, DataTable TableView)
        {
            if (string.IsNullOrEmpty(query.Order))
            {
                return true;
            }
            var orderFields = query.GetOrderFields();

            foreach (DataColumn dataColumn in TableView.Columns)
            {
                var columnName = Convert.ToString(dataColumn.GetProps(ColProps.FieldName));

                foreach (string orderField in orderFields)
                {
                    if (orderField.TrimStart('-').Equals(columnName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        var originName = Convert.ToString(dataColumn.GetProps(ColProps.FieldSourceName));

                        if (fieldsRestrictions
                            .Where(x => x.PodeConsultar == "F").Any(x=>x.TableName + "." + x.ColumnName == originName))
                        {
                            throw new SOLRITRAFieldsSecurityException(Properties.Resources.SLibNotAllowedColumnAtOrder);
                        }
                    }

                }

            }
            return true;
        }

        private static void DenySQLActions(string sqlString)
        {
            /*
              Esse metodo tenta evitar que ocorram instruções que causem dano ao ambiente com SQL injection
             */


            // Essas instruções são do DDL, não seguram bem sem alteração porque podem conter espaço entre a palavra chave
            var DDL = @"\bCREATE\b|\bALTER\b|\bTRUNCATE\b|\bCOMMENT\b|\bRENAME\b|\bDROP\b";

            var DML = @"\bSELECT\b|\bINSERT\b|\bUPDATE\b|\bDELETE\b|\bCALL\b|\bEXPLAIN PLAN\b|\bFROM\b|\bLOCK TABLE\b";

            var DataControl = @"\bGRANT\b|\bREVOKE\b|\bDENY\b";

            var TransactionControl = @"\bCOMMIT\b|\bSAVEPOINT\b|\bROLLBACK\b|\bTRAN\b|\bTRANSACTION\b|\bBEGIN\b";

            // Normalmente essas palavras chaves são usadas para realizar alterações no ambiente.
            // Como esse js chega os dados pela URL, podem ser silcenciados espaços para tentar proobrigar algumas situções 
            // Como por exemplo o UNION, espaços digitados antes o depois da palavra podem ser ignorados e direcionado a execução de uma operação indevida.
            // foi verificado que o simples fato de denunciar o OR, causava diversos erros porque a palavra é usada dentro de outras, podendo atingir frases aleatórias.
            // Sendo assim, procure retirar algumas condições como o OR e o AND para não quebrar o js.
            var Administration =
                @"\bBREAK\b|\bCHECKPOINT\b|\bCURSOR\b|\bDBCC\b|\bEXECUTE\b|\bGO\b|\bOPENDATASOURCE\b|\bOPENQUERY\b|\bOPENROWSET\b|\bSHUTDOWN\b|\bWHILE\b|\bINTO\b|\bEXEC\b|\bUNION\b";

            var final = DDL + "|" + DML + "|" + DataControl + "|" + TransactionControl + "|" + Administration;

            var denySQL = new Regex(final, RegexOptions.Compiled | RegexOptions.IgnoreCase);

            if (denySQL.IsMatch(sqlString))
                throw new SOLRITRAValidateException(Properties.Resources.SLibDenySQLActions);
        }

        private static string RemoveSingleQuoteStrings(string clausula)
        {
            string patternSingleQuote = @"(')((?:\\\1|(?:(?!\1).))*)\1";

            var clean = SOLRITRAConvert.ToString(clausula);

            var cleanQuotes = Regex.Replace(clean, patternSingleQuote, string.Empty, RegexOptions.None);

            return cleanQuotes;
        }

        private bool CheckOcurrenceOfRestrictions(string filterWhereClause, FieldLevelSecurityInfo restriction)
        {
            string patternTableAndColumnRestriction = String.Format(@"\b\""?{0} *?\""?.?\""?{1}\""?\b|((^|[^.:$""])\""{1} *?\""|(^|[^.:$""])\b{1}\b)",
                                                                    restriction.TableName,
                                                                    restriction.ColumnName);

            return !Regex.IsMatch(filterWhereClause, patternTableAndColumnRestriction, RegexOptions.IgnoreCase);
        }
    }
}
