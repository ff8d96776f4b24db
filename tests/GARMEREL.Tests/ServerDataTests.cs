/*
 * Checks ORM model equality and the explicit class mapper with the MySQL dialect, without touching
 * a database. EntidadeFakeMapper maps a table with an identity key, a renamed column and a
 * lookup-only property. The tests then read the quoted column lists and filtered property names
 * the mapper produces.
 */
using System;
using System.Linq;
using GARMEREL.Lib.Data.ORM.Dapper.Mapper;
using GARMEREL.Lib.Data.ORM.SQL;
using GARMEREL.Lib.GModulo;
using GARMEREL.Lib.Server.NotifyServer.Infra;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Base dos modelos do ORM (SOLRITRABaseORMDataModel) e mapeamento explícito de entidades (ClassMapper).
    /// </summary>
    public class ServerDataTests
    {
        /// <summary>
        /// Entidade com uma propriedade de LookupView, que não entra no SELECT padrão.
        /// </summary>
        public class EntidadeFake
        {
            public int Id { get; set; }
            public string Nome { get; set; }
            public string DescricaoLookup { get; set; }
        }

        public class EntidadeFakeMapper : ClassMapper<EntidadeFake>
        {
            public EntidadeFakeMapper()
            {
                Table("GFAKE");
                Map(x => x.Id).Key(KeyType.Identity);
                Map(x => x.Nome).Column("NOME");
                // Lookup keeps this property out of SelectColumnNames, but the lookupView filter
                // lists it.
                Map(x => x.DescricaoLookup).Lookup();
            }
        }

        [Fact]
        public void ModeloOrm_IgualPorValor()
        {
            var modulo = new GMODULO { Classname = "RM.Glb", Active = 1, Loadorder = 2, Reccreatedon = new DateTime(2024, 1, 2) };
            var mesmo = new GMODULO { Classname = "RM.Glb", Active = 1, Loadorder = 2, Reccreatedon = new DateTime(2024, 1, 2) };
            var outro = new GMODULO { Classname = "RM.Glb", Active = 1, Loadorder = 3, Reccreatedon = new DateTime(2024, 1, 2) };

            // Two GMODULO instances with the same field values are equal and share a hash code.
            // Changing only Loadorder breaks equality, and Equals(null) is false.
            Assert.Equal(modulo, mesmo);
            Assert.Equal(modulo.GetHashCode(), mesmo.GetHashCode());
            Assert.NotEqual(modulo, outro);
            Assert.False(modulo.Equals(null));
        }

        [Fact]
        public void ClassMapper_PropriedadesHerdamATabelaDaEntidade()
        {
            var dialeto = new MySqlDialect();
            var mapper = ControllerClassMapper.Default;

            Assert.Equal("`GNOTIFYSERVEREXECUTION`", mapper.FromClause(dialeto));
            Assert.Equal(new[] { "NotifyServerName", "ExecutorName" },
                mapper.Properties.Where(p => p.KeyType == KeyType.Explicit).Select(p => p.Name).ToArray());
            // The property match ignores case: "servername" resolves to ServerName and comes back
            // table-qualified and backtick-quoted. An unmapped name gives null.
            Assert.Equal("`GNOTIFYSERVEREXECUTION`.`ServerName`", mapper.GetColumnName("servername", dialeto));
            Assert.Null(mapper.GetColumnName("NaoMapeada", dialeto));
        }

        [Fact]
        public void ClassMapper_SelectSeparaLookupView()
        {
            var dialeto = new MySqlDialect();
            var mapper = new EntidadeFakeMapper();

            // A column whose name differs from its property is aliased back with AS, while Id
            // keeps its property name as the column.
            Assert.Equal(new[] { "`GFAKE`.`Id`", "`GFAKE`.`NOME` AS `Nome`" }, mapper.SelectColumnNames(dialeto).ToArray());
            Assert.Equal(new[] { "DescricaoLookup" }, mapper.SelectPropertiesNames(null, FilteredFlags.lookupView).ToArray());
            // With a name list, matching ignores case, so "nome" finds Nome. The lookup property
            // is left out under notIgnored.
            Assert.Equal(new[] { "Nome" }, mapper.SelectPropertiesNames(new[] { "nome", "DescricaoLookup" }, FilteredFlags.notIgnored).ToArray());
            // Mapping an already mapped property a second time throws ArgumentException.
            Assert.Throws<ArgumentException>(() => mapper.Map(x => x.Nome));
        }
    }
}
