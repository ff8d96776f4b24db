namespace GARMEREL.Lib.Data.ORM.Dapper.Internal
{
    /// <summary>
    /// Destino de uma propriedade mapeada entre entidade e DTO (MVVMPropertyMap.PropertyMapInfos):
    /// o caminho da propriedade no DTO e o valor que ela assume quando o usuário não pode informá-la.
    /// </summary>
    public class MVVMPropertyMapInfo
    {
        public MVVMPropertyMapInfo()
        {
        }

        public MVVMPropertyMapInfo(string path, object defaultValue)
        {
            Path = path;
            DefaultValue = defaultValue;
        }

        /// <summary>
        /// Caminho da propriedade no DTO, com os nomes separados por ponto (ex.: "Endereco.Cidade").
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Valor padrão da propriedade no DTO.
        /// </summary>
        public object DefaultValue { get; set; }
    }
}
