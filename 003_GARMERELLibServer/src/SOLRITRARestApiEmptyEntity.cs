using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Server
{
  /// <summary>
  /// Entidade sem membros, usada como corpo das respostas REST que não devolvem conteúdo (NoContent, SeeOther, NotFound).
  /// </summary>
  [DataContract]
  [Serializable]
  public class SOLRITRARestApiEmptyEntity
  {
  }
}
