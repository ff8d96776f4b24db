using System;

namespace GARMEREL.Lib.Server
{
  /// <summary>
  /// Marca uma classe de servidor como serviço REST publicado no endereço relativo informado (ex.: "api/v1/").
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
  public class SOLRITRARestServiceAttribute : Attribute
  {
    private readonly string _address;

    public SOLRITRARestServiceAttribute(string address)
    {
      _address = address;
    }

    /// <summary>
    /// Endereço relativo do serviço.
    /// </summary>
    public string Address
    {
      get
      {
        return _address;
      }
    }
  }
}
