using GARMEREL.Lib.Data.ORM.Dapper.Mapper;

namespace GARMEREL.Lib.Interfaces.ORM
{
    /// <summary>
    /// Coluna de ordenação usada no lugar de uma propriedade (IClassMapper.CustomOrderColumnsDictionary).
    /// <see cref="Desc"/> inverte o sentido pedido: com Desc = true, "campo" ordena decrescente e "-campo" crescente.
    /// </summary>
    public class OrderByProperty
    {
        public OrderByProperty(IPropertyMap propertyOrder, bool desc = false)
        {
            PropertyOrder = propertyOrder;
            Desc = desc;
        }

        public IPropertyMap PropertyOrder { get; private set; }
        public bool Desc { get; private set; }
    }
}
