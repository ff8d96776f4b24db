using System;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Formata um número com nove casas decimais.
    /// </summary>
    public class Float9DataFormat: IntegerDataFormat
    {
        /// <summary>
        /// Devolve a mascara de formatação.
        /// </summary>
        /// <returns></returns>
        protected override string GetFormat()
        {
            return "#,##0.000000000";
        }

        /// <summary>
        /// Tipo a ser validado.
        /// </summary>
        /// <returns></returns>
        protected override Type GetValidatingType()
        {
            return typeof(double);
        }

        /// <summary>
        /// Referência para a descrição do formato.
        /// </summary>
        /// <returns></returns>
        protected override string GetCaption()
        {
            return Properties.Resources.SLibCaptionNumerico9Casa;
        }

        /// <summary>
        /// Só aceita dígitos e mais um decimal e uma vírgula.
        /// </summary>
        public override bool ValidateKeyPress(string value, ref char key, int position)
        {
             return SOLRITRAUtils.ValidateKeyPress(value, ref key, position, 9);
        }
    }

    /// <summary>
    /// Formata um número com dez casas decimais.
    /// </summary>
    public class Float10DataFormat: IntegerDataFormat
    {
        /// <summary>
        /// Devolve a mascara de formatação.
        /// </summary>
        /// <returns></returns>
        protected override string GetFormat()
        {
            return "#,##0.0000000000";
        }

        /// <summary>
        /// Tipo a ser validado.
        /// </summary>
        /// <returns></returns>
        protected override Type GetValidatingType()
        {
            return typeof(double);
        }

        /// <summary>
        /// Referência para a descrição do formato.
        /// </summary>
        /// <returns></returns>
        protected override string GetCaption()
        {
            return Properties.Resources.SLibCaptionNumerico10Casa;
        }

        /// <summary>
        /// Só aceita dígitos e mais um decimal e uma vírgula.
        /// </summary>
        public override bool ValidateKeyPress(string value, ref char key, int position)
        {
             return SOLRITRAUtils.ValidateKeyPress(value, ref key, position, 10);
        }
    }
    
    /// <summary>
    /// Formata um campo como telefone.
    /// </summary>
    public class LocalPhoneDataFormat: SOLRITRADataFormat
    {
        /// <summary>
        /// Devolve a mascara de formatação.
        /// </summary>
        /// <returns>O texto de mascara.</returns>
        protected override string GetMask()
        {
            return @"9000\-0000";
        }

        /// <summary>
        /// Formato do texto de caption.
        /// </summary>
        /// <returns></returns>
        protected override string GetCaption()
        {
            return Properties.Resources.SLibCaptionTelefone;
        }
    }

    /// <summary>
    /// Formato de um campo com DDD.
    /// </summary>
    public class DDDPhoneDataFormat: SOLRITRADataFormat
    {
        /// <summary>
        /// Devolve a mascara de formatação.
        /// </summary>
        /// <returns>O texto de mascara.</returns>
        protected override string GetMask()
        {
            return @"\(99\) 9000\-0000";
        }

        /// <summary>
        /// Formato do texto de caption.
        /// </summary>
        /// <returns></returns>
        protected override string GetCaption()
        {
            return Properties.Resources.SLibCaptionTelefoneDDD;
        }
    }
    
    /// <summary>
    /// Formato de um campo CEP.
    /// </summary>
    public class CEPDataFormat: SOLRITRADataFormat
    {
        /// <summary>
        /// Devolve a mascara de formatação.
        /// </summary>
        /// <returns>O texto de mascara.</returns>
        protected override string GetMask()
        {
            return @"00000\-000";
        }

        /// <summary>
        /// Formato do texto de caption.
        /// </summary>
        /// <returns></returns>
        protected override string GetCaption()
        {
            return Properties.Resources.SLibCaptionCEP;
        }
    }

    /// <summary>
    /// Formato de CPF.
    /// </summary>
    public class CPFDataFormat: SOLRITRADataFormat
    {
        /// <summary>
        /// Máscara.
        /// </summary>
        /// <returns>Texto com a máscara.</returns>
        protected override string GetMask()
        {
            return @"000\.000\.000\-00";
        }

        /// <summary>
        /// Valida o documento.
        /// </summary>
        /// <param name="value">Texto a ser validado.</param>
        /// <param name="message">Texto com o erro.</param>
        /// <returns>Indica se o texto é válido.</returns>
        public override bool Validate(string value, out string message)
        {
            if(SOLRITRAValidaDocs.ValidaCPF(value))
            {
                message = "";
                return true;
            }
            
            message = Properties.Resources.SLibValidCPFInvalido;
            return false;
        }

        /// <summary>
        /// Formato do texto de caption.
        /// </summary>
        /// <returns></returns>
        protected override string GetCaption()
        {
            return Properties.Resources.SLibCaptionCPF;
        }
    }

    /// <summary>
    /// Formato de CNPJ
    /// </summary>
    public class CNPJDataFormat: SOLRITRADataFormat
    {
        /// <summary>
        /// Mascara.
        /// </summary>
        /// <returns>Texto com a máscara.</returns>
        protected override string GetMask()
        {
            return @"00\.000\.000\/0000\-00";
        }

        /// <summary>
        /// Valida o CNPJ.
        /// </summary>
        /// <param name="value">Documento.</param>
        /// <param name="message">Retorna o erro.</param>
        /// <returns>Indica se o documento é válido.</returns>
        public override bool Validate(string value, out string message)
        {
            if(SOLRITRAValidaDocs.ValidaCNPJ(value))
            {
                message = "";
                return true;
            }

            message = Properties.Resources.SLibValidCNPJInvalido;
            return false;
        }
        
        /// <summary>
        /// Formato do texto de caption.
        /// </summary>
        /// <returns></returns>
        protected override string GetCaption()
        {
            return Properties.Resources.SLibCaptionCNPJ;
        }
    }
}
