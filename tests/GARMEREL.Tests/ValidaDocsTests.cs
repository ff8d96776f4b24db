/*
 * Checks the CPF and CNPJ check-digit routines in SOLRITRAValidaDocs against known valid and
 * invalid documents, including a null input and a value with the wrong digit count.
 */
using GARMEREL.Lib;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Dígitos verificadores de CPF e CNPJ (SOLRITRAValidaDocs, usada pelos formatos de dados).
    /// </summary>
    public class ValidaDocsTests
    {
        /// <summary>
        /// The third CPF case has only ten digits, so a short input must be rejected as well as a
        /// wrong check digit.
        /// </summary>
        [Theory]
        [InlineData("529.982.247-25", true)]
        [InlineData("529.982.247-24", false)]
        [InlineData("111.444.777-3", false)]
        [InlineData(null, false)]
        public void CPF_ConfereDigitosVerificadores(string cpf, bool valido)
        {
            Assert.Equal(valido, SOLRITRAValidaDocs.ValidaCPF(cpf));
        }

        /// <summary>
        /// The valid CNPJ case contains letters, so ValidaCNPJ must accept alphanumeric bases
        /// rather than digits only.
        /// </summary>
        [Theory]
        [InlineData("12ABC34501DE35", true)]
        [InlineData("11.222.333/0001-80", false)]
        public void CNPJ_ConfereDigitosVerificadores(string cnpj, bool valido)
        {
            Assert.Equal(valido, SOLRITRAValidaDocs.ValidaCNPJ(cnpj));
        }
    }
}
