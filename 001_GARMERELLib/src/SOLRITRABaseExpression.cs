using System;

namespace GARMEREL.Lib
{

    /// <summary>
    /// Classe base para criar um expressão para ser avaliado.
    /// </summary>
    public abstract class SOLRITRABaseExpression
    {
        #region Public methods

        /// <summary>
        /// Tipo do resultado da expressão.
        /// </summary>
        public abstract SOLRITRAExprType ExprType { get; }

        /// <summary>
        /// Valida os parâmetros usados pela expressão.
        /// </summary>
        /// <returns>Se a expressão está válida.</returns>
        public virtual bool TestParameters()
        {
            return true;
        }

        /// <summary>
        /// Verifica se a expressão pode ser lida como um tipo específico.
        /// </summary>
        /// <param name="exprType">Tipo para ser verificado.</param>
        /// <returns>Se a expressão pode ser lida como o tipo dado.</returns>
        public virtual bool CanReadAs(SOLRITRAExprType exprType)
        {
            return (ExprType == SOLRITRAExprType.Object || exprType == SOLRITRAExprType.Object) ? exprType.Equals(ExprType) : exprType <= ExprType;
        }

        /// <summary>
        /// Informa qual é o tipo esperado quando chamado o construtor desta classe.
        /// </summary>
        public virtual Type NativeType
        {
            get
            {
                switch (ExprType)
                {
                    case SOLRITRAExprType.String:
                        return typeof(string);
                    case SOLRITRAExprType.Decimal:
                        return typeof(decimal);
                    case SOLRITRAExprType.Integer:
                        return typeof(int);
                    case SOLRITRAExprType.Boolean:
                        return typeof(bool);
                    case SOLRITRAExprType.DateTime:
                        return typeof(DateTime);
                    default:
                        throw new SOLRITRAExprParserException(GARMEREL.Lib.Properties.Resources.SLibNaoEPossivelDescobrirOTipoPara, GetType().Name);
                }
            }
        }

        /// <summary>
        /// Informa o nome do tipo esperado quando chamado o construtor desta classe.
        /// </summary>
        public virtual string TypeName
        {
            get { return NativeType.Name; }
        }

        /// <summary>
        /// Obtém o valor da expressão.
        /// </summary>
        public object Value
        {
            get
            {
                try
                {
                    switch (ExprType)
                    {
                        case SOLRITRAExprType.Boolean:
                            return ToBool();
                        case SOLRITRAExprType.DateTime:
                            return ToDateTime();
                        case SOLRITRAExprType.Decimal:
                            return ToDecimal();
                        case SOLRITRAExprType.Integer:
                        case SOLRITRAExprType.Enum:
                            return ToInteger();
                        case SOLRITRAExprType.Object:
                            return ToObject();
                        default:
                            return ToString();
                    }
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Converte o valor para string de acordo com o tipo.
        /// </summary>
        /// <returns>O resultado da expressão convertido para string.</returns>
        public override string ToString()
        {
            switch (ExprType)
            {
                case SOLRITRAExprType.Object:
                    return Convert.ToString(ToObject());
                case SOLRITRAExprType.DateTime:
                    DateTime? dateTime = ToDateTime();
                    return dateTime.ToString();
                case SOLRITRAExprType.Decimal:
                    decimal? dec = ToDecimal();
                    return dec.ToString();
                case SOLRITRAExprType.Integer:
                    int? intValue = ToInteger();
                    return intValue.ToString();
                case SOLRITRAExprType.Enum:
                    return Enum.GetName(NativeType, ToInteger());
                case SOLRITRAExprType.Boolean:
                    bool? b = ToBool();
                    return b.ToString();
                default:
                    throw new SOLRITRAExprParserException(GARMEREL.Lib.Properties.Resources.SLibNaoEPossivelConverterOTipo0Para1, ExprType.ToString(), "string");
            }
        }

        /// <summary>
        /// Converte o valor de acordo com o tipo.
        /// </summary>
        /// <returns>O resultado da expressão convertido para decimal.</returns>
        public virtual decimal? ToDecimal()
        {
            switch (ExprType)
            {
                case SOLRITRAExprType.Object:
                    if (ToObject() != null)
                        return Convert.ToDecimal(Convert.ChangeType(ToObject(), typeof(decimal)));
                    return null;
                case SOLRITRAExprType.Integer:
                case SOLRITRAExprType.Decimal:
                    int? intValue = ToInteger();
                    return (intValue.HasValue ? (decimal?)intValue.Value : null);
                case SOLRITRAExprType.String:
                    string text = ToString();
                    return (text != null ? (decimal?)Convert.ToDecimal(text) : null);
                default:
                    throw new SOLRITRAExprParserException(GARMEREL.Lib.Properties.Resources.SLibNaoEPossivelConverterOTipo0Para1, ExprType.ToString(), "decimal");
            }
        }

        /// <summary>
        /// Converte o valor de acordo com o tipo.
        /// </summary>
        /// <returns>O resultado da expressão convertido para data/hora.</returns>
        public virtual DateTime? ToDateTime()
        {
            if (ExprType == SOLRITRAExprType.Object)
            {
                object value = ToObject();
                if (value != null)
                    return Convert.ToDateTime(Convert.ChangeType(value, typeof(DateTime)));
                else
                    return null;
            }
            else if (ExprType == SOLRITRAExprType.DateTime)
            {
                object value = ToString();
                if (value != null)
                    return Convert.ToDateTime(Convert.ChangeType(value, typeof(DateTime)));
                else
                    return null;
            }
            else
                throw new SOLRITRAExprParserException(GARMEREL.Lib.Properties.Resources.SLibNaoEPossivelConverterOTipo0Para1, ExprType.ToString(), "data/hora");
        }

        /// <summary>
        /// Converte o valor de acordo com o tipo.
        /// </summary>
        /// <returns>O resultado da expressão convertido para inteiro.</returns>
        public virtual int? ToInteger()
        {
            if (ExprType == SOLRITRAExprType.Object)
            {
                object value = ToObject();
                if (value != null)
                    return Convert.ToInt32(Convert.ChangeType(value, typeof(int)));
                else
                    return null;
            }
            else if (ExprType == SOLRITRAExprType.Boolean)
                return Convert.ToInt32(ToBool());
            else
                throw new SOLRITRAExprParserException(GARMEREL.Lib.Properties.Resources.SLibNaoEPossivelConverterOTipo0Para1, ExprType.ToString(), "inteiro");
        }

        /// <summary>
        /// Converte o valor de acordo com o tipo.
        /// </summary>
        /// <returns>O resultado da expressão convertido para lógico.</returns>
        public virtual bool? ToBool()
        {
            if (ExprType == SOLRITRAExprType.Object)
            {
                object value = ToObject();
                if (value != null)
                    return Convert.ToBoolean(Convert.ChangeType(value, typeof(bool)));
                else
                    return null;
            }
            else
                throw new SOLRITRAExprParserException(GARMEREL.Lib.Properties.Resources.SLibNaoEPossivelConverterOTipo0Para1, ExprType.ToString(), "lógico");
        }

        /// <summary>
        /// Converte o valor de acordo com o tipo.
        /// </summary>
        /// <returns>O resultado da expressão convertido para object.</returns>
        public virtual object ToObject()
        {
            switch (ExprType)
            {
                case SOLRITRAExprType.DateTime:
                    return ToDateTime();
                case SOLRITRAExprType.Decimal:
                    return ToDecimal();
                case SOLRITRAExprType.Integer:
                    return ToInteger();
                case SOLRITRAExprType.Enum:
                    return Enum.GetName(NativeType, ToInteger());
                case SOLRITRAExprType.Boolean:
                    return ToBool();
                case SOLRITRAExprType.String:
                    return ToString();
                default:
                    throw new SOLRITRAExprParserException(GARMEREL.Lib.Properties.Resources.SLibNaoEPossivelConverterOTipo0Para1, ExprType.ToString(), "string");
            }
        }

        #endregion
    }
}
