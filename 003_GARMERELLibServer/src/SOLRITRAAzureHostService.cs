using System;
using System.Diagnostics;
using System.Configuration;
using System.ComponentModel;

using GARMEREL.Lib;
using GARMEREL.Lib.ConfigOptions;
using GARMEREL.Lib.Version;

namespace GARMEREL.Lib.Server
{
  #region SOLRITRAAzureHostService

  /// <summary>
  ///     Classe do RM.Host para Azure
  /// </summary>
  public class SOLRITRAAzureHostService : IDisposable
  {

    #region Construtores
    public SOLRITRAAzureHostService(string ipAddress)
    { 
      SOLRITRABrokerModule.IPAddress = ipAddress;
      InitializeComponent();
      Start();      
    }

    #endregion

    #region Métodos Internos
    public void Start()
    {      
      AppDomain.CurrentDomain.SetData("$BROKER$SERVER", "2"); // "2 é o Código do Server"
      AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledException);

      SOLRITRAAppConfigAdapter configAdapter = new SOLRITRAAppConfigAdapter();
      configAdapter.RegisterSetting(ConfigurationSettings.AppSettings);
      Settings.Default.RegisterAdapter(configAdapter);

      SOLRITRABroker.Params.LoadConfig();
      SOLRITRABroker.StartTrace();       
      StartHost();
    }

    public void Stop()
    {
      StopHost();
    }

    private static void UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      Trace.WriteLine("\n (2) " + ((Exception)e.ExceptionObject).StackTrace);
    }

    private void StartHost()
    {
      //Fecha instâncias do host que estejam na memória
      this.KillHost();

      try
      {
        SOLRITRABroker.StartHost();
        SOLRITRAVersion.StartHostStatusReportingThread();
        SOLRITRAVersion.SendVersionToValrelinUpdate();
      }
      catch (Exception e)
      { 
        //Erro no serviço de Host
        String solritraStartHostError = "Serviço de Host não iniciado por motivo de erro: " + SOLRITRAException.GetExceptionText(e);
        System.Diagnostics.Trace.WriteLine(solritraStartHostError);
        throw new ApplicationException(solritraStartHostError, e);
      }
    }

    private void StopHost()
    {
      //Para o host do servidor.
      SOLRITRABroker.StopHost();
    }

    /// <summary>    
    ///   Fecha o processo de Host.
    /// </summary>
    private void KillHost()
    {
      // Sob o Mono o nome é lido do /proc na primeira consulta: um processo que termina antes dela fica de fora
      Process[] processes = Array.FindAll(Process.GetProcesses(), p => { try { return p.ProcessName != null; } catch (InvalidOperationException) { return false; } });
      foreach(Process process in processes)
      {
        if (process.ProcessName.ToLower() == "rm.host" || 
            process.ProcessName.ToLower() == "rm.host.exe")
        {
          try
          {
            process.Kill();
          }
          catch (Exception e)
          {
            System.Diagnostics.Trace.WriteLine(string.Format("Erro ao finalizar processo: {0}", e.Message));
            continue;
          }
          break;
        }
      }
      this.DeleteFile("_Broker.dat");
      this.DeleteFile("_BrokerCustom.dat");
    }

    /// <summary>
    ///   Apaga um arquivo, caso exista.
    /// </summary>
    /// <param name="fileName">String com o nome do arquivo.</param>
    private void DeleteFile(String fileName)
    {
      if (System.IO.File.Exists(fileName))
        System.IO.File.Delete(fileName);
    }
    #endregion

    #region Implementação de IDisposable

    #region Variáveis
    private EventLog eventLog;
    /// <summary>
    ///    Variável para definir o container dos componentes.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    #endregion

    #region Métodos

    public void Dispose()
    {
      this.Stop();
    }

    /// <summary>
    ///    Inicializando os componentes.
    /// </summary>
    private void InitializeComponent()
    {
      // 
      // eventLog
      // 
      this.eventLog = new System.Diagnostics.EventLog();
      ((System.ComponentModel.ISupportInitialize)(this.eventLog)).BeginInit();
      this.eventLog.Log = "Application";
      this.eventLog.Source = "RM.Host.Service";

      ((System.ComponentModel.ISupportInitialize)(this.eventLog)).EndInit();
    }

    #endregion

    #endregion

  }

  #endregion

}
