/*
 * Runs SOLRITRAExprParser.Execute on literal expressions and converts the result with ToDecimal,
 * ToBool, ToString or ToInteger. The tests cover arithmetic, comparison, text and date functions,
 * identifiers resolved through the CustomFunction event, and a type error that surfaces only when
 * the result is read.
 */
using GARMEREL.Lib;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Avaliador de expressões (SOLRITRAExprParser): precedência, comparação, funções, variáveis de contexto e erro de tipo.
    /// </summary>
    public class ExprParserTests
    {
        /// <summary>
        /// Trace: 2^2 = 4, 3×4 = 12, 10/4 = 2.5 and 7 MOD 4 = 3, so 2 + 12 − 2.5 + 3 = 14.5.
        /// </summary>
        [Fact]
        public void Aritmetica_RespeitaPrecedencia()
        {
            // ^ antes de * / MOD, que vêm antes de + e -; "/" entre inteiros dá decimal
            Assert.Equal(14.5m, new SOLRITRAExprParser().Execute("2 + 3 * 2 ^ 2 - 10 / 4 + 7 MOD 4").ToDecimal());
        }

        [Fact]
        public void Comparacao_TipoComumDecimal()
        {
            // 10/4 is 2.5, so the result is true. Integer truncation would give 2, and then the
            // comparison would be false.
            Assert.True(new SOLRITRAExprParser().Execute("10 / 4 > 2.4").ToBool());
        }

        [Fact]
        public void FuncoesDeTexto_ConcatenadasComMais()
        {
            // TRIM strips both ends, giving "abc". SUBSTRING('garmerel', 0, 3) gives "gar", so its
            // start index is zero-based.
            Assert.Equal("ABC-gar", new SOLRITRAExprParser().Execute("UPPER(TRIM('  abc ')) + '-' + SUBSTRING('garmerel', 0, 3)").ToString());
        }

        [Fact]
        public void FuncaoDeData_SobreLiteralDeData()
        {
            // 27 Feb 2024 plus 2 days is 29 Feb, since 2024 is a leap year. The time part does not
            // change the day.
            Assert.Equal(29, new SOLRITRAExprParser().Execute("DAY(ADDDAYS('2024-02-27 08:00', 2))").ToInteger());
        }

        [Fact]
        public void VariavelDeContexto_ResolvidaPeloEventoCustomFunction()
        {
            SOLRITRAExprParser parser = new SOLRITRAExprParser();
            // Names the parser does not know reach this handler, which sets e.Result.
            // "CONTEXTO.Meses" then reads the Meses property of the returned object: 1500.5 × 2 =
            // 3001.
            parser.CustomFunction += (sender, e) =>
            {
                if (e.Identifier == "SALARIO")
                    e.Result = SOLRITRAExprParser.ToParserValue(1500.5m);
                else if (e.Identifier == "CONTEXTO")
                    e.Result = SOLRITRAExprParser.ToParserValue((object)new { Meses = 2 });
            };

            Assert.Equal(3001m, parser.Execute("SALARIO * CONTEXTO.Meses").ToDecimal());
        }

        [Fact]
        public void OperadorIncompativelComOTipo_LancaExcecaoDoParser()
        {
            // Execute itself does not throw on "'abc' - 1". The error appears only when the value
            // is read through ToString.
            SOLRITRABaseExpression expr = new SOLRITRAExprParser().Execute("'abc' - 1");

            SOLRITRAExprParserException ex = Assert.Throws<SOLRITRAExprParserException>(() => expr.ToString());
            Assert.Equal("IncompatibleOperator", ex.ErrorCode);
        }
    }
}
