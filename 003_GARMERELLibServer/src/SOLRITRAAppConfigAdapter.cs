using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using GARMEREL.Lib.ConfigOptions;

namespace GARMEREL.Lib.Server
{
  #region SOLRITRAAppConfigAdapter

  /// <summary>
  ///     Adapter das appSettings do arquivo de configuração da aplicação (app.config do Host).
  /// </summary>
  public class SOLRITRAAppConfigAdapter : ISettingsAdapter
  {
    #region Variáveis
    private readonly object _lock = new object();
    private Dictionary<string, string> _settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    #endregion

    #region Implementação de ISettingsAdapter

    /// <summary>
    ///     Registra as appSettings informadas. Uma chave já registrada fica com o novo valor.
    /// </summary>
    /// <param name="data">appSettings (NameValueCollection)</param>
    public void RegisterSetting(object data)
    {
      NameValueCollection appSettings = data as NameValueCollection;
      if (appSettings == null)
        throw new ArgumentException("As configurações devem ser informadas como NameValueCollection (appSettings).", nameof(data));

      lock (_lock)
      {
        var settings = new Dictionary<string, string>(_settings, StringComparer.OrdinalIgnoreCase);
        foreach (string key in appSettings.AllKeys)
        {
          if (key != null)
            settings[key] = appSettings[key];
        }
        _settings = settings;
      }
    }

    /// <summary>
    ///     Devolve o valor da chave, ou null quando ela não foi registrada. A chave não diferencia maiúsculas.
    /// </summary>
    /// <param name="key">Chave da configuração</param>
    public object GetValue(string key)
    {
      string value;
      return key != null && _settings.TryGetValue(key, out value) ? value : null;
    }

    /// <summary>
    ///     Chaves registradas.
    /// </summary>
    public string[] All
    {
      get
      {
        var keys = new string[_settings.Count];
        _settings.Keys.CopyTo(keys, 0);
        return keys;
      }
    }

    #endregion
  }

  #endregion
}
