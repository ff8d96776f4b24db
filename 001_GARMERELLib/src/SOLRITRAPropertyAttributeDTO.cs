using System;

namespace GARMEREL.Lib;

[Serializable]
public class SOLRITRAPropertyAttributeDTO
{
    /// <summary>
    /// Nome da propriedade
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    public string PropertyName { get; set; }
    /// <summary>
    /// Nome da tabela
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    public string TableName { get; set; }
    /// <summary>
    /// Nome da coluna
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    public string ColumnName { get; set; }
    /// <summary>
    /// Visibilidade
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    public bool Visible { get; set; }
    /// <summary>
    /// Apenas leitura
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    public bool ReadOnly { get; set; }
}
