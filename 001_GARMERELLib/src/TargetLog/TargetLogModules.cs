/*
 * Declares tracklog logging targets, organised as module classes derived from ModuleBase that each
 * hold static groups of named targets. Every group asks ModuleBase.Storage for one Target, passing
 * the enclosing module type and a group number that counts up from 1 within that module. It then
 * exposes numbered entries of that Target through its indexer as read-only fields. Callers choose
 * a target by path, such as Login.SAML.CheckCertificate. Renaming a field leaves its group and
 * index unchanged, while editing an index points that name at a different entry.
 */
using GARMEREL.Lib.Monitoring.Tracklog;

namespace GARMEREL.Lib.TargetLog
{
    public class Login : ModuleBase
    {
        /// <summary>
        /// Explicit, empty, public parameterless constructor. Every module class in this file
        /// declares the same one.
        /// </summary>
        public Login()
        {
        }

        public static class SAML
        {
            /// <summary>
            /// Group 1 of Login. Static fields initialise in textual order, so this storage field
            /// must stay above the fields that index it, because they read it while they
            /// initialise.
            /// </summary>
            private static readonly Target Features = ModuleBase.Storage<Login>(1u);
            /// <summary>
            /// Indices run from 0 to 11 with no gaps, giving twelve SAML targets.
            /// </summary>
            public static readonly Target MessageReceived = Features[0];
            public static readonly Target MessageInfo = Features[1];
            public static readonly Target DataBaseInfo = Features[2];
            public static readonly Target ServerBehavior = Features[3];
            public static readonly Target ClientBehavior = Features[4];
            public static readonly Target StartFromClient = Features[5];
            public static readonly Target StartFromIDP = Features[6];
            public static readonly Target PrepareAutorization = Features[7];
            public static readonly Target CheckCertificate = Features[8];
            public static readonly Target NamedPipeNotificationClient = Features[9];
            public static readonly Target ProcessQueue = Features[10];
            public static readonly Target ClientNavigate = Features[11];
        }

        public static class RmExe
        {
            /// <summary>
            /// Group 2 follows the same pattern with a lowercase field name and has five entries, 0
            /// to 4.
            /// </summary>
            private static readonly Target features = ModuleBase.Storage<Login>(2u);
            public static readonly Target ExecuteLogin = features[0];
            public static readonly Target InvalidLogin = features[1];
            public static readonly Target ExternalLoginTimeOut = features[2];
            public static readonly Target AsService = features[3];
            public static readonly Target Logoff = features[4];
        }

        public static class Api
        {
            /// <summary>
            /// Group 3 uses only index 0.
            /// </summary>
            private static readonly Target features = ModuleBase.Storage<Login>(3u);
            public static readonly Target ClientIpAddress = features[0];
        }

        public static class LDAP
        {
            /// <summary>
            /// Group 4 is the last Login group, so the next unused group number in Login is 5.
            /// </summary>
            private static readonly Target features = ModuleBase.Storage<Login>(4u);
            public static readonly Target General = features[0];
            public static readonly Target NotExists = features[1];
            public static readonly Target Expired = features[2];
            public static readonly Target Locked = features[3];
        }
    }

    /// <summary>
    /// Module for integration targets, with six groups numbered 1 to 6.
    /// </summary>
    public class Integracoes : ModuleBase
    {
        public Integracoes()
        {
        }

        public static class Fluig
        {
            /// <summary>
            /// Group 1 of Integracoes has two entries.
            /// </summary>
            private static readonly Target Features = ModuleBase.Storage<Integracoes>(1u);
            public static readonly Target Workflow = Features[0];
            public static readonly Target GED = Features[1];
        }

        public static class PrivacidadeLGPD
        {
            private static readonly Target Features = ModuleBase.Storage<Integracoes>(2u);
            public static readonly Target PreenchimentoIdentifiers = Features[0];
        }

        /// <summary>
        /// This nested SmartLink is separate from the top-level SmartLink module class further down
        /// and from the GARMEREL.Lib.SmartLink namespace, so references may need qualifying.
        /// </summary>
        public static class SmartLink
        {
            private static readonly Target Features = ModuleBase.Storage<Integracoes>(3u);
            public static readonly Target BehaviorSharing = Features[0];
            public static readonly Target BehaviorSharingDownstream = Features[1];
            public static readonly Target BehaviorSharingUpstream = Features[2];
            /// <summary>
            /// A field named Global also appears in CredentialHelper. The two come from different
            /// group numbers, 3 here and 6 there.
            /// </summary>
            public static readonly Target Global = Features[3];
            public static readonly Target CredentialHelper = Features[4];
            /// <summary>
            /// DataSharing1 and DataSharing2 are indices 5 and 6 of the same group.
            /// </summary>
            public static readonly Target DataSharing1 = Features[5];
            public static readonly Target DataSharing2 = Features[6];
        }

        public static class ValrelinApps
        {
            private static readonly Target Features = ModuleBase.Storage<Integracoes>(4u);
            public static readonly Target HealthCheck = Features[0];
            public static readonly Target Execute = Features[1];
        }

        public static class Identity
        {
            /// <summary>
            /// Group 5 holds seven entries, 0 to 6.
            /// </summary>
            private static readonly Target Features = ModuleBase.Storage<Integracoes>(5u);
            public static readonly Target User = Features[0];
            public static readonly Target Company = Features[1];
            public static readonly Target Menu = Features[2];
            public static readonly Target QuickView = Features[3];
            public static readonly Target Role = Features[4];
            public static readonly Target Entitlement = Features[5];
            public static readonly Target Requests = Features[6];
        }

        public static class CredentialHelper
        {
            /// <summary>
            /// Group 6 is the largest in Integracoes, with ten entries, 0 to 9.
            /// </summary>
            private static readonly Target Features = ModuleBase.Storage<Integracoes>(6u);
            public static readonly Target StartupIntegration = Features[0];
            public static readonly Target CredentialsUpdater = Features[1];
            public static readonly Target SyncCredentialsByGValrelinApp = Features[2];
            public static readonly Target SyncExistsCredentials = Features[3];
            public static readonly Target AutomaticCredentialsGenerator = Features[4];
            public static readonly Target FollowProgressCredentialsGenerator = Features[5];
            public static readonly Target ConflictResolutionByWizard = Features[6];
            public static readonly Target EnvironmentUpdaterModule = Features[7];
            public static readonly Target DatabaseRepository = Features[8];
            public static readonly Target Global = Features[9];
        }
    }

    /// <summary>
    /// Update module with a single group of two targets.
    /// </summary>
    public class VALRELINUpdate : ModuleBase
    {
        public VALRELINUpdate()
        {
        }

        public static class Update
        {
            private static readonly Target Features = ModuleBase.Storage<VALRELINUpdate>(1u);
            public static readonly Target UpdateProgress = Features[0];
            public static readonly Target Environment = Features[1];
        }
    }

    public class FerramentasIntegracao : ModuleBase
    {
        public FerramentasIntegracao()
        {
        }

        /// <summary>
        /// Group 1 of FerramentasIntegracao holds nine entries, 0 to 8, one for each source kind
        /// named below.
        /// </summary>
        public static class ConceitoETL
        {
            private static readonly Target features = ModuleBase.Storage<FerramentasIntegracao>(1u);
            public static readonly Target Conceito = features[0];
            public static readonly Target ArquivoTexto = features[1];
            public static readonly Target ArquivoXML = features[2];
            public static readonly Target BancoDeDados = features[3];
            public static readonly Target DataServer = features[4];
            public static readonly Target DLLDotNet = features[5];
            public static readonly Target WebService = features[6];
            public static readonly Target Api = features[7];
            public static readonly Target Carol = features[8];
        }

        public static class EAI2
        {
            /// <summary>
            /// Group 2 holds four entries, 0 to 3.
            /// </summary>
            private static readonly Target features = ModuleBase.Storage<FerramentasIntegracao>(2u);
            public static readonly Target Configurador = features[0];
            public static readonly Target Diagnostico = features[1];
            public static readonly Target Execucao = features[2];
            public static readonly Target Limpeza = features[3];
        }
    }

    /// <summary>
    /// SmartX requests group numbers 1 to 9, and it requests 5 twice.
    /// </summary>
    public class SmartX : ModuleBase
    {
        public SmartX()
        {
        }

        public static class Loader
        {
            /// <summary>
            /// Loader, Preparer, Executor and Infra each end with a Common entry at their last
            /// index.
            /// </summary>
            private static readonly Target features = ModuleBase.Storage<SmartX>(1u);
            public static readonly Target BusinessModelCode = features[0];
            public static readonly Target BusinessObjectCode = features[1];
            public static readonly Target BusinessRoutineCode = features[2];
            public static readonly Target Common = features[3];
        }

        public static class Preparer
        {
            private static readonly Target features = ModuleBase.Storage<SmartX>(2u);
            public static readonly Target MemberEntity = features[0];
            public static readonly Target SqlSentenceBuilder = features[1];
            public static readonly Target Common = features[2];
        }

        public static class Executor
        {
            private static readonly Target features = ModuleBase.Storage<SmartX>(3u);
            public static readonly Target Delete = features[0];
            public static readonly Target Patch = features[1];
            public static readonly Target Post = features[2];
            public static readonly Target Validate = features[3];
            public static readonly Target Get = features[4];
            public static readonly Target Common = features[5];
        }

        public static class Infra
        {
            private static readonly Target features = ModuleBase.Storage<SmartX>(4u);
            public static readonly Target API = features[0];
            public static readonly Target Application = features[1];
            public static readonly Target Facade = features[2];
            public static readonly Target Transformers = features[3];
            public static readonly Target Common = features[4];
        }

        public static class Geral
        {
            /// <summary>
            /// Group 5 is also requested by Security below. As a result, Geral.Common and
            /// Security.BusinessModelCode are both index 0 of the same module type and group
            /// number.
            /// </summary>
            private static readonly Target features = ModuleBase.Storage<SmartX>(5u);
            public static readonly Target Common = features[0];
        }

        public static class Security
        {
            /// <summary>
            /// Uses the same module type and group number as Geral. BusinessModelDynamic at index 1
            /// has no counterpart in Geral.
            /// </summary>
            private static readonly Target features = ModuleBase.Storage<SmartX>(5u);
            public static readonly Target BusinessModelCode = features[0];
            public static readonly Target BusinessModelDynamic = features[1];
        }

        public static class Object
        {
            /// <summary>
            /// Object, Routine and Model share a five-entry layout: GetAll, GetById, Post and Put
            /// at 0 to 3, then a code-to-schema entry at 4. Their group numbers are 6, 7 and 8.
            /// </summary>
            private static readonly Target features = ModuleBase.Storage<SmartX>(6u);
            public static readonly Target GetAll = features[0];
            public static readonly Target GetById = features[1];
            public static readonly Target Post = features[2];
            public static readonly Target Put = features[3];
            public static readonly Target ObjectCodeToBusinessObjectSchema = features[4];
        }

        public static class Routine
        {
            private static readonly Target features = ModuleBase.Storage<SmartX>(7u);
            public static readonly Target GetAll = features[0];
            public static readonly Target GetById = features[1];
            public static readonly Target Post = features[2];
            public static readonly Target Put = features[3];
            public static readonly Target RoutineCodeToBusinessRoutineSchema = features[4];
        }

        public static class Model
        {
            private static readonly Target features = ModuleBase.Storage<SmartX>(8u);
            public static readonly Target GetAll = features[0];
            public static readonly Target GetById = features[1];
            public static readonly Target Post = features[2];
            public static readonly Target Put = features[3];
            public static readonly Target ModelCodeToBusinessModelSchema = features[4];
        }

        public static class DataModel
        {
            /// <summary>
            /// Group 9 is the highest in SmartX and holds nine entries, 0 to 8. Unlike Object,
            /// Routine and Model, it adds Patch, Delete, Prepare and Execute.
            /// </summary>
            private static readonly Target features = ModuleBase.Storage<SmartX>(9u);
            public static readonly Target GetAll = features[0];
            public static readonly Target GetById = features[1];
            public static readonly Target Post = features[2];
            public static readonly Target Put = features[3];
            public static readonly Target Patch = features[4];
            public static readonly Target Delete = features[5];
            public static readonly Target GenerateBusinessModelSchema = features[6];
            public static readonly Target Prepare = features[7];
            public static readonly Target Execute = features[8];
        }
    }

    public class ObjetosGerenciais : ModuleBase
    {
        public ObjetosGerenciais()
        {
        }

        /// <summary>
        /// A single group with a single entry.
        /// </summary>
        public static class Importacao
        {
            private static readonly Target features = ModuleBase.Storage<ObjetosGerenciais>(1u);
            public static readonly Target Execute = features[0];
        }
    }

    public class LdapProviderLoggerModule : ModuleBase
    {
        public LdapProviderLoggerModule()
        {
        }

        public static class LdapProvider
        {
            /// <summary>
            /// The same textual-order rule applies here: this field must be initialised before the
            /// three fields below that index it.
            /// </summary>
            private static Target LdapProviderStorage = ModuleBase.Storage<LdapProviderLoggerModule>(1u);
            public static readonly Target CreateUserAccount = LdapProviderStorage[0];
            public static readonly Target DeleteUserAccount = LdapProviderStorage[1];
            public static readonly Target CheckUserExists = LdapProviderStorage[2];
        }
    }

    public class ApplicationParams : ModuleBase
    {
        public ApplicationParams()
        {
        }

        /// <summary>
        /// ApplicationParams groups are Wizard as 1, ParamsServer as 2 and AppParams as 3.
        /// </summary>
        public static class Wizard
        {
            private static readonly Target features = ModuleBase.Storage<ApplicationParams>(1u);
            public static readonly Target BusinessModelCode = features[0];
        }

        public static class ParamsServer
        {
            /// <summary>
            /// ParamsServer and AppParams both name ReadParams at 0 and OperationCache at 1, but
            /// they differ by group number. Only ParamsServer adds UpdateParams at 2.
            /// </summary>
            private static readonly Target features = ModuleBase.Storage<ApplicationParams>(2u);
            public static readonly Target ReadParams = features[0];
            public static readonly Target OperationCache = features[1];
            public static readonly Target UpdateParams = features[2];
        }

        public static class AppParams
        {
            private static readonly Target features = ModuleBase.Storage<ApplicationParams>(3u);
            public static readonly Target ReadParams = features[0];
            public static readonly Target OperationCache = features[1];
        }
    }

    public class CacheServices : ModuleBase
    {
        public CacheServices()
        {
        }

        public static class Global
        {
            /// <summary>
            /// A single group with one cache target.
            /// </summary>
            private static readonly Target features = ModuleBase.Storage<CacheServices>(1u);
            public static readonly Target KVSCache = features[0];
        }
    }

    /// <summary>
    /// Top-level SmartLink module. It shares its name with the nested Integracoes.SmartLink group,
    /// with the nested SmartXPlatform.SmartLink group and with the GARMEREL.Lib.SmartLink
    /// namespace.
    /// </summary>
    public class SmartLink : ModuleBase
    {
        public SmartLink()
        {
        }

        public static class DataSharing
        {
            /// <summary>
            /// Group 1 leaves indices 1 and 2 unassigned, so its eleven entries jump from
            /// NotifyServer at 0 to RetrievePrimaryKey at 3 and run through BusinessSaveRecord at
            /// 12.
            /// </summary>
            private static readonly Target features = ModuleBase.Storage<SmartLink>(1u);
            public static readonly Target NotifyServer = features[0];
            public static readonly Target RetrievePrimaryKey = features[3];
            public static readonly Target SchemaBuilder = features[4];
            public static readonly Target Summary = features[5];
            public static readonly Target TableSender = features[6];
            public static readonly Target BatchMannager = features[7];
            public static readonly Target BatchServer = features[8];
            public static readonly Target SyncDefinition = features[9];
            public static readonly Target SyncQueryBuilder = features[10];
            public static readonly Target SoftDelete = features[11];
            public static readonly Target BusinessSaveRecord = features[12];
        }

        public static class BehaviorSharing
        {
            /// <summary>
            /// Two entries, DownStream and UpStream. The similarly named targets in
            /// Integracoes.SmartLink come from a different module type.
            /// </summary>
            private static readonly Target features = ModuleBase.Storage<SmartLink>(2u);
            public static readonly Target DownStream = features[0];
            public static readonly Target UpStream = features[1];
        }

        public static class Geral
        {
            private static readonly Target features = ModuleBase.Storage<SmartLink>(3u);
            public static readonly Target RacCredentials = features[0];
        }
    }

    /// <summary>
    /// Module with one group holding a single Global target. Its nested SmartLink class is yet
    /// another use of that name.
    /// </summary>
    public class SmartXPlatform : ModuleBase
    {
        public SmartXPlatform()
        {
        }

        public static class SmartLink
        {
            private static readonly Target features = ModuleBase.Storage<SmartXPlatform>(1u);
            public static readonly Target Global = features[0];
        }
    }
}
