/*
 * Checks that keys in the library's resources resolve to their texts, that a key with placeholders
 * formats with string.Format the way its callers use it, and that SOLRITRAEnum reads an enum
 * item's description from those same resources.
 */
using GARMEREL.Lib;
using GARMEREL.Lib.Properties;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Textos do Resources.resx da GARMEREL.Lib, embutido como "RM.Lib.Properties.Resources.resources".
    /// </summary>
    public class LibResourcesTests
    {
        [Fact]
        public void Chave_ResolveParaOTexto()
        {
            Assert.Equal("CPF inválido.", Resources.SLibValidCPFInvalido);
        }

        [Fact]
        public void Chave_ComMarcadores_FormataComoOChamador()
        {
            // Como em StatisticProvider: string.Format(Resources.SLibAColuna0NaoEUmaColunaValidaDaTabela1, name, tableName)
            Assert.Equal("A coluna 'SALARIO' não é uma coluna válida da tabela 'PFUNC'.",
                string.Format(Resources.SLibAColuna0NaoEUmaColunaValidaDaTabela1, "SALARIO", "PFUNC"));
        }

        [Fact]
        public void ItemDeEnumeracao_LeDescricaoDoRecursoDaLib()
        {
            // The expected value is the resource property itself, so the test only requires that
            // PRODUCTION's description comes from SLibEnvironmentBDProducao, whatever its text.
            Assert.Equal(Resources.SLibEnvironmentBDProducao, SOLRITRAEnum<SOLRITRAEnvironmentBDEnum>.Description(SOLRITRAEnvironmentBDEnum.PRODUCTION));
        }
    }
}
