using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using GARMEREL.Lib.Interfaces;
using GARMEREL.Lib.Properties;
using Microsoft.OData.UriParser;
using Microsoft.OData.UriParser.Aggregation;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Classe que contém funções para geração de clausula where a partir de uma query odata.
    /// </summary>
    public abstract class BaseSOLRITRASyntacticTreeVisitor : ISyntacticTreeVisitor<string>
    {
        protected abstract string AddParameterValue(object value);

        /// <summary>
        /// Obtém a coluna do dataServer a partir de um campo informado no odata.
        /// </summary>
        /// <param name="propName">Nome do campo dado no odata.</param>
        /// <returns>Nome da coluna</returns>
        protected abstract string GetColumnName(string propName);

        protected abstract object CustomConvertQueryValue(string propertyName, object queryValue);

        /// <summary>
        /// Obtém o tipo que o campo deverá ser persistido.
        /// </summary>
        /// <param name="propertyName">Nome do campo que deverá ser pesquisado.</param>
        /// <returns>Tipo que deverá ser persistido.</returns>
        protected abstract Type GetPersistedType(string propertyName);

        /// <summary>
        /// Obtém o tipo que o campo foi definido na entidade.
        /// </summary>
        /// <param name="propertyName">Nome do campo que deverá ser pesquisado.</param>
        /// <returns>Tipo da propriedade na entidade.</returns>
        protected abstract Type GetViewType(string propertyName);

        /// <summary>
        /// Retorna provider de segurança de fields.
        /// </summary>
        protected abstract IRMSFieldSecurityProvider FieldSecurityProvider { get; }

        protected string GetFieldValue(string field, string operatorExpression, object value)
        {
            var sb = new StringBuilder();
            sb.Append(field);

            //Caso não seja informado valor, devemos confirgurar IS NULL ou IS NOT NULL
            if (value == null)
            {
                if (operatorExpression == "=")
                    sb.Append(" IS NULL ");
                else if (operatorExpression == "<>")
                    sb.Append(" IS NOT NULL ");
                else
                    throw new SOLRITRAValidateException(Resources.SLibAPioDataWhereNullValueComparisonValidation);
            }
            else
            {
                sb.Append(" " + operatorExpression + " ");
                sb.Append(AddParameterValue(value));
                
                if(operatorExpression == "<>")
                {
                    sb.Append(" OR " + field + " is null");
                }
            }

            return "(" + sb.ToString() + ")";
        }

        protected string BinaryOperatorTokenToString(BinaryOperatorKind operatorKind)
        {
            switch (operatorKind)
            {
                case BinaryOperatorKind.Add:
                case BinaryOperatorKind.Subtract:
                case BinaryOperatorKind.Multiply:
                case BinaryOperatorKind.Divide:
                case BinaryOperatorKind.Modulo:
                case BinaryOperatorKind.Has:
                    throw new SOLRITRAValidateException(String.Format(Resources.CommandNotImplemented, operatorKind.ToString()));

                case BinaryOperatorKind.Equal: return "=";
                case BinaryOperatorKind.NotEqual: return "<>";
                case BinaryOperatorKind.GreaterThan: return ">";
                case BinaryOperatorKind.GreaterThanOrEqual: return ">=";
                case BinaryOperatorKind.LessThan: return "<";
                case BinaryOperatorKind.LessThanOrEqual: return "<=";
                case BinaryOperatorKind.And: return "AND";
                case BinaryOperatorKind.Or: return "OR";

                default:
                    throw new SOLRITRAValidateException(String.Format(Resources.CommandNotImplemented, operatorKind.ToString()));
            }
        }

        /// <summary>
        /// Traduz o token indicado na consulta odata para uma clausula where sql
        /// </summary>
        public string TranslateToken(QueryToken node)
        {
            return node.Accept<string>(this);
        }

        /// <summary>
        /// Traduz o token de operação binária contido na consulta odata para uma clausula where sql
        /// </summary>
        /// <param name="tokenIn">Token a ser traduzido</param>
        /// <returns>Texto que representa o where sql</returns>
        public virtual string Visit(BinaryOperatorToken tokenIn)
        {
            // Operações binárias podem ser: A=B, A>B, A>=B, A<B, A<=B, A<>B, A and B, A or B, A+B, A-B, A*B, A/B e A%B

            string left = TranslateToken(tokenIn.Left);
            string operatorExpression = BinaryOperatorTokenToString(tokenIn.OperatorKind);
            string right = TranslateToken(tokenIn.Right);

            // Confere se o lado direito é um valor literal. Deverá ser usado nestes casos o valueConverter para conversão do valor em um valor com validade no dataserver
            if (tokenIn.Right.Kind == QueryTokenKind.Literal)
            {
                object convertedValue = CustomConvertQueryValue(left, right);
                if ((tokenIn.Left.Kind == QueryTokenKind.EndPath)|| (tokenIn.Left.Kind == QueryTokenKind.DottedIdentifier))
                    left = GetColumnName(left);
                else if (tokenIn.Left.Kind == QueryTokenKind.Literal && ((LiteralToken)tokenIn.Left).Value != null)
                    left = AddParameterValue(((LiteralToken)tokenIn.Left).Value);

                // Caso o parametro recebido seja uma collection, realiza um OR para cada valor da collection.
                var values = convertedValue as IEnumerable<object>;
                if (values != null)
                {
                    var sbValues = new StringBuilder();
                    foreach (var value in values)
                    {
                        if (sbValues.Length > 0)
                        {
                            if (operatorExpression == "<>")
                                sbValues.Append(" AND ");
                            else
                                sbValues.Append(" OR ");
                        }
                        sbValues.Append(GetFieldValue(left, operatorExpression, value));

                        
                    }
                    return "(" + sbValues.ToString() + ")";
                }
                else
                {
                    return GetFieldValue(left, operatorExpression, convertedValue);

                }
            }
            else
            {
                // Caso não seja um valor literal, obtém o nome do campo
                if ((tokenIn.Left.Kind == QueryTokenKind.EndPath)|| (tokenIn.Left.Kind == QueryTokenKind.DottedIdentifier))
                    left = GetColumnName(left);
                else if (tokenIn.Left.Kind == QueryTokenKind.Literal)
                {
                    // Valor literal no lado esquerdo é enviado como parâmetro
                    var leftValue = ((LiteralToken)tokenIn.Left).Value;
                    if (leftValue != null)
                        left = AddParameterValue(leftValue);
                }

                //caso o lado direito seja um campo, então obtém tambem o nome da coluna.
                if ((tokenIn.Right.Kind == QueryTokenKind.EndPath)||(tokenIn.Right.Kind == QueryTokenKind.DottedIdentifier))
                    right = GetColumnName(right);

                return String.Format("({0}) {1} ({2})", left, operatorExpression, right);
            }
        }

        #region VisitInToken(InToken tokenIn)
        /// <summary>
        /// Este método é utilizado para a criação da clause Where.
        /// </summary>
        /// <param name="tokenIn">
        /// Token que deverá ser transformado.
        /// </param>
        /// <returns>
        /// String com a clause "in" para pesquisa.
        /// </returns>
        public virtual string Visit(InToken tokenIn)
        {
            string left = this.TranslateToken(tokenIn.Left);
            string right = this.TranslateToken(tokenIn.Right);
            right = right.Replace("(", "");
            right = right.Replace(")", "");
            string[] lstValues = right.Split(',');
            var sbValues = new StringBuilder();
            var sbNullValues = new StringBuilder();
            var columnName = GetColumnName(left);
            foreach (var valueIn in lstValues)
            {
                var converted = CustomConvertQueryValue(left, valueIn.Trim());
                var values = converted as IEnumerable<object>;
                if (values != null)
                {
                    foreach (var value in values)
                    {
                        if (sbValues.Length > 0 && value != null)
                            sbValues.Append(",");

                        if (value != null)
                            sbValues.Append(AddParameterValue(value));
                        else
                            sbNullValues.Append(String.Format(" OR {0} IS NULL", columnName));
                    }

                }
                else
                {
                    if (sbValues.Length > 0)
                        sbValues.Append(",");

                    sbValues.Append(AddParameterValue(converted));
                }
            }
            return String.Format("{0} in ({1}) {2}", columnName, sbValues.ToString(), sbNullValues.ToString());
        }
        #endregion

        /// <summary>
        /// Traduz o token de operação de função básica contida na consulta odata para uma clausula where sql.
        /// Funções aceitas no dataserver: contains, startswith e endswith
        /// </summary>
        /// <param name="tokenIn">Token a ser traduzido</param>
        /// <returns>Texto que representa o where sql</returns>
        public virtual string Visit(FunctionCallToken tokenIn)
        {
            if (tokenIn.Name.Equals("contains", StringComparison.InvariantCultureIgnoreCase))
                return CreateLikeClause(tokenIn, "%{0}%");
            else if (tokenIn.Name.Equals("endswith", StringComparison.InvariantCultureIgnoreCase))
                return CreateLikeClause(tokenIn, "%{0}");
            else if (tokenIn.Name.Equals("startswith", StringComparison.InvariantCultureIgnoreCase))
                return CreateLikeClause(tokenIn, "{0}%");
            else
                throw new NotImplementedException(tokenIn.Name);
        }

        /// <summary>
        /// Processamento comum para criar uma instrução LIKE SQL.
        /// </summary>
        private string CreateLikeClause(FunctionCallToken tokenIn, String format)
        {
            var argumentTokens = tokenIn.Arguments.ToArray();
            var tokenProperty = argumentTokens[0].ValueToken;
            var tokenValue = argumentTokens[1].ValueToken as LiteralToken;

            var nameProperty = TranslateToken(tokenProperty);

            if ((tokenProperty.Kind != QueryTokenKind.EndPath)&&(tokenProperty.Kind != QueryTokenKind.DottedIdentifier))
                throw new SOLRITRAValidateException(String.Format(Resources.SLibAPioDataWhereLikeParameterValidation, tokenIn.Name, nameProperty));

            if ((tokenValue == null) || !(tokenValue.Value is string))
            {
                throw new SOLRITRAValidateException(String.Format(Resources.SLibAPioDataWhereLikeStringValidation, tokenIn.Name));
            }

            // Verifica se a propriedade que é persindida é ou não do tipo string 
            Type tPropertyPersity = SOLRITRAReflectionUtils.GetGenericType(GetPersistedType(nameProperty));
            if (tPropertyPersity != null && tPropertyPersity != typeof(string))
            {
                throw new SOLRITRAValidateException(String.Format(Resources.SLibAPioDataWhereLikePersistedTypeValidation, tokenIn.Name, nameProperty));
            }

            // Verifica se a propriedade da versão da view é ou não do tipo string 
            Type tPropertyView = SOLRITRAReflectionUtils.GetGenericType(GetViewType(nameProperty));
            if (tPropertyView != null && tPropertyView != typeof(string))
            {
                throw new SOLRITRAValidateException(String.Format(Resources.SLibAPioDataWhereLikeParameterValidation, tokenIn.Name, nameProperty));
            }

            // Obtém o nome da coluna que deverá ser comparada com o LIKE
            return GetFieldValue(GetColumnName(nameProperty), "LIKE", String.Format(format, tokenValue.Value));
        }

        /// <summary>
        /// Traduz o token de valor literal contido na consulta odata para uma clausula where sql
        /// </summary>
        /// <param name="tokenIn">Token a ser traduzido</param>
        /// <returns>Texto que representa o where sql</returns>
        public virtual string Visit(LiteralToken tokenIn)
        {
            if(tokenIn.Value == null)
                return null;
            else
                return Convert.ToString(tokenIn.Value);
        }

        /// <summary>
        /// Traduz o token de valor de campo propriedade contido na consulta odata para uma clausula where sql
        /// </summary>
        /// <param name="tokenIn">Token a ser traduzido</param>
        /// <returns>Texto que representa o where sql</returns>
        public virtual string Visit(EndPathToken tokenIn)
        {
            return tokenIn.Identifier;

        }

        public virtual string Visit(UnaryOperatorToken tokenIn)
        {
            string operatorKind = null;
            if (tokenIn.OperatorKind == UnaryOperatorKind.Negate)
                operatorKind = "-";

            if (tokenIn.OperatorKind == UnaryOperatorKind.Not)
                operatorKind = "not";

            var literalOperand = tokenIn.Operand as LiteralToken;
            return String.Format("{0} ({1})", operatorKind, (literalOperand != null && literalOperand.Value != null) ? AddParameterValue(literalOperand.Value) : TranslateToken(tokenIn.Operand));
        }

        // Não utilizado nem Implmentado       
        public virtual string Visit(AllToken tokenIn)
        {
           throw new NotImplementedException();
        }
        // Não utilizado nem Implmentado
        public virtual string Visit(AnyToken tokenIn)
        {
            throw new NotImplementedException();

        }
        public virtual string Visit(DottedIdentifierToken tokenIn)
        {
            throw new NotImplementedException();
        }
        public virtual string Visit(ExpandToken tokenIn)
        {
            throw new NotImplementedException();

        }
        public virtual string Visit(ExpandTermToken tokenIn)
        {
            throw new NotImplementedException();

        }
        public virtual string Visit(LambdaToken tokenIn)
        {
            throw new NotImplementedException();
        }
        public virtual string Visit(InnerPathToken tokenIn)
        {
            throw new NotImplementedException();

        }
        public virtual string Visit(OrderByToken tokenIn)
        {
            throw new NotImplementedException();
        }
        public virtual string Visit(CustomQueryOptionToken tokenIn)
        {
            throw new NotImplementedException();



        }
        public virtual string Visit(RangeVariableToken tokenIn)
        {
            throw new NotImplementedException();

        }

        public virtual string Visit(SelectToken tokenIn)
        {           
            throw new NotImplementedException(); 
        }

        public virtual string Visit(StarToken tokenIn)
        {            
            throw new NotImplementedException();            
        }

        public virtual string Visit(FunctionParameterToken tokenIn)
        {
            throw new NotImplementedException();
        }

        public virtual string Visit(AggregateToken tokenIn)
        {
            throw new NotImplementedException();
        }

        public virtual string Visit(AggregateExpressionToken tokenIn)
        {
            throw new NotImplementedException();
        }

        public virtual string Visit(EntitySetAggregateToken tokenIn)
        {
            throw new NotImplementedException();
        }

        public virtual string Visit(GroupByToken tokenIn)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Converte uma query de consulta no formato odata ($filter) 
        /// para uma clausula where sql compatível com o data server
        /// </summary>
        /// <param name="oDataFilterQuery">Query a ser convertida</param>
        /// <returns>Where sql compatível com o data server (RM.Lib.Business.Data)</returns>
        public string ParseOdataFilterToSQLWhereClause(string oDataFilterQuery)
        {
            QueryToken data = null;
            const int limitDefault = 10000;
            string whereClause;
            try
            {
                //// Deve ser usado um parser para a query para que o runtime de odata possa converter uma consulta informada
                //// como string em uma estrutura utilizável
                var parser = new UriQueryExpressionParser(limitDefault);

                //// //Faz o parser do filtro informado retornando uma estrutura utilizável para geração da consulta
                data = parser.ParseFilter(oDataFilterQuery);
            }
            catch (Exception e)
            {
                throw new SOLRITRAValidateException(String.Format(Resources.sLibParseoDataFilterError, e.Message), e);
            }

            whereClause = TranslateToken(data);

            return whereClause;
        }

        /// <summary>
        /// Não utilizado; retorna string vazia.
        /// </summary>      
        public string Visit(CountSegmentToken tokenIn)
        {
            return string.Empty;
        }

        public string Visit(SelectTermToken tokenIn)
        {
            return string.Empty;
        }
    }
}
