/*
 * Hands out sequential numbers stored in GAUTOINC, keyed by CODCOLIGADA, CODSISTEMA and
 * CODAUTOINC. GetNewValue reads the current value under a row update lock and computes the next
 * one. It then inserts or conditionally updates the row, looping until a statement affects a row,
 * inside a transaction that it opens only when it also opened the connection. The
 * shared-connection flag decides whether methods reuse an already open connection and whether
 * Dispose releases the IDbServices. Instances come from the static factories, which return an
 * interceptor proxy, a broker-built object or a plain instance. SOLRITRAAutoInc clones the
 * services it is given and disposes them itself.
 */
using System;
using System.ComponentModel;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Monitoring.Tracklog;
using GARMEREL.Lib.TargetLog;

namespace GARMEREL.Lib.Server
{
	//###############################################################################################
	/// <summary>
	/// Esta classe gerencia o valor de AutoIncremento do Sistema
	/// </summary>
	public class SOLRITRAAutoIncBase : IRMSAutoInc
  {
    /// <summary>
    /// When true and the services' connection is already open, methods run on the caller's
    /// connection and transaction: they do not open, begin, commit or close it. Dispose then leaves
    /// the services to their owner.
    /// </summary>
    private readonly bool _sharedConnection;

    /// <summary>
    /// Dbs Services
    /// </summary>
    public IDbServices _dbServices
    {
      get;
      set;
    }

    /// <summary>
    /// The true argument makes any compiled call to this constructor an error, so callers must go
    /// through the factory.
    /// </summary>
    [Obsolete("O construtor SOLRITRAAutoIncBase(IDbServices dbServices, bool sharedConnection) está obsoleto, \r\npor favor usar o método estático CreateSOLRITRAAutoIncBase(IDbServices dbServices, bool sharedConnection) \r\npois retorna o IRMSAutoInc considerando execução em testes unitários (Mocks)", true)]
    public SOLRITRAAutoIncBase(IDbServices dbServices, bool sharedConnection)
    {
      _dbServices = dbServices;
      _sharedConnection = sharedConnection;
    }

    /// <summary>
    /// The parameter order is swapped so this signature differs from the obsolete public
    /// constructor, which takes the same types. Both factory methods use this constructor.
    /// </summary>
    private SOLRITRAAutoIncBase(bool sharedConnection, IDbServices dbServices)
    {
      _sharedConnection = sharedConnection;
      _dbServices = dbServices;
    }

    /// <summary>
    /// Construtor para única chamada dentro do factory interno.
    /// </summary>
    /// <param name="sharedConnection"></param>
    private protected SOLRITRAAutoIncBase(bool sharedConnection) => _sharedConnection = sharedConnection;

    /// <summary>
    /// Factory method to create the object.
    /// </summary>
    public static IRMSAutoInc CreateSOLRITRAAutoIncBase(IDbServices dbServices, bool sharedConnection)
    {
      // With a server log configuration, a plain instance is wrapped in an interface proxy with
      // the basic server interceptor. Otherwise, when broker interception is on, the broker builds
      // the object by the name "SOLRITRAAutoIncBase" alone, with no dbServices or sharedConnection
      // argument.
      if (SOLRITRALogConfig.ServerConfigurationExists)
        return SOLRITRAInterceptorTypedFactory.CreateInterfaceProxy<IRMSAutoInc>((IRMSAutoInc) new SOLRITRAAutoIncBase(sharedConnection, dbServices), new SOLRITRABasicServerInterceptor());
      return SOLRITRABrokerContainer.IsInterceptionEnabled ? SOLRITRABrokerContainer.CreateObject<IRMSAutoInc>("SOLRITRAAutoIncBase") : (IRMSAutoInc) new SOLRITRAAutoIncBase(sharedConnection, dbServices);
    }

		/// <summary>
		/// Method to create object for tests. 
		/// </summary>
		/// <param name="dbServices"></param>
		/// <param name="sharedConnection"></param>
		/// <returns></returns>
		internal static IRMSAutoInc CreateSOLRITRAAutoIncBaseForTest(IDbServices dbServices, bool sharedConnection)
    {
      // Skips both the proxy and the broker, so tests get a plain instance over the services they
      // pass in.
      return new SOLRITRAAutoIncBase(sharedConnection, dbServices);
    }

    /// <summary>
    /// {0} takes a dialect-specific table hint. In these texts the arguments passed to QueryValue
    /// and QueryExec follow the order in which the :parameters appear.
    /// </summary>
    private const string querySelect = @"SELECT VALAUTOINC FROM GAUTOINC {0}
					WHERE CODCOLIGADA = :CODCOLIGADA AND CODSISTEMA = :CODSISTEMA AND CODAUTOINC = :CODAUTOINC";
    private const string queryInsert = @"INSERT INTO GAUTOINC (CODCOLIGADA, CODSISTEMA, CODAUTOINC, VALAUTOINC, 
            RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON, NOMETABELA, NOMECOLUNA)
						VALUES (:CODCOLIGADA, :CODSISTEMA, :CODAUTOINC, :VALAUTOINC, 'SYSTEM', $DATE, 'SYSTEM', $DATE, :NOMETABELA, :NOMECOLUNA)";
    /// <summary>
    /// The row changes only if it still holds the value read earlier, or is null. If another
    /// session moved 41 to 42 first, the WHERE with 41 matches nothing and GetNewValue reads again.
    /// The IS NULL branch is needed because a null value is read as 0, and 0 never equals NULL.
    /// </summary>
    private const string queryUpdate = @"UPDATE GAUTOINC SET VALAUTOINC = :VALAUTOINC, RECMODIFIEDBY = 'SYSTEM', RECMODIFIEDON = $DATE,
          NOMETABELA = :NOMETABELA, NOMECOLUNA = :NOMECOLUNA
					WHERE CODCOLIGADA = :CODCOLIGADA AND CODSISTEMA = :CODSISTEMA AND CODAUTOINC = :CODAUTOINC
					  AND (VALAUTOINC = :VALAUTOINC2 OR VALAUTOINC IS NULL)";
    private const string queryDelete = @"DELETE FROM GAUTOINC
					WHERE CODCOLIGADA = :CODCOLIGADA AND CODSISTEMA = :CODSISTEMA AND CODAUTOINC = :CODAUTOINC";

    /// <summary>
    /// FOR UPDATE on Oracle and UPDLOCK, ROWLOCK on SQL Server lock the row that was read until the
    /// transaction ends. This makes concurrent callers for the same key wait instead of reading the
    /// same value.
    /// </summary>
    private string GetSelectWithRowUpdateLock()
    {
      if (_dbServices.IsOracle)
        return string.Format(querySelect, (object) string.Empty) + " FOR UPDATE";
      else
        return string.Format(querySelect, (object) "WITH(UPDLOCK, ROWLOCK) ");
    }

    /// <summary>
    /// Obtém o atual valor de AutoInc
    /// </summary>
    /// <param name="codSistema"></param>
    /// <param name="codColigada"></param>
    /// <param name="codAutoInc"></param>
    /// <returns></returns>
    [Obsolete("Este método esta sendo descontinuado!", true)]
    [Browsable(false)]
    public int GetOldValue(string codSistema, int codColigada, string codAutoInc)
    {
      // On its own connection, the method begins a transaction, reads under the lock, and commits
      // in the finally block.
      bool openConnLocal = false;
      // The same test appears in each method that touches the database: an open shared connection
      // is reused, and anything else leads to a local open that the method later closes.
      if (!(_sharedConnection && _dbServices.Connection != null && _dbServices.Connection.State == System.Data.ConnectionState.Open))
      {
        _dbServices.OpenConnection();
        openConnLocal = true;
      }
      try
      {
        _dbServices.BeginTransaction();
        object val = _dbServices.QueryValue(0, GetSelectWithRowUpdateLock(), codColigada, codSistema.ToUpper(), codAutoInc.ToUpper());
        return SOLRITRAConvert.ToInt32(val);
      }
      finally
      {
        if (openConnLocal)
        {
          _dbServices.Commit();
          _dbServices.CloseConnection();
        }
      }
    }

    [Obsolete("O Método GetNewValue(string codSistema, int codColigada, string codAutoInc, int initValue, int numReg) está obsoleto, por favor usar o método GetNewValue(string codSistema, int codColigada, string codAutoInc, int initValue, int numReg, [string nomeTabela = null], [string nomeColuna = null]) pois considera os campos NOMETABELA e NOMECOLUNA (Para maior controle de qual Tabela e qual campo está sendo gerado e/ou atualizado o valor Auto Incremento).", true)]
    public int GetNewValue(string codSistema, int codColigada, string codAutoInc, int initValue, int numReg)
    {
      return this.GetNewValue(codSistema, codColigada, codAutoInc, initValue, numReg, null, null);
    }

    /// <summary>
    /// Obtém o novo valor de AutoInc (com incremento de numReg)
    /// Se o valor para o sistema e parâmetro for novo, insere o valor inicial na variável numReg do registro.
    /// </summary>
    /// <param name="codSistema"></param>
    /// <param name="codColigada"></param>
    /// <param name="codAutoInc"></param>
    /// <param name="initValue"></param>
    /// <param name="numReg"></param>
    /// <param name="nomeTabela">Campo NOMETABELA na tela de manutenção do GAUTOINC</param>
    /// <param name="nomeColuna">Campo NOMECOLUNA na tela de manutenção do GAUTOINC</param>
    /// <returns></returns>
    public int GetNewValue(string codSistema, int codColigada, string codAutoInc, int initValue, int numReg, string nomeTabela = null, string nomeColuna = null)
    {
      // An initValue below 1 becomes 1. A coligada of -1 and empty codes are rejected before any
      // connection is opened. Both codes are stored and searched in upper case.
      if (initValue < 1)
        initValue = 1;
      if (codColigada == -1)
        throw new ApplicationException(Properties.Resources.SLIBAutoIncCodColigadaRule);
      if (string.IsNullOrEmpty(codAutoInc))
        throw new ApplicationException(Properties.Resources.S_buCodAutoincRequired);
      if (string.IsNullOrEmpty(codSistema))
        throw new ApplicationException(Properties.Resources.S_buCodSistemaRequired);
      int oldValue, newValue, resultado;
      string codSist = codSistema.ToUpper();
      string autoInc = codAutoInc.ToUpper();
      bool openConnLocal = false;

      if (!(_sharedConnection && _dbServices.Connection != null && _dbServices.Connection.State == System.Data.ConnectionState.Open))
      {
        _dbServices.OpenConnection();
        openConnLocal = true;
      }
      try
      {
        // Adicionando um requestId para rastrear na log do banco
        string requestId = Guid.NewGuid().ToString();

        SOLRITRATracklog.Debug(LogOption.Production, RmLib.Lib.Autoinc,
          "Inicio da busca de novo valor de AutoInc! 'Identificador:{requestId}, Coligada:{codColigada},Sistema:{codSistema},CodAutoInc:{codAutoInc},NomeTabela:{nomeTabela},NomeColuna:{nomeColuna},ConexãoCompartilhada:{_sharedConnection}'",
          requestId, codColigada, codSistema, autoInc, nomeTabela, nomeColuna, _sharedConnection);

        // With a reused connection no transaction is started here, so the row lock and the commit
        // depend on the caller's transaction.
        if (openConnLocal)
        {
          _dbServices.BeginTransaction();
        }
        // This counts retries for the log only, and the loop below has no upper limit.
        int tryInsert = 1;

        while (true)
        {
          // A null result means no row exists, so -1 leads to an insert. DBNull means the row
          // exists with an empty value, which counts as 0.
          object val = _dbServices.QueryValueWithoutDefault(GetSelectWithRowUpdateLock(), codColigada, codSist, autoInc);
          if (val != null)
          {
            if (val == DBNull.Value)
              oldValue = 0;
            else
              oldValue = SOLRITRAConvert.ToInt32(val);
          }
          else
            oldValue = -1;

          // numReg reserves a block and the top of the block is returned. For a new key with
          // initValue 1 and numReg 5, the result is 1+5-1=5. For a new key with initValue 10 and
          // numReg 3, the result is 10. For an existing 41 with numReg 3, the result is 44.
          if (oldValue == -1 && numReg > initValue)
            newValue = initValue + numReg - 1;
          else
            newValue = oldValue == -1 ? initValue : oldValue + numReg;

          // A result of zero rows from either statement goes back to re-read the current value.
          if (oldValue == -1)
            resultado = _dbServices.QueryExec(queryInsert, codColigada, codSist, autoInc,
              newValue, nomeTabela, nomeColuna);
          else
            resultado = _dbServices.QueryExec(queryUpdate, newValue, nomeTabela, nomeColuna, codColigada, codSist, autoInc, oldValue);

          if (resultado > 0)
          {
            break;
          }

          SOLRITRATracklog.Debug(LogOption.Production, RmLib.Lib.Autoinc,
          $"Valor de AutoInc não foi persitido, tentativa {tryInsert++}! 'Identificador:{requestId}, resultado: {newValue}'", requestId, newValue);
        }
        // Commits only a transaction this call began, which releases the row lock.
        if (openConnLocal)
          _dbServices.Commit();

        // The doubled braces inside the interpolated string leave literal {requestId} and
        // {newValue} placeholders for the logger.
        SOLRITRATracklog.Debug(LogOption.Production, RmLib.Lib.Autoinc,
          $"Fim da busca de novo valor de AutoInc! 'Identificador:{{requestId}}, resultado: {{newValue}}'", requestId, newValue);

        return newValue;
      }
      catch (Exception ex)
      {
        // Logs the timeouts and the call's keys, rolls back only a transaction this call began,
        // and rethrows as ApplicationException with the original as the inner exception.
        SOLRITRATracklog.Debug(LogOption.Production, RmLib.Lib.Autoinc, "Connection Timeout: {dbsCommandTimeout}", new { _dbServices.Timeout, _dbServices.Connection.ConnectionTimeout });

        SOLRITRATracklog.Debug(LogOption.Production, RmLib.Lib.Autoinc, "Ocorreu um erro ao atualiza/inserir um novo valor de AutoInc! 'Coligada:{codColigada},Sistema:{codSistema},CodAutoInc:{codAutoInc},NomeTabela:{nomeTabela},NomeColuna:{nomeColuna},ConexãoCompartilhada:{_sharedConnection}'", codColigada, codSistema, autoInc, nomeTabela, nomeColuna, _sharedConnection);

        SOLRITRATracklog.Error(LogOption.Production, RmLib.Lib.Autoinc, "Erro ao atualiza/inserir um novo valor de AutoInc!  " + ex.Message, ex);

        if (openConnLocal)
          _dbServices.Rollback();
        
        throw new ApplicationException(Properties.Resources.SLibValidErroAoAtualizarGAutoInc, ex);
      }
      finally
      {
        // Runs after the commit or rollback, and only for a connection this call opened.
        if (openConnLocal)
          _dbServices.CloseConnection();
      }
    }

		/// <summary>
		/// Passing false makes this overload a warning, not an error. It uses initValue 1 and
		/// numReg 1.
		/// </summary>
		[Obsolete("O Método GetNewValue(string codSistema, int codColigada, string codAutoInc) está obsoleto, por favor usar o método GetNewValue(string codSistema, int codColigada, string codAutoInc, [string nomeTabela = null], [string nomeColuna = null]) pois considera os campos NOMETABELA e NOMECOLUNA (Para maior controle de qual Tabela e qual campo está sendo gerado e/ou atualizado o valor Auto Incremento).", false)]
		public int GetNewValue(string codSistema, int codColigada, string codAutoInc)
    {
      return this.GetNewValue(codSistema, codColigada, codAutoInc, 1, 1, null, null);
    }

    [Obsolete("O Método GetNewValue(string codSistema, int codColigada, string codAutoInc, int initValue) está obsoleto, por favor usar o método GetNewValue(string codSistema, int codColigada, string codAutoInc, int initValue, [string nomeTabela = null], [string nomeColuna = null]) pois considera os campos NOMETABELA e NOMECOLUNA (Para maior controle de qual Tabela e qual campo está sendo gerado e/ou atualizado o valor Auto Incremento).", true)]
    public int GetNewValue(string codSistema, int codColigada, string codAutoInc, int initValue)
    {
      return this.GetNewValue(codSistema, codColigada, codAutoInc, initValue, 1, null, null);
    }

		/// <summary>
		/// Obtém o novo valor de AutoInc (com incremento por 1).
		/// Se o valor para o sistema e parâmetro for novo, insere o valor inicial com 1 (ou outro informado).
		/// </summary>
		/// <param name="codSistema"></param>
		/// <param name="codColigada"></param>
		/// <param name="codAutoInc"></param>
		/// <param name="nomeTabela"></param>
		/// <param name="nomeColuna"></param>
		/// <returns></returns>
		public int GetNewValue(string codSistema, int codColigada, string codAutoInc, string nomeTabela = null, string nomeColuna = null)
    {
      return this.GetNewValue(codSistema, codColigada, codAutoInc, 1, 1, nomeTabela, nomeColuna);
    }

		/// <summary>
		/// Obtém o novo valor de AutoInc (com incremento por 1).
		/// Se o valor para o sistema e parâmetro for novo, insere o valor inicial informado.
		/// </summary>
		/// <param name="codSistema"></param>
		/// <param name="codColigada"></param>
		/// <param name="codAutoInc"></param>
		/// <param name="initValue"></param>
		/// <param name="nomeTabela">Campo NOMETABELA na tela de manutenção do GAUTOINC</param>
		/// <param name="nomeColuna">Campo NOMECOLUNA na tela de manutenção do GAUTOINC</param>
		/// <returns></returns>
		public int GetNewValue(string codSistema, int codColigada, string codAutoInc, int initValue, string nomeTabela = null, string nomeColuna = null)
    {
      return this.GetNewValue(codSistema, codColigada, codAutoInc, initValue, 1, nomeTabela, nomeColuna);
    }

    /// <summary>
    /// Apaga um valor de AutoInc informado
    /// </summary>
    /// <param name="codSistema"></param>
    /// <param name="codColigada"></param>
    /// <param name="codAutoInc"></param>
    public void Delete(string codSistema, int codColigada, string codAutoInc)
    {
      // Runs with no transaction. After the row is removed, the next GetNewValue for the key
      // inserts it again, starting from initValue.
      bool openConnLocal = false;
      if (!(_sharedConnection && _dbServices.Connection != null && _dbServices.Connection.State == System.Data.ConnectionState.Open))
      {
        _dbServices.OpenConnection();
        openConnLocal = true;
      }
      try
      {
        _dbServices.QueryExec(queryDelete, codColigada, codSistema.ToUpper(), codAutoInc.ToUpper());
      }
      finally
      {
        if (openConnLocal)
          _dbServices.CloseConnection();
      }
    }

    /// <summary>
    /// Dispose object
    /// </summary>
    public virtual void Dispose()
    {
      // Services are disposed only when not shared. The reference is cleared either way, so the
      // object cannot be used afterwards.
      if (!_sharedConnection)
        _dbServices?.Dispose();
      this._dbServices = null;
    }

    public string FactoryItemName()
    {
      return this.GetType().FullName;
    }
  }

  //###############################################################################################
  /// <summary>
  /// Esta classe gerencia o valor de AutoIncremento do Sistema
  /// </summary>
  public class SOLRITRAAutoInc : SOLRITRAAutoIncBase
  {
    /// <summary>
    /// The given services are cloned, so this object owns a separate instance, and sharing is
    /// forced off.
    /// </summary>
    [Obsolete("O construtor SOLRITRAAutoInc(IDbServices dbServices) está obsoleto, \r\npor favor usar o método estático CreateSOLRITRAAutoInc(IDbServices dbServices) \r\npois retorna o IRMSAutoInc considerando execução em testes unitários (Mocks)", true)]
    public SOLRITRAAutoInc(IDbServices dbServices)
      : base(dbServices.Clone(), false) { }

    /// <summary>
    /// Used only by the factory, which assigns _dbServices afterwards through the public setter.
    /// </summary>
    private SOLRITRAAutoInc()
      :base(false)
      { }

    /// <summary>
    /// Dispose object
    /// </summary>
    public override void Dispose()
    {
      // Always disposes, because the services are a clone this object owns. Unlike the base
      // Dispose, it does not clear the reference.
      _dbServices?.Dispose();
    }

    /// <summary>
    /// Factory method to create the object.
    /// </summary>
    public static IRMSAutoInc CreateSOLRITRAAutoInc(IDbServices dbServices)
    {
      // Follows the base factory but gives each instance its own clone of the services. The broker
      // path builds the object by the name "SOLRITRAAutoInc" with no dbServices argument.
      if (SOLRITRALogConfig.ServerConfigurationExists)
        return SOLRITRAInterceptorTypedFactory.CreateInterfaceProxy<IRMSAutoInc>((IRMSAutoInc) new SOLRITRAAutoInc()
        {
          _dbServices = dbServices.Clone()
        }, new SOLRITRABasicServerInterceptor());

      return SOLRITRABrokerContainer.IsInterceptionEnabled ? SOLRITRABrokerContainer.CreateObject<IRMSAutoInc>("SOLRITRAAutoInc") : (IRMSAutoInc) new SOLRITRAAutoInc()
      {
        _dbServices = dbServices.Clone()
      };
    }
  }
}
