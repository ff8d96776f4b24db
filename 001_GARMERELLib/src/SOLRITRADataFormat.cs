using System;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Formato de dado de uma coluna (ColProps.DataFormat): máscara de edição, formato de exibição e validação.
    /// </summary>
    public abstract class SOLRITRADataFormat
    {
        #region Propriedades
        /// <summary>
        /// Máscara de edição (vazia quando o formato não usa máscara).
        /// </summary>
        public string Mask
        {
            get { return GetMask(); }
        }

        /// <summary>
        /// Formato de exibição (vazio quando o formato não usa).
        /// </summary>
        public string Format
        {
            get { return GetFormat(); }
        }
        #endregion

        #region Métodos para as classes filhas
        /// <summary>
        /// Devolve a máscara de edição.
        /// </summary>
        protected virtual string GetMask()
        {
            return "";
        }

        /// <summary>
        /// Devolve o formato de exibição.
        /// </summary>
        protected virtual string GetFormat()
        {
            return "";
        }

        /// <summary>
        /// Tipo a ser validado.
        /// </summary>
        protected virtual Type GetValidatingType()
        {
            return typeof(string);
        }

        /// <summary>
        /// Descrição do formato.
        /// </summary>
        protected abstract string GetCaption();

        /// <summary>
        /// Valida o texto digitado; por padrão, todo texto é válido.
        /// </summary>
        /// <param name="value">Texto a ser validado.</param>
        /// <param name="message">Texto com o erro.</param>
        /// <returns>Indica se o texto é válido.</returns>
        public virtual bool Validate(string value, out string message)
        {
            message = "";
            return true;
        }

        /// <summary>
        /// Valida a tecla digitada; por padrão, toda tecla é aceita.
        /// </summary>
        public virtual bool ValidateKeyPress(string value, ref char key, int position)
        {
            return true;
        }
        #endregion

        #region Fábrica
        /// <summary>
        /// Devolve o formato de um valor de ColProps.DataFormat: o tipo do formato ou uma instância dele.
        /// </summary>
        public static SOLRITRADataFormat GetDataFormat(object dataType)
        {
            SOLRITRADataFormat dataFormat = dataType as SOLRITRADataFormat;
            if (dataFormat != null)
                return dataFormat;

            Type type = dataType as Type;
            if (type == null || !typeof(SOLRITRADataFormat).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException(string.Format("{0} não é um formato de dado (SOLRITRADataFormat).", dataType), nameof(dataType));

            return (SOLRITRADataFormat)Activator.CreateInstance(type);
        }
        #endregion
    }
}
