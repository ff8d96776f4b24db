namespace GARMEREL.Lib.Data.ORM.Dapper.Internal
{
    /// <summary>
    /// Propriedade do DTO ligada a uma propriedade da entidade num <see cref="Mapper.MVVMPropertyMap"/>:
    /// o caminho da propriedade no DTO ("Endereco.Cidade") e o valor que ela assume quando o usuário não
    /// pode informá-la.
    /// </summary>
    public class MVVMPropertyMapInfo
    {
        public MVVMPropertyMapInfo(string path, object defaultValue)
        {
            Path = path;
            DefaultValue = defaultValue;
        }

        public string Path { get; private set; }
        public object DefaultValue { get; private set; }
    }
}
