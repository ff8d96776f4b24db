namespace GARMEREL.Lib
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Data;
  using System.Linq;
  using System.Reflection;
  using System.Runtime.Serialization;
  using System.Text;

  /// <summary>
  /// Local de armazenamento do contexto do usuário
  /// </summary>
  [DataContract(Namespace = "http://www.valrelin.com.br/RM/", IsReference = true), Serializable]
  public class SOLRITRAContext
  {
    #region Constructors

    /// <summary>
    /// Construtor do SOLRITRAContext
    /// </summary>
    public SOLRITRAContext() { }

    #endregion

    #region Constants

    /// <summary>
    /// Chave da propriedade das propriedades não carregadas do contexto
    /// </summary>
    public const string UnloadedPropertiesKey = "UnloadedProperties";

    /// <summary>
    /// Chave da propriedade dos modulo do contexto
    /// </summary>
    [System.ComponentModel.Localizable(false)]
    public const string ModuleKey = "Module";

    /// <summary>
    /// Chave de carga completa do contexto.
    /// </summary>
    public const string LoadFullKey = "LoadFull";

    /// <summary>
    /// Nome da tabela das opções disponíveis.
    /// </summary>
    public const string OptionsTableName = "Options";

    /// <summary>
    /// Nome da tabela em que será armazenado os dados Summary das colunas.
    /// </summary>
    public const string SummaryTableName = "Summary";

    /// <summary>
    /// Literal "item" utilizado para retornar as coleções de propriedades de contexto para clientes em outro ambiente.
    /// </summary>
    [System.ComponentModel.Localizable(false)]
    public const string CONST_Item = "Item";

    /// <summary>
    /// Ordem de configuração dos valores do contexto.
    /// </summary>
    /// <remarks>Copie qualquer nova constante para o método SOLRITRAContext.SortProp. 
    /// Esta lista determina a ordem de carga das propriedades e a sequencia será incrementada conforme a necessidade.</remarks>
    [System.ComponentModel.Localizable(false)]
    public const string LoadSequency = "CodColigada;CodLocPrt;IdPrj;CodFilial;CodUnidadeBib;CodTipoCurso;EduTipoUsr;RhTipoUsr;ChapaFuncionario;CodigoExterno;ExercicioFiscal;DataSistema";

    #endregion

    #region Internal Properties

    [DataMember(Order = 0)]
    private Hashtable _params
    {
      get
      {
        if (_internalParams == null)
          _internalParams = new Hashtable();
        return _internalParams;
      }
      set
      {
        _internalParams = value;
      }
    }

    /// <summary>
    /// Objeto interno que armazena os valores do contexto.
    /// </summary>
    private Hashtable _internalParams = null;
    /// <summary>
    /// Lista de propriedades já checadas para evitar verificação recursiva.
    /// Nome do campo: NomePropriedade|Módulo|Contexto
    /// </summary>
    private Dictionary<string, bool> CheckedProperties = new Dictionary<string, bool>();

    #endregion Internal Properties

    #region Propriedades Delphi

    private const string _codSistema = "$codSistema";
    private const string _codUsuario = "$codUsuario";

    private const string _CodUsuarioServico = "$CodUsuarioServico";
    private const string _codColigada = "$codColigada";

    private const string _codFilial = "$codFilial";
    private const string _dataSistema = "$dataSistema";

    private const string _idPrj = "$idprj";
    private const string _codTipoCurso = "$codTipoCurso";
    private const string _codUnidadeBib = "$codUnidadeBib";
    private const string _codLocPrt = "$codLocPrt";
    private const string _eduTipoUsr = "$eduTipoUsr";

    private const string _rhTipoUsr = "$rhTipoUsr";
    private const string _chapaFuncionario = "$chapaFuncionario";
    private const string _codigoExterno = "$codigoExterno";

    private const string _exercicioFiscal = "$exercicioFiscal";

    /// <summary>
    /// Ambiente em que o cliente está, Delphi ou .NET.
    /// </summary>
    private SOLRITRAEnvironment _environment = SOLRITRAEnvironment.Delphi;

    /// <summary>
    /// Obtém ou configura o sistema sendo utilizado pelo usuário.
    /// Valores:
    /// A   - RMNET ADMIN
    /// B   - RMNET SCIENCE
    /// C   - RMNET RECEPT
    /// D   - RMNET LIBER
    /// E   - RMNET EDUCACIONAL
    /// F   - RMNET POOL
    /// G   - RMNET VISÃO
    /// H   - RMNET GED
    /// I   - RMNET I-SEARCH
    /// J   - RMNET RELATORIOS
    /// K   - RMNET BIBLIOTECA
    /// L   - RMNET PORTAL
    /// M   - RMNET PROJETOS
    /// N   - RMNET HELP DESK
    /// O   - RMNET BIS - Business Intelligence
    /// P   - RMNET RH
    /// Q   - RMNET Configurações Gerais
    /// R   - RMNET Conciliador Remoto
    /// IS  - RMNET Chat
    /// S   - RMNET Portal Aluno
    /// T   - RMNET REP
    /// U   - RMNET Repositório MFD
    /// V   - RMNET Portal Colaborador
    /// W   - RMNET Repositório OnLine
    /// X   - RMNET Efetivação Online
    /// *   - Quando módulo não está mapeado
    /// Y   - RMNET Netwin Segurança
    /// Z   - RMNET Netwin Presença
    /// 0   - Utilizados pelos serviços UniServer e Wcf
    /// </summary>
    [DelphiContext("Global.CodSistema"),
     SOLRITRASerialized(true),
     WebModuleRequirement("A;B;C;D;E;F;G;H;I;J;K;L;M;N;O;P;S;T;U;V;W;X;Y;Z;0"),
     WinModuleRequirement("A;B;C;D;E;F;G;H;I;J;K;L;M;N;O;P;S;T;U;V;W;X;Y;Z;0")]
    public string CodSistema
    {
      get { return (string)this[_codSistema]; }
      set { this[_codSistema] = value; }
    }

    /// <summary>
    /// Configura o ambiente onde a aplicação é executada.
    /// Valores:
    /// 0 - Delphi
    /// 1 - Silverlight
    /// 2 - Portal Web
    /// </summary>
    [global::System.Runtime.Serialization.DataMember(Order = 3)]
    public SOLRITRAEnvironment Environment
    {
      get { return _environment; }
      set { _environment = value; }
    }

    /// <summary>
    /// Obtém ou configura o codigo do usuario logado no sistema
    /// </summary>
    /// <value>Código do usuário. O tamanho máximo é de 10 posições/caracteres.</value>
    /// <remarks>Technology : 11.07.16</remarks>
    [DelphiContext("Global.CodUsuario"),
     SOLRITRASerialized(true),
     WebModuleRequirement("A;B;C;D;E;F;G;H;I;J;K;L;M;N;O;P;S;T;U;V;W;X;Y;Z;0"),
     WinModuleRequirement("A;B;C;D;E;F;G;H;I;J;K;L;M;N;O;P;S;T;U;V;W;X;Y;Z;0")]
    public string CodUsuario
    {
      get { return (string)this[_codUsuario]; }
      set { this[_codUsuario] = value; }
    }

    /// <summary>
    /// Usuario usado na autenticacao do WCF
    /// </summary>
    /// <value>Código do usuário. O tamanho máximo é de 10 posições/caracteres.</value>
    /// <remarks>Technology : 11.01.04.04</remarks>
    [SOLRITRASerialized(true),
     WebModuleRequirement("A;B;C;D;E;F;G;H;I;J;K;L;M;N;O;P;S;T;U;V;W;X;Y;Z;0"),
     WinModuleRequirement("A;B;C;D;E;F;G;H;I;J;K;L;M;N;O;P;S;T;U;V;W;X;Y;Z;0")]
    public string CodUsuarioServico
    {
      get { return (string)this[_CodUsuarioServico]; }
      set { this[_CodUsuarioServico] = value; }
    }

    /// <summary>
    /// Obtém ou configura o número da coligada do usuário.
    /// </summary>
    /// <value>Código de utilização da coligada dentro do sistema.</value>
    /// <remarks>Technology : 10.01.22.00</remarks>
    [DelphiContext("Global.CodColigada"),
    ContextPropertyInfo("SLibCaptionColigada", "SLibCaptionSelecioneColigadaUtilizacaoDentroSistema"),
    SOLRITRASerialized(true),
    WebModuleRequirement("A;B;C;D;E;F;G;H;I;J;K;L;M;N;O;P;S;T;U;V;W;X;Y;Z;0"),
    WinModuleRequirement("A;B;C;D;E;F;G;H;I;J;K;L;M;N;O;P;S;T;U;V;W;X;Y;Z;0")]
    public int CodColigada
    {
      get { return (this[_codColigada] != null) ? (int)this[_codColigada] : -1; }
      set { this[_codColigada] = value; }
    }

    /// <summary>
    /// Obtém ou configura o número da filial na coligada do usuário.
    /// </summary>
    /// <value>Código de utilização da filial dentro do sistema.</value>
    /// <remarks>Technology : 10.01.22.02</remarks>
    [DelphiContext("Global.CodFilial"),
    ContextPropertyInfo("SLibCaptionFilial", "SLibCaptionSelecioneAquiFilialUtilizacaoDentroSistema"),
    SOLRITRASerialized(true),
    WebModuleRequirement("E;S;D;L;K"),
    WinModuleRequirement("E;S;D;L;K")]
    public int CodFilial
    {
      get { return (this[_codFilial] != null) ? (int)this[_codFilial] : -1; }
      set { this[_codFilial] = value; }
    }

    /// <summary>
    /// Obtém ou configura a data atual do sistema.
    /// </summary>
    /// <value>Data atual.</value>
    /// <remarks>Technology : 13.11.21.00</remarks>
    [DelphiContext("Global.DataSistema"),
    ContextPropertyInfo("SLibCaptionDataSistema", "SLibCaptionSelecioneAquiDataSistema"),
    SOLRITRASerialized(true)]
    public DateTime DataSistema
    {
      get { return (this[_dataSistema] != null) ? (DateTime)this[_dataSistema] : DateTime.Now.Date; }
      set { this[_dataSistema] = value; }
    }

    /// <summary>
    /// Configura o número do projeto selecionado no sistema.
    /// </summary>
    /// <value>Número do projeto selecionado no contexto.</value>
    /// <remarks>Technology : 10.01.22.02</remarks>
    [DelphiContext("Solum.ProjectId"),
    ContextPropertyInfo("SLibCaptionProjeto", "SLibCaptionSelecioneProjetoUtilizServRelaProjetos"),
    SOLRITRASerialized(true),
    WebModuleRequirement("M"),
    WinModuleRequirement("M")]
    public int IdPrj
    {
      get { return (this[_idPrj] != null) ? (int)this[_idPrj] : -1; }
      set { this[_idPrj] = value; }
    }

    /// <summary>
    /// Obtém ou configura o tipo de curso que o usuario esta logado.
    /// </summary>
    /// <value>Tipo de curso: 1 = graduação, 2 = pós-graduação, 3 = fundamental, 4 = médio</value>
    /// <remarks>Technology : 10.01.22.02</remarks>
    [DelphiContext("Classis.CodTipoCurso"),
    ContextPropertyInfo("SLibCaptionNivelEnsino", "SLibCaptionSelecioneNivelEnsino"),
    SOLRITRASerialized(true),
    WebModuleRequirement("E;S"),
    WinModuleRequirement("E;S")]
    public int CodTipoCurso
    {
      get { return (this[_codTipoCurso] != null) ? (int)this[_codTipoCurso] : -1; }
      set { this[_codTipoCurso] = value; }
    }

    /// <summary>
    /// Obtém ou configura o Id da unidade bibliotecária a que o usuario esta logado.
    /// </summary>
    /// <value>Código da unidade bibliotecária em que o usuário está logado.</value>
    /// <remarks>Technology : 11.02.22.01</remarks>
    [DelphiContext("Biblios.CodUnidadeBib"),
    ContextPropertyInfo("SLibCaptionUnidadeBibliotecaria", "SLibCaptionSelecioneUnidadeBibliotecaria", "O usuário {0} não possui acesso em nenhuma Unidade Bibliotecária no sistema. Favor encaminhar-se à biblioteca para solução do problema"),
    SOLRITRASerialized(true),
    WebModuleRequirement("L"),
    WinModuleRequirement("L")]
    public int CodUnidadeBib
    {
      get { return (this[_codUnidadeBib] != null) ? (int)this[_codUnidadeBib] : -1; }
      set { this[_codUnidadeBib] = value; }
    }

    /// <summary>
    /// Obtém ou configura o Id do local da impressora em que o usuario esta acessando.
    /// </summary>
    /// <value>Código da localidade de acesso do usuário.</value>
    /// <remarks>Technology : 11.09.14.00</remarks>
    [ContextPropertyInfo("SLibCaptionLocaliade", "SLibCaptionSelecioneLocalidadePortal", "Para acessar o serviço solicitado é necessária a propriedade de configuração LOCALIDADE. O sistema não pode encontrar nenhum valor possível para esta propriedade.\nInforme ao administrador para que o mesmo defina as permissões de localidade para seu usuário."),
    SOLRITRASerialized(true)
    ]
    public int CodLocPrt
    {
      get { return (this[_codLocPrt] != null) ? (int)this[_codLocPrt] : -1; }
      set { this[_codLocPrt] = value; }
    }

    /// <summary>
    /// Configura o tipo de usuário do Edu que esta entrando no sistema.
    /// </summary>
    /// <value>Tipo de usuário do educacional.
    /// Valores:
    /// 0 - ADM
    /// 1 - ALU
    /// 2 - RES</value>
    /// <remarks>Process name: 11.05.10.00</remarks>
    [SOLRITRASerialized(true),
     WebModuleRequirement("S"),
     ContextPropertyInfo("SLibCaptionEntrarComo", "SLibCaptionSelecioneComoAutenticadoSistema")]
    public string EduTipoUsr
    {
      get { return (string)this[_eduTipoUsr]; }
      set { this[_eduTipoUsr] = value; }
    }

    /// <summary>
    /// Qual o tipo de usuario a estar acessando o RH? (exemplo: funcionario, gerente, RH, etc)
    /// </summary>
    /// <value>Código do tipo usuário no RH..</value>
    /// <remarks>Technology : 11.05.02.00</remarks>
    [SOLRITRASerialized(true),
     WebModuleRequirement("P;A;V"),
     ContextPropertyInfo("SLibCaptionTipoUsuario", "SLibCaptionSelecioneTipoUsuario", "Não foi possível encontrar a Chapa deste Usuário.")
     ]
    public string RhTipoUsr
    {
      get { return (this[_rhTipoUsr] != null) ? (string)this[_rhTipoUsr] : "-1"; }
      set { this[_rhTipoUsr] = value; }
    }

    /// <summary>
    /// Chapa de acesso ao RH
    /// </summary>
    /// <value>Chapa do funcionário.</value>
    /// <remarks>Technology : 11.05.02.00</remarks>    
    [SOLRITRASerialized(true),
     WebModuleRequirement("P;A;V"),
     ContextPropertyInfo("SLibCaptionChapa", "SLibCaptionSelecioneChapa")]
    public string ChapaFuncionario
    {
      get { return (this[_chapaFuncionario] != null) ? (string)this[_chapaFuncionario] : "-1"; }
      set { this[_chapaFuncionario] = value; }
    }

    /// <summary>
    /// Chapa de acesso ao RH
    /// </summary>
    /// <value>Código Externo do usuário.</value>
    /// <remarks>Technology : 11.05.02.00</remarks>    
    [SOLRITRASerialized(true),
     WebModuleRequirement("P;A;V"),
     ContextPropertyInfo("SLibCaptionCodigoExterno", "SLibCaptionSelecioneCodigoExterno")]
    public string CodigoExterno
    {
      get { return (this[_codigoExterno] != null) ? (string)this[_codigoExterno] : "-1"; }
      set { this[_codigoExterno] = value; }
    }

    /// <summary>
    /// Obtém ou configura o exercício fiscal na sessão atual.
    /// </summary>
    /// <value>Exercício do sistema.</value>
    /// <remarks>Technology : 10.01.22.02</remarks>
    [DelphiContext("Liber.ExercicioFiscal"),
    ContextPropertyInfo("SLibCaptionExercicioFiscal", "SLibCaptionSelecioneExercicioFiscal"),
    SOLRITRASerialized(true),
    WebModuleRequirement("D"),
    WinModuleRequirement("D")]
    public int ExercicioFiscal
    {
      get { return (this[_exercicioFiscal] != null) ? (int)this[_exercicioFiscal] : -1; }
      set { this[_exercicioFiscal] = value; }
    }

    #endregion Propriedades Delphi

    #region Events
    public delegate void ContextPropValueChanged(ContextPropValueChangedArgs changedProp);
    [field: NonSerialized]
    public event ContextPropValueChanged OnContextPropValueChanged;

    private void DoOnContextPropValueChanged(ContextPropValueChangedArgs changedProp)
    {
      if (OnContextPropValueChanged != null)
        OnContextPropValueChanged(changedProp);
    }

    /// <summary>
    /// Método para notificar os eventos de mudança de valores de propriedade.
    /// </summary>
    public void RaiseContextPropValueChanged(ContextPropValueChangedArgs e)
    {
      UpdateContextData(e);
      DoOnContextPropValueChanged(e);
    }

    private void UpdateContextData(ContextPropValueChangedArgs e)
    {
      bool execute = false;

      for (int i = 0; i < e.ContextPropNames.Count; i++)
      {
        //Verifica se a propriedade alterada foi CodColigada ou CodFilial
        if (e.ContextPropNames[i].Equals("CODCOLIGADA", StringComparison.InvariantCultureIgnoreCase))
        {
          SOLRITRAContextManager.Principal.CodColigada = Convert.ToInt32(e.ContextPropNewValues[i]);
          execute = true;
        }
        else if (e.ContextPropNames[i].Equals("CODFILIAL", StringComparison.InvariantCultureIgnoreCase))
        {
          SOLRITRAContextManager.Principal.CodFilial = Convert.ToInt32(e.ContextPropNewValues[i]);
          execute = true;
        }
        else if (e.ContextPropNames[i].Equals("CODSISTEMA", StringComparison.InvariantCultureIgnoreCase))
        {
          SOLRITRAContextManager.Principal.CodSistema = Convert.ToString(e.ContextPropNewValues[i]);
          execute = true;
        }
      }
      if (execute)
      {
        SOLRITRAContextManager.SetContextData(SOLRITRAContextManager.Principal);
      }
    }

    #endregion

    #region Indexer

    /// <summary>
    /// Obtém ou configura valor também através de um indexador.
    /// </summary>
    /// <param name="index">Chave do indexador</param>
    /// <remarks>Technology : 01.01.22.00</remarks>
    public object this[string index]
    {
      get
      {
        return _params[index.ToUpper()];
      }
      set
      {
        _params[index.ToUpper()] = value;
      }
    }

    #endregion

    #region Methods

    /// <summary>
    ///     Indica se a propriedade do contexto esta setada.
    /// </summary>
    public bool IsNull(string propertyName)
    {
      return this._params["$" + propertyName.ToUpper()] == null;
    }

    /// <summary>
    /// Define os valores do contexto com base na string serializada do Publics.
    /// </summary>
    /// <param name="contextStr">String serializada do Publics.</param>
    public void SetValues(string contextStr)
    {
      try
      {
        Hashtable setContextProperties = new Hashtable();

        foreach (string info in contextStr.Split(';'))
        {
          string localInfo = info;
          if ((localInfo.Length > 1) && (localInfo[0] == '\"') && (localInfo[localInfo.Length - 1] == '\"'))
          {
            localInfo = localInfo.Substring(1, localInfo.Length - 2);
          }
          var attrs = localInfo.Split('=');
          var key = attrs[0].ToUpper();
          var value = attrs[1];

          setContextProperties.Add(key, value);
        }

        PropertyInfo[] solritraContextProps = this.GetType().GetProperties();

        foreach (PropertyInfo prop in solritraContextProps)
        {
          object[] delphiContextValue = prop.GetCustomAttributes(typeof(DelphiContext), false);

          if (delphiContextValue.Length == 1)
          {
            var key = ((DelphiContext)delphiContextValue[0]).Name;

            if (setContextProperties.Contains(key))
            {
              var value = setContextProperties[key];

              prop.SetValue(this, Convert.ChangeType(value, prop.PropertyType), null);
            }
          }
        }
      }
      catch (Exception ex)
      {
        throw new ApplicationException(string.Format(GARMEREL.Lib.Properties.Resources.SLibValidErroProcContextReceb, contextStr, ex.Message));
      }
    }

    public void SetUnloadedProperties(String UnloadedProperties, string Module)
    {
      var unloadedList = UnloadedProperties.Split(';');
      var contextType = this.GetType();

      foreach (string prop in unloadedList)
      {
        string[] keyValue = prop.Split('=');
        if (keyValue.Length > 1 && !string.IsNullOrEmpty(keyValue[1]))
        {
          //obtém a propriedade
          var contextProp = contextType.GetProperty(keyValue[0]);

          //seta o valor retornado
          contextProp.SetValue(this, Convert.ChangeType(keyValue[1], contextProp.PropertyType), null);
        }
      }

      this.CodSistema = Module;
    }

    /// <summary>
    /// Ordenar a string seguindo a carga configurada
    /// </summary>
    private string SortUnloadedProperties(string UnloadedProperties)
    {
      string[] contextItemsOrdered = LoadSequency.Split(';');
      StringBuilder unloadedPropResult = new StringBuilder();

      foreach (string propName in contextItemsOrdered)
      {
        if (UnloadedProperties.IndexOf(propName) > -1)
        {
          if (unloadedPropResult.Length > 0)
            unloadedPropResult.Append(";");

          unloadedPropResult.Append(propName);
        }
      }

      return unloadedPropResult.ToString();
    }

    /// <summary>
    /// Metodo para Obter o requerimento com base na propriedade do objeto e no Ambiente
    /// </summary>
    /// <returns>Retorna Attributo do link TFS 2213</returns>
    /// <remarks>Atualmente Existe este link que é retornado de acordo com o ambiente, porém caso novos ambientes sejam criados este procedimento deverá ser alterado.</remarks>
    public GenericModuleRequirement[] GetModuleRequirements(PropertyInfo property)
    {
      object requirenmentValues = null;
      GenericModuleRequirement[] returnValues = null;
      switch (this.Environment)
      {
        case SOLRITRAEnvironment.PortalWeb:
          requirenmentValues = property.GetCustomAttributes(typeof(WebModuleRequirement), false);
          returnValues = requirenmentValues is WebModuleRequirement[] ? (WebModuleRequirement[])requirenmentValues : null;
          break;
        default:
          requirenmentValues = property.GetCustomAttributes(typeof(WinModuleRequirement), false);
          returnValues = requirenmentValues as WinModuleRequirement[];
          break;
      }
      return returnValues;
    }

    /// <summary>
    /// Obter o nome das propriedades do contexto ainda não carregadas.
    /// </summary>
    /// <param name="module">A identificação do modulo que esta requisitando as informações.</param>
    /// <param name="contextRequiredProps">Configura se apenas informará os componetes sem verificar as opções de carga</param>
    /// <returns>Retorna string com as propriedades não carregadas.</returns>
    public string GetUnloadedProperties(string module, object[] contextRequiredProps)
    {
      string result;
      //Obter o nome da chave de internalização do contexto quando permitido.
      ContextProps selectedProperty;

      if (SOLRITRABroker.InServerSide() || (this.Environment == SOLRITRAEnvironment.PortalWeb))
      {
        StringBuilder unloadedProp = new StringBuilder();

        Type solritraContextProps = typeof(SOLRITRAContext);

        //Obtém apropriedades válidas
        var properties = solritraContextProps.GetProperties().Where(x => x.Name != CONST_Item && x.Name != nameof(ContextServer));

        if (contextRequiredProps != null)
        {
          if (contextRequiredProps.Length > 0 && Array.IndexOf(contextRequiredProps, ContextProps.None) == -1)
          {
            List<ContextPropsDto> listContextPropsDto = new List<ContextPropsDto>();

            foreach (var property in contextRequiredProps)
            {
              if (property is ContextProps)
              {
                selectedProperty = (ContextProps)property;
                string propertyName = selectedProperty.ToString();

                //Obtém a propriedade
                PropertyInfo contextInfo = solritraContextProps.GetProperty(propertyName);
                object contextValue = contextInfo.GetValue(this, null);
                listContextPropsDto.Add(new ContextPropsDto { Name = propertyName, Info = contextInfo, Value = contextValue, Module = module });
              }
            }

            var propertiesList = GetProperties(listContextPropsDto);
            SetUpProperties(propertiesList, unloadedProp);
            if (unloadedProp.Length > 0)
            {
              string[] contextItemsOrdered = LoadSequency.Split(';');
              string[] unloadModuleProp = SortUnloadedProperties(unloadedProp.ToString()).Split(';');

              int indexOflastProperty = Array.IndexOf(contextItemsOrdered, unloadModuleProp[unloadModuleProp.Length - 1]);

              listContextPropsDto = new List<ContextPropsDto>();
              //Valida se todas as propriedades do modulo foram carregadas.
              for (int i = indexOflastProperty; i >= 0; i--)
              {
                PropertyInfo contextInfo = solritraContextProps.GetProperty(contextItemsOrdered[i]);

                var propertyName = contextInfo?.Name;
                var contextValueInfo = contextInfo?.GetValue(this, null);

                var moduleRequirements = GetModuleRequirements(contextInfo);
                if (moduleRequirements?.Length > 0 && moduleRequirements[0].Modules.Length > 0 && Array.IndexOf(moduleRequirements[0].Modules, module) > -1)
                {
                  listContextPropsDto.Add(
                      new ContextPropsDto
                      {
                        Name = propertyName,
                        Info = contextInfo,
                        Value = contextValueInfo,
                        Module = module
                      });
                }
              }

              var propertiesListInfo = GetProperties(listContextPropsDto);

              foreach (var item in propertiesListInfo)
              {
                var unloadedItems = unloadedProp.ToString().Split(';');

                if (Array.IndexOf(unloadedItems, item.Info.Name) >= 0)
                {
                  continue;
                }
                else
                {
                  if (unloadedProp.Length > 0) unloadedProp.Append(';');
                  unloadedProp.Append(item.Info.Name);
                }
              }
            }
          }
        }
        else
        {
          List<ContextPropsDto> listContextPropsDto = new List<ContextPropsDto>();

          foreach (var propInfo in properties)
          {
            var moduleRequirements = GetModuleRequirements(propInfo);

            if (moduleRequirements?.Length > 0 && moduleRequirements[0].Modules.Length > 0)
            {
              //Valida se a propriedade atual é valida para o modulo que esta executando a solicitação.
              if (moduleRequirements[0].Modules.Any(moduleRequirement => moduleRequirement == module))
              {
                var propertyValue = propInfo.GetValue(this, null);
                listContextPropsDto.Add(
                  new ContextPropsDto
                  {
                    Name = propInfo.Name,
                    Info = propInfo,
                    Value = propertyValue,
                    Module = module
                  });
              }

              var propertiesList = GetProperties(listContextPropsDto);
              SetUpProperties(propertiesList, unloadedProp);
            }
          }
        }

        result = SortUnloadedProperties(unloadedProp.ToString());
      }
      else
      {
        using (IRMSContextServer contextServer = this.GetContextServer())
          result = contextServer.GetUnloadedProperties(this, module, contextRequiredProps);
      }

      return result;
    }

    private static void SetUpProperties(List<ContextPropsDto> properties, StringBuilder result)
    {
      foreach (var prop in properties)
      {

        if (result.Length > 0) result.Append(';');

        result.Append(prop.Info.Name);
      }
    }
    /// <summary>
    /// Método que permite obter as propriedades
    /// </summary>
    private List<ContextPropsDto> GetProperties(List<ContextPropsDto> listContextPropsDto)
    {
      List<ContextPropsDto> propertiesList = new List<ContextPropsDto>();
      string checkedPropertyCacheName;
      bool checkedProperty;
      using (IRMSContextServer contextServer = GetContextServer())
      {
        using (DataSet opts = contextServer.GetPropertiesOptions(this, listContextPropsDto))
        {
          DataTable dataFromOpts;
          foreach (var item in listContextPropsDto)
          {

            checkedPropertyCacheName = item.Info.Name + "|" + item.Module + "|" + this.ToString();
            checkedProperty = false;
            if (CheckedProperties == null)
              CheckedProperties = new Dictionary<string, bool>();

            //Não segue para interação caso já tenha verificado.
            if (CheckedProperties.Any(i => i.Key == checkedPropertyCacheName && i.Value == false))
            {
              propertiesList.Add(item);
              continue;
            }
            //A propriedade do contexto já foi checada e existe algum outro dado para ser utilizado
            //Valida se o retorno das opções foram vazias.
            if (opts == null)
            {
              checkedProperty = true;
            }
            else
            {
              //Busca a coleção das opções para a propriedade do contexto que foi informada.
              dataFromOpts = opts.Tables[item.Name];

              //Valida se o dado retornado das opções esta sem nada.
              if (dataFromOpts == null)
              {
                checkedProperty = true;
              }
              else
              {
                if (!IsPropertyNull(item.Info, item.Value))
                {
                  //Faz a iteração dos dados para verificar a validade do valor informado.
                  foreach (DataRow row in dataFromOpts.Rows)
                  {
                    //Converte e compara o valor da propriedade com o valor da linha caso seja a posição 0 confere se valor retornado conincide com informado.
                    object valueInRow = Convert.ChangeType(row[0], item.Value.GetType());

                    if (valueInRow.Equals(item.Value))
                    {
                      checkedProperty = true;
                      break;
                    }
                  }
                }

                if (dataFromOpts.Rows.Count == 1)
                {
                  item.Info.SetValue(this, dataFromOpts.Rows[0][0], null);
                  checkedPropertyCacheName = item.Info.Name + "|" + item.Module + "|" + this.ToString();
                  checkedProperty = true;
                }
              }
            }

            if (!checkedProperty)
            {
              propertiesList.Add(item);
            }
            CheckedProperties[checkedPropertyCacheName] = checkedProperty;
          }
        }
      }
      return propertiesList;
    }

    /// <summary>
    ///     Método para obter as opções de uma propriedade e verificar se ela é valida.
    /// </summary>
    /// <param name="property">Informações da propriedade do contexto a se verificado.</param>
    /// <param name="propertyValue">Valor da propriedade que esta sendo checada.</param>
    /// <param name="Module">Propriedade do contexto</param>
    /// <remarks>Technology : 12.01.30.00</remarks>
    private bool CheckProperty(PropertyInfo property, object propertyValue, string Module)
    {
      string checkedPropertyCacheName = property.Name + "|" + Module + "|" + this.ToString();

      if (CheckedProperties == null)
        CheckedProperties = new Dictionary<string, bool>();

      if (CheckedProperties.ContainsKey(checkedPropertyCacheName))
        return CheckedProperties[checkedPropertyCacheName];

      bool checkedProperty = false;
      using (IRMSContextServer contextServer = this.GetContextServer())
      using (DataSet opts = contextServer.GetPropertyOptions(this, property.Name, Module))
      {
        //Valida se o retorno das opções foram vazias.
        if (opts == null)
        {
          checkedProperty = true;
        }
        else
        {
          //Busca a coleção das opções para a propriedade do contexto que foi informada.
          DataTable dataFromOpts = opts.Tables[OptionsTableName];

          //Valida se o dado retornado das opções esta sem nada.
          if (!IsPropertyNull(property, propertyValue))
          {
            //Faz a iteração dos dados para verificar a validade do valor informado.
            foreach (DataRow row in dataFromOpts.Rows)
            {
              //Converte e compara o valor da propriedade com o valor da linha caso seja a posição 0 confere se valor retornado conincide com informado.
              object valueInRow = Convert.ChangeType(row[0], propertyValue.GetType());

              if (valueInRow.Equals(propertyValue))
              {
                checkedProperty = true;
                break;
              }
            }
          }

          if (dataFromOpts.Rows.Count == 1)
          {
            property.SetValue(this, dataFromOpts.Rows[0][0], null);

            checkedPropertyCacheName = property.Name + "|" + Module + "|" + this.ToString();
            checkedProperty = true;
          }
        }

        //Vai possibilitar controlar quais propriedades foram checadas para não ter que fazer carga de dados múltipla
        CheckedProperties[checkedPropertyCacheName] = checkedProperty;
        return checkedProperty;
      }
    }

    /// <summary>
    ///     Limpa os valores do cache de propriedades checadas para obrigar o usuário a informar os valores novamente.
    /// </summary>
    /// <remarks>Technology : 13.02.05.00</remarks>
    public void ClearCache()
    {
      CheckedProperties?.Clear();
    }

    /// <summary>
    ///     Indica se o valor da propriedade esta sem valor.
    /// </summary>
    private bool IsPropertyNull(PropertyInfo property, object propertyValue)
    {
      return (propertyValue == null || (property.PropertyType == typeof(int) && Convert.ToInt32(propertyValue) == -1));
    }

    /// <summary>
    /// Obtém os dados da propriedade do contexto caso ele exista.
    /// </summary>
    /// <param name="PropertyName">Nome da propriedade do contexto.</param>
    /// <returns>Uma string com dados da propriedade solicitada.</returns>
    /// <remarks>Technology : 13.02.06.00</remarks>
    public string GetPropertyInfo(string PropertyName)
    {
      PropertyInfo propInfo = this.GetType().GetProperty(PropertyName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);

      var propValues = propInfo.GetCustomAttributes(typeof(ContextPropertyInfo), false);

      if (propValues != null && (propValues.Length > 0))
      {
        var propValue = (ContextPropertyInfo)propValues[0];
        StringBuilder strInfoResult = new StringBuilder();
        string capResource = GARMEREL.Lib.Properties.Resources.ResourceManager.GetString(propValue.Caption, GARMEREL.Lib.Properties.Resources.Culture);
        var caption = string.IsNullOrEmpty(capResource) ? propValue.Caption : capResource;
        capResource = GARMEREL.Lib.Properties.Resources.ResourceManager.GetString(propValue.Description, GARMEREL.Lib.Properties.Resources.Culture);
        var description = string.IsNullOrEmpty(capResource) ? propValue.Description : capResource;

        strInfoResult.Append(caption);
        strInfoResult.Append(";");
        strInfoResult.Append(description);
        strInfoResult.Append(";");

        if (!string.IsNullOrEmpty(propValue.NoOptionsMessage) && !string.IsNullOrEmpty(this.CodUsuario))
          strInfoResult.Append(string.Format(propValue.NoOptionsMessage, this.CodUsuario));
        else
          strInfoResult.Append(propValue.NoOptionsMessage);

        return strInfoResult.ToString();
      }
      else
        return "";
    }

    /// <summary>
    /// Método para assinar o contexto de acordo com o valor de origem.
    /// </summary>
    /// <param name="SourceContext">Valor que vai ser assinado a instancia do solritra context.</param>
    public void Assign(SOLRITRAContext SourceContext)
    {
      Assign(SourceContext, true);
    }

    /// <summary>
    /// Método para assinar o contexto de acordo com o valor de origem.
    /// </summary>
    /// <param name="SourceContext">Valor que vai ser assinado a instancia do solritra context.</param>
    /// <param name="AssignCol">Informa se atribui também o CodColigada</param>
    public void Assign(SOLRITRAContext SourceContext, bool AssignCol)
    {
      //Propriedades delphi
      if (AssignCol)
        this.CodColigada = SourceContext.CodColigada;

      this.CodSistema = SourceContext.CodSistema;
      this.CodUsuarioServico = SourceContext.CodUsuarioServico;
      this.CodFilial = SourceContext.CodFilial;
      this.IdPrj = SourceContext.IdPrj;
      this.CodTipoCurso = SourceContext.CodTipoCurso;
      this.CodUnidadeBib = SourceContext.CodUnidadeBib;
      this.CodLocPrt = SourceContext.CodLocPrt;
      this.EduTipoUsr = SourceContext.EduTipoUsr;
      this.RhTipoUsr = SourceContext.RhTipoUsr;
      this.ChapaFuncionario = SourceContext.ChapaFuncionario;
      this.CodigoExterno = SourceContext.CodigoExterno;
      this.ExercicioFiscal = SourceContext.ExercicioFiscal;
    }

    /// <summary>
    /// Sincronizar os valores do contexto.
    /// </summary>
    /// <param name="ctxDelphiStr">String de propriedades de contexto a ser sincronizada.</param>
    /// <param name="checkProperties">Indica se é para checar valor da propriedade com base na opção definida.</param>
    public void SynchronizeValues(string ctxDelphiStr, bool checkProperties)
    {
      Type solritraContextProps = typeof(SOLRITRAContext);

      bool clearCache = false;

      object propValueRetornado = null,
        propValueAtual = null,
        propValueInicial = null;

      SOLRITRAContext ctxDelphiToSync = new SOLRITRAContext();
      ctxDelphiToSync.SetValues(ctxDelphiStr);

      SOLRITRAContext ctxDelphiInit = new SOLRITRAContext();

      string[] contextItemsOrdered = LoadSequency.Split(';');

      foreach (string propName in contextItemsOrdered)
      {
        PropertyInfo contextInfo = solritraContextProps.GetProperty(propName);

        if (contextInfo != null)
        {
          //Valores da propriedade
          propValueRetornado = contextInfo.GetValue(ctxDelphiToSync, null);
          propValueAtual = contextInfo.GetValue(this, null);
          propValueInicial = contextInfo.GetValue(ctxDelphiInit, null);

          GenericModuleRequirement[] dataRequirements = this.GetModuleRequirements(contextInfo);

          if (clearCache)
          {
            contextInfo.SetValue(this, propValueInicial, null);
          }

          //Se o módulo retornou a propriedade, atualiza em contexto os valores retornados, somente em caso de mudanças
          else if (propValueRetornado != null &&
            !propValueRetornado.Equals(propValueInicial) &&
            !propValueRetornado.Equals(propValueAtual))
          {
            contextInfo.SetValue(this, propValueRetornado, null);
          }

          //Se o valor em contexto mudou e não foi confirmado pelas opções (ou a checagem está desligada),
          //então restaura o valor inicial da propriedade
          else if (propValueAtual != null &&
            !propValueAtual.Equals(propValueRetornado) &&
            !propValueAtual.Equals(propValueInicial) &&
            (!checkProperties || !CheckProperty(contextInfo, propValueAtual, ctxDelphiToSync.CodSistema)))
          {
            //Verifica se item da lista deve disparar a limpeza de cache dos dados.
            if (!string.IsNullOrEmpty(propValueAtual.ToString()))
            {
              if (dataRequirements != null && dataRequirements.Length > 0 && dataRequirements[0].Modules.Length > 0
                  && Array.IndexOf(dataRequirements[0].Modules, ctxDelphiToSync.CodSistema) > -1)
                clearCache = true;
            }

            contextInfo.SetValue(this, propValueInicial, null);
          }
        }
      }
      this.CodSistema = ctxDelphiToSync.CodSistema;
    }

    /// <summary>
    /// Obtém o último contexto do usuário na máquina.
    /// </summary>
    /// <returns>o último contexto usado.</returns>
    public SOLRITRAContext GetLastContext()
    {
      using (IRMSContextServer contextServer = this.GetContextServer())
        return contextServer.GetLastContext(this.CodUsuario);
    }

    public void SetLastContext()
    {
      using (IRMSContextServer contextServer = this.GetContextServer())
        contextServer.SetLastContext(this);
    }

    public int GetLastColigada()
    {
      using (IRMSContextServer contextServer = this.GetContextServer())
        return contextServer.GetLastColigada(this);
    }

    /// <summary>
    /// Obtém a primeira coligada que o usuário tem acesso.
    /// </summary>
    /// <returns>Código da Coligada que o usuário tem acesso.</returns>
    public int GetFirstAllowedCol()
    {
      using (IRMSContextServer contextServer = this.GetContextServer())
        return contextServer.GetFirstAllowedCol(this);
    }

    public void SetLastColigada()
    {
      using (IRMSContextServer contextServer = this.GetContextServer())
        contextServer.SetLastColigada(this, this.CodColigada);
    }

    public void CheckNewCol(int NewCodColigada)
    {
      using (IRMSContextServer contextServer = this.GetContextServer())
        contextServer.CheckCRCNewCol(this, NewCodColigada);
    }

    /// <summary>
    /// Retorna o <see cref="System.String"/> que representa o objeto corrente.
    /// </summary>
    /// <returns>Um objeto <see cref="System.String"/> que representa</returns>
    public override string ToString()
    {
      return SOLRITRAUtils.ObjectToString(this);
    }

    /// <summary>
    /// Converte a string para o objeto
    /// </summary>
    /// <param name="value">valor da string que será convertida</param>
    public void FromString(string value)
    {
      SOLRITRAUtils.StringToObject(this, value);
    }

    /// <summary>
    /// Cria uma cópia do contexto com o mesmo ambiente e valores.
    /// </summary>
    /// <returns>Nova instância do contexto.</returns>
    internal SOLRITRAContext Clone()
    {
      SOLRITRAContext clone = new SOLRITRAContext() { Environment = this.Environment };
      clone.Assign(this, true);
      return clone;
    }

    #endregion

    #region Properties Read Only

    /// <summary>
    /// Obtém o servidor de contexto.
    /// </summary>
    public IRMSContextServer ContextServer
    {
      get { return this.GetContextServer(); }
    }

    /// <summary>
    /// Retorna o servidor de contexto disponível.
    /// </summary>
    /// <returns>Servidor de contexto disponível.</returns>
    public IRMSContextServer GetContextServer()
    {
      return SOLRITRABroker.CreateRemoteObject<IRMSContextServer>("SOLRITRAContextServer");
    }

    /// <summary>
    ///   Indica se é o Sistema Educacional
    /// </summary>
    /// <returns>True caso o código do sistema seja S, L ou B</returns>
    public bool IsSistemaEdu
    {
      get
      {
        return (this.CodSistema == "S" ||
                this.CodSistema == "L" ||
                this.CodSistema == "B");
      }
    }

    /// <summary>
    /// Retorna  true caso o módulo seja Projeto
    /// </summary>
    public bool IsSistemaPrj
    {
      get { return this.CodSistema == "M"; }
    }

    #endregion
  }

  #region Attributes

  /// <summary>
  /// Atributo de definição do valor de contexto do delphi.
  /// </summary>
  [DataContract(Namespace = "http://www.valrelin.com/")]
  public class DelphiContext : Attribute
  {
    #region Constructors

    /// <summary>
    /// Construtor da classe.
    /// </summary>
    public DelphiContext(string name)
    {
      _name = name;
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Nome da variável que define o dado contido no contexto do delphi.
    /// </summary>
    [DataMember]
    public string Name
    {
      get { return _name.ToUpper(); }
      set { _name = value; }
    }

    #endregion

    #region Fields

    private string _name;

    #endregion Fields

  }

  /// <summary>
  /// Atributo de definição da propriedade de contexto quanto aos módulos exigem a validação desta propriedade
  /// </summary>
  /// <seealso cref="T:System.Attribute">System.Attribute</seealso>
  [DataContract(Namespace = "http://www.valrelin.com/"), Serializable()]
  public class GenericModuleRequirement : Attribute
  {
    /// <summary>
    /// Construtor.
    /// </summary>
    public GenericModuleRequirement(string modules)
    {
      _modules = modules.Split(';');
    }

    /// <summary>
    /// Módulos em que a propriedade será requerida quando não preenchida
    /// </summary>
    [DataMember]
    public string[] Modules
    {
      get { return _modules; }
      set { _modules = value; }
    }

    [DataMember]
    private string[] _modules;

  }

  /// <summary>
  /// Atributo de definição da propriedade de contexto quanto aos módulos Web exigem a validação desta propriedade.
  /// </summary>
  public class WebModuleRequirement : GenericModuleRequirement
  {
    /// <summary>
    /// WebModuleRequirement
    /// </summary>
    public WebModuleRequirement(string modules)
      : base(modules)
    {

    }
  }

  /// <summary>
  /// Atributo de definição da propriedade de contexto quanto aos módulos Win exigem a validação desta propriedade.
  /// </summary>
  public class WinModuleRequirement : GenericModuleRequirement
  {
    /// <summary>
    /// WinModuleRequirement
    /// </summary>
    public WinModuleRequirement(string modules)
      : base(modules)
    {

    }
  }

  #endregion
}
