using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Castle.MicroKernel;
using Castle.MicroKernel.Registration;
using Castle.Windsor;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Classe que controla instanciação e criação de objetos no SOLRITRABroker
    /// </summary> 
    public static class SOLRITRABrokerContainer
    {
        /// <summary>
        /// Método utilizado para criar principal padrão utilizado em testes unitários não intercaptados por time rm
        /// </summary>
        internal static void SetPrincipal()
        {
            SOLRITRAUnitTestUtil.RunningUnitTest = true;

            if (!(System.Threading.Thread.CurrentPrincipal is CorporePrincipal))
            {
                var identity = new CorporeIdentity("mestre");
                var principal = new CorporePrincipal(identity)
                {
                    ClientName = Environment.MachineName,
                    CodColigada = 1,
                    CodSistema = "P",
                    DriverType = "GARMEREL.Lib.Data.SqlDriver",
                    UserFullName = Environment.UserName,
                    HostName = Environment.MachineName,
                    NetDomain = "@#TESTES_UNITARIOS#@",
                    ConnectionString = @"Data Source=TESTES_UNITARIOS",
                    UnitTestsSessionToken = Guid.NewGuid().ToString(),
                };

                System.Threading.Thread.CurrentPrincipal = principal;
            }
            else
            {
                var principal = (CorporePrincipal)System.Threading.Thread.CurrentPrincipal;
                if (string.IsNullOrEmpty(principal.UnitTestsSessionToken))
                    principal.UnitTestsSessionToken = Guid.NewGuid().ToString();
            }
        }

        private static AppDomainContainerDisposable<WindsorContainer> DomainContainer = new AppDomainContainerDisposable<WindsorContainer>();

        private static ConcurrentDictionary<string, List<KeyValuePair<Type, object>>> RegisteredItems
            = new ConcurrentDictionary<string, List<KeyValuePair<Type, object>>>();

        private static object _lock = new object();

        /// <summary>
        /// Propriedade que retorna os itens registrados
        /// </summary>
        public static List<KeyValuePair<Type, object>> ItemsRegistered
        {
            get
            {
                if (RegisteredItems.ContainsKey(DomainContainer.SessionId))
                    return RegisteredItems[DomainContainer.SessionId];
                else
                    return new List<KeyValuePair<Type, object>>();
            }
        }

        private static void AddRegisteredItems<T>(object item)
        {
            AddRegisteredItems(typeof(T), item);
        }

        private static void AddRegisteredItems(Type type, object item)
        {
            if (RegisteredItems.ContainsKey(DomainContainer.SessionId))
                RegisteredItems[DomainContainer.SessionId].Add(new KeyValuePair<Type, object>(type, item));
            else
            {
                var items = new List<KeyValuePair<Type, object>>();
                items.Add(new KeyValuePair<Type, object>(type, item));

                RegisteredItems.TryAdd(DomainContainer.SessionId, items);
            }
        }

        /// <summary>
        /// Método que retorna instância de um server específico
        /// </summary>
        /// <typeparam name="T">O tipo do server que deverá ser retornado</typeparam>
        /// <param name="serverName">O nome do server que deverá ser retornado</param>
        /// <returns></returns>
        public static T CreateServer<T>(string serverName) where T : IRMSServer
        {
            SetPrincipal();

            try
            {
                return DomainContainer.CurrentItem.Resolve<T>(typeof(T).Name + serverName);
            }
            catch (ComponentNotFoundException ex)
            {
                try
                {
                    var ret = DomainContainer.CurrentItem.Resolve<T>(serverName);

                    System.Console.WriteLine("É NECESSÁRIO VERIFICAR COMO O OBJETO EST" +
                                             "Á SENDO ADICIONADO AO RMSBROKERCONTAINER" +
                                             ", POIS NÃO FOI POSSÍVEL RESOLVER ATRAVÉS" +
                                             " DO NOME DO TIPO + O SERVERNAME " + typeof(T).Name + serverName);
                    return ret;
                }
                catch (ComponentNotFoundException ex2)
                {
                    System.Console.WriteLine(ex2);
                    throw new SOLRITRAApplicationException(string.Format("Não foi registrado nenhum resolvedor em SOLRITRABrokerContainer para o tipo {0}/" +
                                                                    "{1} em seu teste unitário. Registre através de SOLRITRABrokerContainer.RegisterServer",
                                                                     typeof(T), serverName), ex, null);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Método que retorna instância do único server existente na ob
        /// </summary>
        /// <typeparam name="T">O tipo do server que deverá ser retornado</typeparam>
        /// <returns></returns>
        public static T CreateServer<T>() where T : IRMSServer
        {
            SetPrincipal();

            try
            {
                return DomainContainer.CurrentItem.Resolve<T>();
            }
            catch (ComponentNotFoundException ex)
            {
                throw new SOLRITRAApplicationException(string.Format("Não foi registrado nenhum " +
                                                                "resolvedor em SOLRITRABrokerCont" +
                                                                "ainer para o tipo {0} em seu " +
                                                                "teste unitário. Registre atr" +
                                                                "avés de SOLRITRABrokerContainer.RegisterServer",
                                                                typeof(T)), ex, null);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Método que retorna instância de módulo específico
        /// </summary>
        /// <typeparam name="T">O tipo do módulo que deverá ser retornado</typeparam>
        /// <param name="objectID">O id do módulo que deverá ser retornado</param>
        /// <returns></returns>
        public static T CreateModule<T>(string objectID) where T : IRMSModule
        {
            SetPrincipal();

            try
            {
                return DomainContainer.CurrentItem.Resolve<T>(typeof(T).Name + objectID);
            }
            catch (ComponentNotFoundException ex)
            {
                try
                {
                    var ret = DomainContainer.CurrentItem.Resolve<T>(objectID);

                    System.Console.WriteLine("É NECESSÁRIO VERIFICAR COMO O OBJETO EST" +
                                             "Á SENDO ADICIONADO AO RMSBROKERCONTAINER" +
                                             ", POIS NÃO FOI POSSÍVEL RESOLVER ATRAVÉS" +
                                             " DO NOME DO TIPO + O OBJECTID " + typeof(T).Name + objectID);
                    return ret;
                }
                catch (ComponentNotFoundException)
                {
                    throw new SOLRITRAApplicationException(string.Format("Não foi registrado nenhum resolvedor em SOLRITRABrokerContainer para o tipo {0}" +
                                                                    "/{1} em seu teste unitário. Registre através de SOLRITRABrokerContainer.RegisterModule",
                                                                     typeof(T), objectID), ex, null);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Método que retorna instância de um objeto por seu tipo
        /// </summary>
        /// <typeparam name="T">O tipo que deverá ser retornado</typeparam>
        /// <returns></returns>
        public static T CreateObject<T>()
        {
            SetPrincipal();

            try
            {
                return DomainContainer.CurrentItem.Resolve<T>();
            }
            catch (ComponentNotFoundException ex)
            {
                throw new SOLRITRAApplicationException(string.Format("Não foi registrado nenhum resolvedor em SOLRITRABrokerContainer para o tipo {0} em seu teste unitário. Registre através de SOLRITRABrokerContainer.RegisterObject", typeof(T)), ex, null);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Método que retorna instância de um objeto especificado
        /// </summary>
        /// <typeparam name="T">O tipo do objeto que deverá ser retornado</typeparam>
        /// <param name="objectID">O id do objeto que deverá ser retornado</param>
        /// <returns></returns>
        public static T CreateObject<T>(string objectID) where T : class
        {
            SetPrincipal();

            try
            {
                return DomainContainer.CurrentItem.Resolve<T>(typeof(T).Name + objectID);
            }
            catch (ComponentNotFoundException ex)
            {
                try
                {
                    var ret = DomainContainer.CurrentItem.Resolve<T>(objectID);

                    System.Console.WriteLine("É NECESSÁRIO \r\nVERIFICAR COMO O OBJETO EST" +
                                             "Á SENDO ADICIONADO AO RMSBROKERCONTAINER" +
                                             ", POIS NÃO FOI POSSÍVEL RESOLVER ATRAVÉS" +
                                             " DO NOME DO TIPO + O SERVERNAME " + typeof(T).Name + objectID);
                    return ret;
                }
                catch (ComponentNotFoundException ex2)
                {
                    System.Console.WriteLine(ex2);
                    throw new SOLRITRAApplicationException(string.Format(Properties.Resources.S_buInvalidObjectBrokerContainer, string.Format("{0}/{1}", typeof(T), objectID)), ex, null);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Método que retorna instância de um objeto por seu tipo
        /// </summary>
        /// <param name="type">O tipo que deverá ser retornado</param>
        /// <returns></returns>
        public static object CreateObj(Type type)
        {
            SetPrincipal();

            try
            {
                return DomainContainer.CurrentItem.Resolve(type);
            }
            catch (ComponentNotFoundException ex)
            {
                throw new SOLRITRAApplicationException(string.Format("Não foi registrado nenhum resolvedor em SOLRITRABrokerContainer para o tipo {0} em seu teste unitário. Registre através de SOLRITRABrokerContainer.RegisterObject", type), ex, null);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Insere remoto na ressolução server.
        /// </summary>
        /// <param name="instance">A instância que será registrada nos resolvedores.</param>
        /// <param name="concreteType">Tipo de conversão para instância.</param>
        /// <param name="objectID">O objectID da conversão para instância.</param>
        public static void RegisterRemoteObject(object instance, Type concreteType, string objectID)
        {
            if (instance == null)
                return;

            AddRegistrationsToContainer(Component.For(concreteType).Named(objectID).Instance(instance));
            AddRegisteredItems(concreteType, instance);
        }

        /// <summary>
        /// Método para registrar um módulo internamente para retorno
        /// </summary>
        /// <typeparam name="T">O tipo do módulo que deverá ser registrado</typeparam>
        /// <param name="instance">O objeto que deverá ser registrado</param>
        /// <param name="objectID">O id do módulo que deverá ser registrado</param>
        public static void RegisterModule<T>(T instance, string objectID)
            where T : IRMSModule
        {
            if (instance == null)
                return;

            AddRegistrationsToContainer(Component.For(typeof(T)).Named(objectID).Instance(instance));
            AddRegistrationsToContainer(Component.For(typeof(T)).Named(typeof(T).Name + objectID).Instance(instance));
            AddRegisteredItems<T>(instance);
        }

        /// <summary>
        /// Método para registrar um objeto internamente para retorno
        /// </summary>
        /// <typeparam name="T">O tipo que deverá ser registrado</typeparam>
        /// <param name="instance">O objeto que deverá ser registrado</param>
        public static void RegisterObject<T>(T instance)
        {
            if (instance == null)
                return;

            AddRegistrationsToContainer(Component.For(typeof(T)).Instance(instance));
            AddRegisteredItems<T>(instance);
        }

        /// <summary>
        /// Método para registrar um objeto internamente para retorno
        /// </summary>
        /// <typeparam name="T">O tipo que deverá ser registrado</typeparam>
        /// <param name="factoryMethod">O método que deverá ser registrado</param>
        public static void RegisterObject<T>(Func<T> factoryMethod)
        {
            AddRegistrationsToContainer(Component.For(typeof(T))
                .UsingFactoryMethod<T>(factoryMethod)
                .LifestyleTransient());
            // a fábrica só é chamada na resolução (transiente): registra o próprio método, sem criar instância aqui
            AddRegisteredItems<T>(factoryMethod);
        }

        /// <summary>
        /// Disponibiliza instância para injeção de dependência de interfaces específicas
        /// </summary>
        /// <typeparam name="T">O tipo de interface que deverá ser registrada</typeparam>
        /// <param name="instance">O objeto que deverá ser registrado</param>
        public static void RegisterSingleInterface<T>(T instance)
        {
            RegisterObject<T>(instance);
        }

        /// <summary>
        /// Método para registrar um objeto internamente para retorno
        /// </summary>
        /// <typeparam name="T">O tipo do objeto que deverá ser registrado</typeparam>
        /// <param name="instance">O objeto que deverá ser registrado</param>
        /// <param name="objectID">O id do objeto que deverá ser registrado</param>
        public static void RegisterObject<T>(T instance, string objectID)
        {
            if (instance == null)
                return;

            AddRegistrationsToContainer(Component.For(typeof(T)).Named(objectID).Instance(instance));
            AddRegistrationsToContainer(Component.For(typeof(T)).Named(typeof(T).Name + objectID).Instance(instance));

            AddRegisteredItems<T>(instance);
        }

        /// <summary>
        /// Método para registrar um server internamente para retorno
        /// </summary>
        /// <typeparam name="T">O tipo do server que deverá ser registrado</typeparam>
        /// <param name="instance">O objeto que deverá ser registrado</param>
        /// <param name="serverName">O nome do server que deverá ser registrado</param>
        public static void RegisterServer<T>(T instance, string serverName)
            where T : IRMSServer
        {
            if (instance == null)
                return;

            AddRegistrationsToContainer(Component.For(typeof(T)).Named(serverName).Instance(instance));
            AddRegistrationsToContainer(Component.For(typeof(T)).Named(typeof(T).Name + serverName).Instance(instance));
            AddRegisteredItems<T>(instance);
        }

        /// <summary>
        /// Método para registrar um server internamente para retorno
        /// </summary>
        /// <typeparam name="T">O tipo do server que deverá ser registrado</typeparam>
        /// <param name="instance">O objeto que deverá ser registrado</param>
        public static void RegisterServer<T>(T instance)
            where T : IRMSServer
        {
            RegisterObject<T>(instance);
        }

        private static void AddRegistrationsToContainer(params IRegistration[] registrations)
        {
            SetPrincipal();
            var container = DomainContainer.CurrentItem ?? DomainContainer.AddItem();

            try
            {
                container.Register(registrations);
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
            }
        }

        public static void ResetContainer()
        {
            DomainContainer?.CleanItem();

            if (RegisteredItems.ContainsKey(DomainContainer?.SessionId))
            {
                RegisteredItems[DomainContainer.SessionId]?.Clear();
                List<KeyValuePair<Type, object>> tmp = null;
                RegisteredItems.TryRemove(DomainContainer.SessionId, out tmp);
            }
        }

        public static void ResetContainerFull()
        {
            if (System.Threading.Monitor.TryEnter(_lock, 5000))
            {
                try
                {
                    DomainContainer.CleanAll();
                    foreach (var kvp in RegisteredItems)
                    {
                        kvp.Value?.Clear();
                    }
                    RegisteredItems.Clear();
                }
                finally
                {
                    System.Threading.Monitor.Exit(_lock);
                }
            }
            else
                throw new SOLRITRAApplicationException("Timeout ao entrar em sessão crítica do SOLRITRABrokerContainer!");
        }

        /// <summary>
        /// Propriedade que indica se algo está registrado
        /// </summary>
        public static bool IsSomethingRegistered
        {
            get { return DomainContainer.SomethingRegisteredAtAll; }
        }

        /// <summary>
        /// Informa se a interceptação está habilitadas.
        /// </summary>
        public static bool IsInterceptionEnabled
        {
            get { return SOLRITRAUnitTestUtil.IsRunningUnitTest && DomainContainer.CurrentItem != null; }
        }

        private static Dictionary<string, bool> _initializations = new Dictionary<string, bool>();

        /// <summary>
        /// Verica se houve alguma inicialização prévia.
        /// </summary>
        public static bool IsInitialized()
        {
            if (_initializations.ContainsKey(DomainContainer?.SessionId))
                return _initializations[DomainContainer?.SessionId];
            else
                return false;
        }

        public static void SetInitialized()
        {
            if (_initializations.ContainsKey(DomainContainer?.SessionId))
                _initializations[DomainContainer?.SessionId] = true;
            else
                _initializations.Add(DomainContainer?.SessionId, true);
        }

        public static void SetUnitialized()
        {
            if (_initializations.ContainsKey(DomainContainer?.SessionId))
                _initializations[DomainContainer?.SessionId] = false;
            else
                _initializations.Add(DomainContainer?.SessionId, false);
        }
    }
}
