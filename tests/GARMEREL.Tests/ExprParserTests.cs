/*
 * Checks SOLRITRAExprParser by running expression text through Execute and converting the result
 * with ToDecimal, ToBool, ToInteger or ToString. Identifiers the parser does not know are resolved
 * by CustomFunction event handlers, which set e.Result to a value wrapped by ToParserValue. The
 * last test shows that a type error surfaces when the result is converted, not when Execute
 * returns.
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
        [Fact]
        public void Aritmetica_RespeitaPrecedencia()
        {
            // ^ antes de * / MOD, que vêm antes de + e -; "/" entre inteiros dá decimal
            Assert.Equal(14.5m, new SOLRITRAExprParser().Execute("2 + 3 * 2 ^ 2 - 10 / 4 + 7 MOD 4").ToDecimal());
        }

        [Fact]
        public void Comparacao_TipoComumDecimal()
        {
            // 10 / 4 is 2.5, so the comparison with 2.4 is true; integer division would give 2 and
            // make it false.
            Assert.True(new SOLRITRAExprParser().Execute("10 / 4 > 2.4").ToBool());
        }

        [Fact]
        public void FuncoesDeTexto_ConcatenadasComMais()
        {
            // TRIM then UPPER gives "ABC", and SUBSTRING with 0 and 3 gives "gar".
            Assert.Equal("ABC-gar", new SOLRITRAExprParser().Execute("UPPER(TRIM('  abc ')) + '-' + SUBSTRING('garmerel', 0, 3)").ToString());
        }

        [Fact]
        public void FuncaoDeData_SobreLiteralDeData()
        {
            // ADDDAYS accepts the date text as a date literal, and DAY of the result two days
            // later is 29.
            Assert.Equal(29, new SOLRITRAExprParser().Execute("DAY(ADDDAYS('2024-02-27 08:00', 2))").ToInteger());
        }

        [Fact]
        public void VariavelDeContexto_ResolvidaPeloEventoCustomFunction()
        {
            SOLRITRAExprParser parser = new SOLRITRAExprParser();
            parser.CustomFunction += (sender, e) =>
            {
                if (e.Identifier == "SALARIO")
                    e.Result = SOLRITRAExprParser.ToParserValue(1500.5m);
                else if (e.Identifier == "CONTEXTO")
                    e.Result = SOLRITRAExprParser.ToParserValue((object)new { Meses = 2 });
            };

            // SALARIO resolves to 1500.5, and CONTEXTO.Meses reads the Meses member of the wrapped
            // object, giving 1500.5 * 2 = 3001.
            Assert.Equal(3001m, parser.Execute("SALARIO * CONTEXTO.Meses").ToDecimal());
        }

        [Fact]
        public void Potencia_DeBaseNegativa()
        {
            // The base is built as 0 - 2 inside parentheses, so ^ applies to -2 and yields 4.
            Assert.Equal(4m, new SOLRITRAExprParser().Execute("(0 - 2) ^ 2").ToDecimal());
        }

        [Fact]
        public void DiaDaSemana_DomingoEhUm()
        {
            // 03/03/2024 foi um domingo
            Assert.Equal(1, new SOLRITRAExprParser().Execute("DAYOFWEEK('2024-03-03 08:00')").ToInteger());
        }

        [Fact]
        public void Prestacao_TipoZeroEhNoFimDoPeriodo()
        {
            // Como no Excel: PMT(10%; 2; 1000; 0; 0) = -576,19 (pagamento no fim do período)
            Assert.Equal(-576.19m, decimal.Round(new SOLRITRAExprParser().Execute("PMT(0.1, 2, 1000, 0, 0)").ToDecimal().Value, 2));
        }

        [Fact]
        public void VariavelDeContexto_InteiroAcimaDe16Bits()
        {
            SOLRITRAExprParser parser = new SOLRITRAExprParser();
            parser.CustomFunction += (sender, e) =>
            {
                if (e.Identifier == "CONTEXTO")
                    e.Result = SOLRITRAExprParser.ToParserValue((object)new { Dias = 40000 });
            };

            // 40000 is above the 16-bit maximum of 32767, and the sum 40001 shows the value is not
            // truncated.
            Assert.Equal(40001, parser.Execute("CONTEXTO.Dias + 1").ToInteger());
        }

        [Fact]
        public void OperadorNot_NegaAExpressaoLogica()
        {
            Assert.False(new SOLRITRAExprParser().Execute("NOT (1 < 2)").ToBool());
            Assert.True(new SOLRITRAExprParser().Execute("NOT FALSE").ToBool());
        }

        [Fact]
        public void TextoLidoComoDecimal()
        {
            Assert.Equal(42m, new SOLRITRAExprParser().Execute("'42'").ToDecimal());
            // IF returns the text '7', which still converts to 7.
            Assert.Equal(7m, new SOLRITRAExprParser().Execute("IF(1 < 2, '7', 'x')").ToDecimal());
        }

        [Fact]
        public void OperadorIncompativelComOTipo_LancaExcecaoDoParser()
        {
            // Execute returns without throwing, even though the subtraction mixes text and a
            // number.
            SOLRITRABaseExpression expr = new SOLRITRAExprParser().Execute("'abc' - 1");

            // The error is raised by ToString, which evaluates the expression, and it carries the
            // code IncompatibleOperator.
            SOLRITRAExprParserException ex = Assert.Throws<SOLRITRAExprParserException>(() => expr.ToString());
            Assert.Equal("IncompatibleOperator", ex.ErrorCode);
        }
    }
}
