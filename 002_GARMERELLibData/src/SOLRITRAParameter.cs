/*
 * Holds one named parameter as a name string and an untyped object value.
 */
using System;

namespace GARMEREL.Lib.Data
{
  public class SOLRITRAParameter
  {
    #region #region Atributos / Propriedades Públicas


    public string Name { get; set; }

    public Object Value { get; set; }
        
    #endregion Atributos / Propriedades Públicas
  }
}
