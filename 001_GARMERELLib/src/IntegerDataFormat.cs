using System;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Formata um número inteiro; base dos formatos numéricos com casas decimais.
    /// </summary>
    public class IntegerDataFormat: SOLRITRADataFormat
    {
        /// <summary>
        /// Devolve a mascara de formatação.
        /// </summary>
        /// <returns></returns>
        protected override string GetFormat()
        {
            return "#,##0";
        }

        /// <summary>
        /// Tipo a ser validado.
        /// </summary>
        /// <returns></returns>
        protected override Type GetValidatingType()
        {
            return typeof(int);
        }

        /// <summary>
        /// Referência para a descrição do formato.
        /// </summary>
        /// <returns></returns>
        protected override string GetCaption()
        {
            return Properties.Resources.SLibCaptionInteiro;
        }

        /// <summary>
        /// Só aceita dígitos e o sinal no início.
        /// </summary>
        public override bool ValidateKeyPress(string value, ref char key, int position)
        {
             return SOLRITRAUtils.ValidateKeyPress(value, ref key, position, 0);
        }
    }
}
