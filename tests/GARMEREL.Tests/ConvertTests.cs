/*
 * Exercises SOLRITRAConvert's fallback rules, the attribute lookup of SOLRITRAReflectionUtils and
 * the grouping extensions, each with small fixed inputs. The conversion tests pass a default, and
 * that default must come back whenever the input is null, DBNull or text that does not convert.
 * ChangeType and ToEnum are fetched with GetMethod by name and closed with MakeGenericMethod, the
 * same way the ORM reaches them. The private Situacao enum is both the ToEnum target and the
 * source of the fields whose attribute is read.
 */
using System;
using System.Linq;
using System.Reflection;
using GARMEREL.Lib;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Regras de conversão de SOLRITRAConvert, busca de atributos de SOLRITRAReflectionUtils e divisão de listas em grupos
    /// (SOLRITRALinqExtensions).
    /// </summary>
    public class ConvertTests
    {
        /// <summary>
        /// Ativo carries an item attribute with code "A" and Inativo carries none, so GetAtrribute
        /// gets one hit and one miss.
        /// </summary>
        private enum Situacao
        {
            [SOLRITRAEnumItem("A")] Ativo,
            Inativo
        }

        [Fact]
        public void NuloOuDBNull_RetornaValorPadrao()
        {
            Assert.Equal(-1, SOLRITRAConvert.ToInt32(DBNull.Value, -1));
            Assert.Equal("F", SOLRITRAConvert.ToString(null, "F"));
            // Without a default argument, DBNull becomes the empty string rather than null.
            Assert.Equal("", SOLRITRAConvert.ToString(DBNull.Value));
            Assert.Null(SOLRITRAConvert.ToNullableInt32(DBNull.Value));
        }

        [Fact]
        public void TextoNaoConversivel_RetornaValorPadrao()
        {
            Assert.Equal(7, SOLRITRAConvert.ToInt32("abc", 7));
            Assert.Null(SOLRITRAConvert.ToNullableInt32("abc"));
            // Unrecognized text keeps the default true; the next test lists the codes that are
            // accepted.
            Assert.True(SOLRITRAConvert.ToBoolean("talvez", true));
        }

        [Fact]
        public void Booleano_AceitaCodigosDoBanco()
        {
            foreach (string verdadeiro in new[] { "T", "S", "1", "true" })
                Assert.True(SOLRITRAConvert.ToBoolean(verdadeiro, false), verdadeiro);
            foreach (string falso in new[] { "F", "N", "0", "false" })
                Assert.False(SOLRITRAConvert.ToBoolean(falso, true), falso);
            // A numeric short 1 is also read as true, so the input need not be text.
            Assert.True(SOLRITRAConvert.ToBoolean((short)1));
        }

        [Fact]
        public void ChangeTypeEToEnum_ObtidosPorReflexaoComoNoORM()
        {
            // PropertyMap.ParseToPersistedType usa GetMethod(nome): não podem ter sobrecarga
            MethodInfo changeType = typeof(SOLRITRAConvert).GetMethod(nameof(SOLRITRAConvert.ChangeType)).MakeGenericMethod(typeof(decimal));
            MethodInfo toEnum = typeof(SOLRITRAConvert).GetMethod(nameof(SOLRITRAConvert.ToEnum)).MakeGenericMethod(typeof(Situacao));

            // The trailing false is the second argument ChangeType takes. "1.5" yields 1.5M, and
            // the unconvertible "x" yields decimal's default 0M instead of throwing.
            Assert.Equal(1.5M, changeType.Invoke(null, new object[] { "1.5", false }));
            Assert.Equal(0M, changeType.Invoke(null, new object[] { "x", false }));
            // Lowercase "inativo" still maps to Situacao.Inativo, so the name match ignores case.
            Assert.Equal(Situacao.Inativo, toEnum.Invoke(null, new object[] { "inativo" }));
        }

        [Fact]
        public void GetAtrribute_EncontraAtributoDoItemDeEnumeracao()
        {
            FieldInfo ativo = typeof(Situacao).GetField(nameof(Situacao.Ativo));
            FieldInfo inativo = typeof(Situacao).GetField(nameof(Situacao.Inativo));

            Assert.Equal("A", SOLRITRAReflectionUtils.GetAtrribute<SOLRITRAEnumItemAttribute>(ativo).Code);
            Assert.Null(SOLRITRAReflectionUtils.GetAtrribute<SOLRITRAEnumItemAttribute>(inativo));
        }

        [Fact]
        public void Split_DivideNoNumeroDeGruposPedido()
        {
            // Ten numbers go into three groups. Only the group count is checked, plus that the
            // groups together hold each number exactly once; group sizes are not checked.
            var grupos = Enumerable.Range(1, 10).Split(3).ToList();
            Assert.Equal(3, grupos.Count);
            Assert.Equal(Enumerable.Range(1, 10), grupos.SelectMany(g => g).OrderBy(n => n));

            // SplitSorted also takes a key selector. For five unsorted items, only the count of
            // two groups is asserted.
            Assert.Equal(2, new[] { 5, 3, 1, 4, 2 }.SplitSorted(2, n => n).Count());
        }
    }
}
