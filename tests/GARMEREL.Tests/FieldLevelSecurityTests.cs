/*
 * Tests field-level security. CriaChecker builds a ClassMapper for Funcionario and maps Nome and
 * Salario as MVVMPropertyMap entries, each tied to the FuncionarioDto property of the same name
 * and to a PFUNC security column. It can first add a plain PropertyMap for Chapa, and it wraps the
 * mapper in a DefaultFieldLevelSecurityChecker. Restricao builds a rule for one PFUNC column. The
 * tests pass these rules to GetDeniedViewItems and CheckForInsert and check that only the matching
 * DTO property is reported or reset. They also check which property paths EnhanceWithRequestJson
 * records.
 */
using System.Linq;
using GARMEREL.Lib.Api;
using GARMEREL.Lib.Data.ORM.Dapper.Mapper;
using GARMEREL.Lib.Server.FieldLevelSecurity;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Segurança por campo da API: o campo que o perfil esconde ou bloqueia some da consulta e volta ao default na inclusão.
    /// </summary>
    public class FieldLevelSecurityTests
    {
        public class Funcionario
        {
            public string Chapa { get; set; }
            public string Nome { get; set; }
            public decimal Salario { get; set; }
        }

        public class FuncionarioDto : SOLRITRABaseDTO
        {
            public string Nome { get; set; }
            public decimal Salario { get; set; }
        }

        private static IFieldLevelSecurityChecker<FuncionarioDto> CriaChecker(bool comCampoSoDaEntidade = false)
        {
            var mapper = new ClassMapper<Funcionario>();
            // Campo só da entidade (sem DTO): mapeado como PropertyMap simples, antes dos campos do DTO
            if (comCampoSoDaEntidade)
                mapper.MappedProperties.Add(new PropertyMap(typeof(Funcionario).GetProperty("Chapa"), mapper, "PFUNC").Table("PFUNC").Column("CHAPA"));
            foreach (string nome in new[] { "Nome", "Salario" })
            {
                var map = new MVVMPropertyMap(typeof(Funcionario).GetProperty(nome), typeof(FuncionarioDto).GetProperty(nome), new[] { nome }, mapper, "PFUNC");
                // The security column is the upper-cased property name, so Salario is guarded by
                // PFUNC.SALARIO, which is the column the tests pass to Restricao.
                map.SecurityTable("PFUNC").SecurityColumn(nome.ToUpperInvariant());
                mapper.MappedProperties.Add(map);
            }
            return new DefaultFieldLevelSecurityChecker<FuncionarioDto>(mapper);
        }

        private static FieldLevelSecurityInfo Restricao(string coluna)
        {
            // Both flags are "F", so the rule hides the column from queries and also blocks
            // changes to it.
            return new FieldLevelSecurityInfo { TableName = "PFUNC", ColumnName = coluna, PodeConsultar = "F", PodeAlterar = "F" };
        }

        [Fact]
        public void CampoQueASegurancaEscondeSaiDaConsulta()
        {
            var negados = CriaChecker().GetDeniedViewItems(new[] { Restricao("SALARIO") }).ToList();

            Assert.Equal(new[] { "Salario" }, negados);
        }

        [Fact]
        public void PatchComObjetoAninhado_TodosOsCaminhosEnviados()
        {
            var dto = new FuncionarioDto();

            dto.EnhanceWithRequestJson("{\"Nome\":\"Ana\",\"Endereco\":{\"Rua\":\"A\",\"Numero\":1}}");

            // The nested object Endereco is reported as dotted paths to its leaves, after Nome and
            // in the order the JSON lists them. Endereco itself is not listed.
            Assert.Equal(new[] { "Nome", "Endereco.Rua", "Endereco.Numero" }, dto.PropertiesSentByTheUser);
        }

        [Fact]
        public void CampoBloqueadoVoltaAoDefaultNaInclusao()
        {
            var dto = new FuncionarioDto { Nome = "Ana", Salario = 5000m };

            CriaChecker().CheckForInsert(dto, new[] { Restricao("SALARIO") });

            // Salario falls back to decimal's default 0, while the unrestricted Nome keeps "Ana".
            Assert.Equal(0m, dto.Salario);
            Assert.Equal("Ana", dto.Nome);
        }

        [Fact]
        public void CampoSoDaEntidadeAntesNaoTiraASegurancaDosCamposSeguintes()
        {
            var checker = CriaChecker(comCampoSoDaEntidade: true);
            // CHAPA is restricted too, but Chapa exists only on the entity and has no DTO
            // property, so only Salario can be reported or reset.
            var restricoes = new[] { Restricao("CHAPA"), Restricao("SALARIO") };

            Assert.Equal(new[] { "Salario" }, checker.GetDeniedViewItems(restricoes).ToList());

            var dto = new FuncionarioDto { Nome = "Ana", Salario = 5000m };
            checker.CheckForInsert(dto, restricoes);
            Assert.Equal(0m, dto.Salario);
        }
    }
}
