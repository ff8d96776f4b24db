using System;

namespace GARMEREL.Lib
{

    /// <summary>
    /// Indica que para esta entidade, não será criado o arquvo xml no broker sem efeito
    /// Deve ser utilizado comteplados os seguinte casos:
    /// 1 - Entidades readonly
    /// 2 - Entidades especiais que não representam uma tabela do banco (APURAÇÃO DE ASOS)
    /// 3 - Entidades que são TVIEWS
    /// Default: false
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public class DoNotRegisterEntityInBrokerFile : Attribute
    {
    }
}
