/*
 * Builds a registry of business types (actions, forms, user controls, servers, modules and
 * subscribers) by scanning DLLs on disk, or loads it from a saved data file when that file already
 * has entries. InitializeBrokerData loads the saved data, and only when it is empty does
 * BuildBrokerObjects run. That build collects candidate files from the configured paths, reflects
 * over each assembly in parallel, adds one SOLRITRABrokerInfo row per qualifying public type to
 * the shared IRMSBrokerData under a lock, and then saves the result. Progress and load errors go
 * to a progress form shown on its own UI thread when the host runs as an executable, or to an
 * errors log file when it runs as a service.
 */
using System;
using System.Web.Services; 
using System.Diagnostics; 
using System.ComponentModel;
using System.IO; 
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Data;
using GARMEREL.Lib.Server;
using GARMEREL.Lib.Server.Broker;
using GARMEREL.Lib.Utils;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Wraps one broker data file. The instance settings fix which directories and patterns are
    /// scanned, and the BrokerData property exposes the result once InitializeBrokerData has
    /// finished.
    /// </summary>
    [Serializable]
    class SOLRITRABrokerFile
    {
        /// <summary>
        /// Format arguments are {0} the file path and {1} the exception text. ProcessAssembly
        /// appends one such message per reported load exception, with no separator between
        /// messages.
        /// </summary>
        [Localizable(false)]
        const string loadAssemblyError = "Erro ao carregar o assembly {0} : {1}";
        [Localizable(false)]
        const string inicioCriacao = "Inicio da criação do arquivo {0}";
        [Localizable(false)]
        const string finalCriacao = "Final da criação do arquivo {0}";

        /// <summary>
        /// Created in the constructor from the same file name; it does the actual reading of an
        /// existing broker file and supplies the app domain key.
        /// </summary>
        SOLRITRABrokerFileReader fileReader;
        internal IRMSBrokerData BrokerData { get; private set; }

        /// <summary>
        /// Files whose names start with this prefix are skipped by the normal scan in GetFiles,
        /// picked up only in "Custom" mode, and given replace-on-caption-change handling in
        /// ProcessCustomAssembly.
        /// </summary>
        [Localizable(false)]
        const string METADATAPREFIX = "RM.MD.PRJ";
        /// <summary>
        /// Created only when the host is not an executable. While it is null, ProcessAssembly
        /// errors travel inside the progress struct to the form instead of being logged.
        /// </summary>
        private StringBuilder ErrorsLog;
        /// <summary>
        /// Static, so the form is shared by every instance. It is assigned on the background UI
        /// thread and read by the calling thread, which polls for it to become non-null.
        /// </summary>
        static BrokerCreationForm BrokerCreationProgressForm;


        /// <summary>
        /// Forwards the reader's key; the reader is always set by the constructor, so the
        /// null-conditional only matters if that changes.
        /// </summary>
        internal string BrokerAppDomainKey { get { return fileReader?.BrokerAppDomainKey; } }

        string brokerFileName = string.Empty;
        string subPathToLoadAssemblies = string.Empty;
        SearchOption assemblySearchOption = SearchOption.TopDirectoryOnly;

        #region Constructor methods

        /// <summary>
        /// A blank or whitespace file name is rejected before any state is set. A null sub-path
        /// becomes empty, so Path.Combine(path, "") in GetFiles yields the base path unchanged.
        /// </summary>
        internal SOLRITRABrokerFile(string fileName, string subPathToLoadAssemblies = null, SearchOption assemblySearchOption = SearchOption.TopDirectoryOnly)
        {
            if (String.IsNullOrWhiteSpace(fileName))
                throw new ArgumentException(Properties.Resources.ParametroInvalido, "fileName");

            brokerFileName = fileName;
            this.subPathToLoadAssemblies = subPathToLoadAssemblies ?? string.Empty;
            this.assemblySearchOption = assemblySearchOption;

            fileReader = new SOLRITRABrokerFileReader(fileName);
        }

        #endregion

        #region BrokerData Manegement Methods

        /// <summary>
        /// Os objetos BrokerData idicam onde são encontrados os assemblies e as respectivas classes
        /// O Carregamento de objetos de negócio dos assemblies é um processo demorado
        /// </summary>
        internal void InitializeBrokerData()
        {
            // Stores a flag in the current AppDomain's data slots under this key before any
            // loading, so code that reads it with GetData during the load sees it set.
            System.AppDomain.CurrentDomain.SetData("$BROKER$SERVER", "1");
            IRMSBrokerData brokerDataSet = LoadBrokerData();
            if (HasToCreateBroker(brokerDataSet))
                BuildBrokerObjects(brokerDataSet);
            // BrokerData is published only after a possible build and save, so readers never see a
            // half-filled set from this method.
            BrokerData = brokerDataSet;

            WaitForBrokerCreationFormToClose();
        }

        /// <summary>
        /// Polls once per second. CloseBrokerCreationProgressWindow nulls the field at the end of a
        /// build, so this usually returns at once; it only blocks while a form is still referenced
        /// and not yet disposed.
        /// </summary>
        static void WaitForBrokerCreationFormToClose()
        {
            while (BrokerCreationProgressForm != null && !BrokerCreationProgressForm.IsDisposed)
            {
                Thread.Sleep(1000);
            }
        }

        static bool HasToCreateBroker(IRMSBrokerData brokerDataSet)
        {
            // The short-circuit matters: when Data is null, Entries is never touched. A loaded
            // file with zero entries also triggers a rebuild.
            return brokerDataSet.Data == null || brokerDataSet.Entries.Count <= 0;
        }
        private void BuildBrokerObjects(IRMSBrokerData broker)
        {
            try
            {
                // The static flag is reset in the finally block, so it is cleared even when
                // scanning or SaveBrokerData throws.
                SOLRITRABroker.IsCreatingBrokerDatFile = true;
                LogHostStartupAction(String.Format(inicioCriacao, brokerFileName));
                // The mode decides where errors go: executable hosts get the progress window, and
                // service hosts get a StringBuilder that is flushed to _brokerErrors.log after
                // saving.
                if (GetHostRunningMode() == HostRunningMode.EXECUTABLE)
                    ShowBrokerCreationProgressWindow();
                else
                    ErrorsLog = new StringBuilder();

                List<string> filesToInspect = GetFilesToInspectOnBrokerCreation();

                ProcessAssemblies(broker, filesToInspect);

                // Saving happens before the window closes and before the error log is written. A
                // save failure throws, and both of those steps are then skipped.
                SaveBrokerData(broker);

                CloseBrokerCreationProgressWindow();
                if (GetHostRunningMode() != HostRunningMode.EXECUTABLE)
                    SaveBrokerErrorsLog();

                LogHostStartupAction(String.Format(finalCriacao, brokerFileName));
            }
            finally
            {
                SOLRITRABroker.IsCreatingBrokerDatFile = false;
            }
        }

        private void SaveBrokerErrorsLog()
        {
            // The log always goes to the application base directory and replaces any previous file
            // (FileMode.Create). Nothing is written when no errors were collected, so an older log
            // from an earlier run stays in place.
            string brokerErrorsFile = Path.Combine(System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "_brokerErrors.log");
            try
            {
                string errorString = ErrorsLog.ToString();
                if(!string.IsNullOrEmpty(errorString))
                {
                    using (FileStream fileStream = new FileStream(brokerErrorsFile, FileMode.Create, FileAccess.ReadWrite))
                    {
                        using (StreamWriter stringWriter = new StreamWriter(fileStream))
                        {
                            stringWriter.Write(errorString);
                        }
                    }
                }

            }
            catch(Exception e)
            {
                // Failures writing the log are only traced, so a broken log never stops broker
                // creation.
                Trace.Write(e.ToString());
                Debug.Write(e.ToString());
            }
        }

        private List<string> GetFilesToInspectOnBrokerCreation()
        {
            List<string> filesList = new List<string>();

            // Sources are scanned in a fixed order: the configured actions path, then each
            // ';'-separated entry of Params.ActionsPath, then each of Params.ServersPath. For
            // example, "C:\a;C:\b" yields two directories. GetFiles drops exact duplicate paths,
            // so the first source that finds a file keeps its position in the list.
            string clientPath = ConfigOptions.Settings.Default.GetValue<string>(ConfigOptions.RMSCONFIGOPTIONSENUM.ACTIONS_PATH, true);
            GetFiles(filesList, clientPath);
            if (SOLRITRABroker.Params.ActionsPath.Length > 0)
            {
                Trace.WriteLine(String.Format(Properties.Resources.SLibInfoPesquisandoClient, SOLRITRABroker.Params.ActionsPath));
                var actionsPathArray = SOLRITRABroker.Params.ActionsPath.Split(';');
                GetFiles(filesList, actionsPathArray);
            }

            if (SOLRITRABroker.Params.ServersPath.Length > 0)
            {
                Trace.WriteLine(String.Format(Properties.Resources.SLibInfoPesquisandoServers, SOLRITRABroker.Params.ServersPath));
                var serversPathArray = SOLRITRABroker.Params.ServersPath.Split(';');
                GetFiles(filesList, serversPathArray);
            }
            return filesList;
        }

        private void ShowBrokerCreationProgressWindow()
        {
            // The form is created and runs its message loop on a separate thread, because
            // Application.Run blocks until the form closes. IsBackground keeps that thread from
            // holding the process open.
            Thread thread = new Thread(DoShowBrokerCreationProgressWindow) { IsBackground = true };
            thread.Start();
            // Waits until the UI thread has assigned the static field, so
            // IncrementBrokerCreationProgressWindow does not drop early progress because the form
            // is still null.
            while (BrokerCreationProgressForm == null)
            {
                Task.Delay(1000).Wait();
            }
        }

        private static void DoShowBrokerCreationProgressWindow()
        {
            BrokerCreationProgressForm = new BrokerCreationForm();
            System.Windows.Forms.Application.Run(BrokerCreationProgressForm);
        }

        private static void CloseBrokerCreationProgressWindow()
        {
            if (BrokerCreationProgressForm == null)
                return;
            BrokerCreationProgressForm.CloseForm();
            // Nulling the field lets WaitForBrokerCreationFormToClose and later progress calls
            // treat the window as gone.
            BrokerCreationProgressForm = null;
        }

        private HostRunningMode GetHostRunningMode()
        {
            string processName = Process.GetCurrentProcess().ProcessName;
            // Chooses the mode only from the process name, case-insensitively. A process named
            // "HostService" gives SERVICE, and "Host" gives EXECUTABLE.
            if (processName.IndexOf("service", StringComparison.InvariantCultureIgnoreCase) >= 0)
                return HostRunningMode.SERVICE;
            return HostRunningMode.EXECUTABLE;
        }

        private static void LogHostStartupAction(string message)
        {
            Trace.WriteLine(new string('*', 80));
            Trace.WriteLine(DateTime.Now.ToString());
            Trace.WriteLine(message);
        }

        internal void ProcessAssemblies(IRMSBrokerData ds, List<string> files)
        {
            // Each file contributes an equal share of 100. With 4 files, every completed file
            // reports 25. With an empty list the division gives infinity, but Parallel.For then
            // runs no iteration.
            float eachFilePercentage = 100f / files.Count;
            // Files are handled concurrently, so the order of rows and error messages can differ
            // between runs. Shared state is guarded by the locks on ds and ErrorsLog.
            Parallel.For(0, files.Count, (i) =>
            {
                string file = files[i];

                BrokerCreationProgress progress = new BrokerCreationProgress
                {
                    ErrorMessage = ProcessAssembly(ds, file),
                    Progress = eachFilePercentage
                };

                IncrementBrokerCreationProgressWindow(progress);
            });
        }
        internal void ProcessCustomAssemblies(IRMSBrokerData ds, List<string> files)
        {
            // Same parallel scheme as ProcessAssemblies, but each file goes through
            // ProcessCustomAssembly, which can replace rows already in the data set.
            float eachFilePercentage = 100f / files.Count;
            Parallel.For(0, files.Count, (i) =>
            {
                string file = files[i];

                BrokerCreationProgress progress = new BrokerCreationProgress
                {
                    ErrorMessage = ProcessCustomAssembly(ds, file),
                    Progress = eachFilePercentage
                };

                IncrementBrokerCreationProgressWindow(progress);
            });
        }

        string ProcessAssembly(IRMSBrokerData ds, string file)
        {
            List<SOLRITRABrokerInfo> result;
            string errorMessage;
            // Reflection work runs without any lock. Only the check-and-add against the shared
            // data set is locked.
            result = ProcessAssembly(file, out errorMessage);

            foreach (SOLRITRABrokerInfo info in result)
            {
                // Keeping isIncludableBrokerRow and AddToBrokerDataSet under one lock on ds makes
                // the check and the insert atomic against other threads doing the same.
                lock (ds)
                {
                    if (info.isIncludableBrokerRow(ds))
                        info.AddToBrokerDataSet(ds);
                }
            }

            return errorMessage;
        }
        string ProcessCustomAssembly(IRMSBrokerData ds, string filePath)
        {
            List<SOLRITRABrokerInfo> result;
            string errorMessage;
            result = ProcessAssembly(filePath, out errorMessage);

            string fileName = Path.GetFileName(filePath);
            // The name test is case-insensitive, so "rm.md.prj.x.dll" counts as a metadata
            // library.
            bool isMetadataLibrary = DevExpress.Utils.StringExtensions.StartsWithInvariantCultureIgnoreCase(fileName, METADATAPREFIX);
            foreach (SOLRITRABrokerInfo info in result)
            {
                lock (ds)
                {
                    // If no row exists yet for this info, it is simply added. If rows exist, they
                    // are touched only for metadata libraries, and only when an existing row's
                    // caption differs from the new caption. Rows for other custom DLLs are left as
                    // they are.
                    var itens = info.GetBrokerItems(ds)?.ToList();
                    if (itens == null || !itens.Any())
                    {
                        info.AddToBrokerDataSet(ds);
                    }
                    else if (isMetadataLibrary)
                    {
                        foreach (var item in itens)
                        {
                            if (!item.Caption.Equals(info.Caption))
                            {
                                try
                                {
                                    // A failed remove or add is swallowed, so one bad row does not
                                    // stop the remaining items or files.
                                    info.RemoveToBrokerDataSet(ds, item);
                                    info.AddToBrokerDataSet(ds);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }

            return errorMessage;
        }

        void IncrementBrokerCreationProgressWindow(BrokerCreationProgress percentageToIncrement)
        {
            // An error message goes only to the log when a log exists; otherwise the whole struct,
            // error and share included, goes to the form. The form may be null in service mode, in
            // which case the progress is dropped.
            if (ErrorsLog != null && !string.IsNullOrEmpty(percentageToIncrement.ErrorMessage))
            {
                lock (ErrorsLog)
                    ErrorsLog.AppendLine(percentageToIncrement.ErrorMessage);
            }
            else if (BrokerCreationProgressForm != null)
                BrokerCreationProgressForm.IncrementProgress(percentageToIncrement);
        }

        private List<SOLRITRABrokerInfo> ProcessAssembly(string file, out string errorMessage)
        {
            errorMessage = string.Empty;
            List<SOLRITRABrokerInfo> list = new List<SOLRITRABrokerInfo>();
            System.Reflection.Assembly assembly;
            IEnumerable<Type> types;
            Exception[] exceptions = null;
            try
            {
                assembly = SOLRITRABroker.LoadAssembly(file);
                // A null assembly from LoadAssembly counts as "nothing to register" and produces
                // no error message.
                if (assembly == null)
                    return new List<SOLRITRABrokerInfo>();

                // Only public types are returned. Per-type load failures come back in exceptions
                // instead of aborting the whole assembly.
                types = assembly.GetLoadableTypes(t => t.IsPublic, out exceptions);

                if (exceptions != null)
                {
                    foreach (var e in exceptions)
                    {
                        // Exceptions whose text mentions System.Web.Http or System.Text.Json are
                        // left out of the error message. All others are appended in the
                        // loadAssemblyError format.
                        if (!SOLRITRAException.GetExceptionText(e).Contains("System.Web.Http", StringComparison.InvariantCultureIgnoreCase)
                            && !SOLRITRAException.GetExceptionText(e).Contains("System.Text.Json", StringComparison.InvariantCultureIgnoreCase))
                            errorMessage += string.Format(loadAssemblyError, file, SOLRITRAException.GetExceptionText(e, true));
                    }
                }

                foreach (Type type in types)
                {
                    var typeInfo = new SOLRITRABrokerTypeInfo(type);
                    if (IsValidAssemblyType(type, typeInfo))
                    {
                        SOLRITRABrokerInfo info = GetAssemblyTypeBrokerInfo(file, type, typeInfo);
                        if (info != null)
                        {
                            try
                            {
                                // Only for rows of type "S" from files whose name ends in
                                // "API.DLL": if the class implements IRMSCrudServer<> for any
                                // argument, SubType becomes "API", replacing the flags from
                                // GetBrokerItemSubTypes. Any reflection failure here is swallowed,
                                // and the earlier SubType is kept.
                                if (info.Type == "S" && info.Assembly.ToUpper().EndsWith("API.DLL"))
                                {
                                    var instantiableServer = assembly.GetType(info.FullClassName);
                                    if (instantiableServer.GetInterfaces().Any(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IRMSCrudServer<>)))
                                        info.SubType = "API";
                                }
                            }
                            catch { }

                            lock (list)
                            {
                                list.Add(info);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception outside the per-type guards replaces any collected messages with
                // this single one. The rows gathered before the failure are still returned.
                errorMessage = string.Format(loadAssemblyError, file, SOLRITRAException.GetExceptionText(ex, true));
            }
            return list;
        }

        private bool IsValidAssemblyType(Type type, SOLRITRABrokerTypeInfo typeInfo)
        {
            // The cheap structural test runs first, then the item-type test, and the attribute
            // lookup runs only for types that passed both.
            return IsBrokerType(type) && IsBrokerEntity(typeInfo) && IsToRegisterBrokerEntity(type);
        }

        private static bool IsBrokerEntity(SOLRITRABrokerTypeInfo info)
        {
            // Only these six item types are registered; NONE and any other value give false.
            switch (info.ItemType)
            {
                case BrokerItemType.ACTION: return true;
                case BrokerItemType.FORM: return true;
                case BrokerItemType.USRCONTROL: return true;
                case BrokerItemType.SERVER: return true;
                case BrokerItemType.MODULE: return true;
                case BrokerItemType.SUBSCRIBER: return true;
                default: return false;
            }
        }

        private bool IsBrokerType(Type type)
        {
            return !type.IsInterface && !type.IsValueType && !type.IsPrimitive;
        }

        /// <summary>
        /// Types with DoNotRegisterEntityInBrokerFile (not inherited) are skipped. If the attribute
        /// lookup itself throws, the type is registered anyway.
        /// </summary>
        private bool IsToRegisterBrokerEntity(Type type)
        {
            bool isToRegister = true;
            try
            {
                object[] att = type.GetCustomAttributes(typeof(DoNotRegisterEntityInBrokerFile), false);
                isToRegister = att.Length == 0;
            }
            catch (Exception) { }

            return isToRegister;
        }

        private string GetBrokerItemLocaleId(Type type, SOLRITRABrokerTypeInfo typeInfo)
        {
            // Every item defaults to locale "BRA". Only actions with an
            // ActionLocalizationAttribute override it.
            string localeId = "BRA";

            if (typeInfo.ItemType == BrokerItemType.ACTION)
            {
                ActionLocalizationAttribute actionLocalizationAttribute = ActionLocalizationAttribute.GetInstanceAttribute(type);
                if (actionLocalizationAttribute != null)
                    localeId = actionLocalizationAttribute.LocaleId;
            }

            return localeId;
        }

        private string GetBrokerItemId(Type type, SOLRITRABrokerTypeInfo typeInfo)
        {
            // Defaults to the bare type name. An action with a localization attribute uses that
            // attribute's ActionId instead, so two actions can share a class name but differ by
            // id.
            string id = type.Name;
            if (typeInfo.ItemType == BrokerItemType.ACTION)
            {
                ActionLocalizationAttribute actionLocalizationAttribute = ActionLocalizationAttribute.GetInstanceAttribute(type);
                if (actionLocalizationAttribute != null)
                    id = actionLocalizationAttribute.ActionId;
            }
            return id;
        }

        private SOLRITRABrokerInfo GetAssemblyTypeBrokerInfo(string fileName, Type type, SOLRITRABrokerTypeInfo typeInfo)
        {
            // All string fields start empty, and the last starts as "false". The fields the later
            // steps do not set keep these defaults.
            SOLRITRABrokerInfo info = new SOLRITRABrokerInfo("", "", "", "", "", "", "", "", "", "", "", "false");
            info.LocaleId = GetBrokerItemLocaleId(type, typeInfo);
            info.Id = GetBrokerItemId(type, typeInfo);

            // The enum value is converted to a char and then to a one-letter string, so the enum's
            // numeric values decide the stored type code.
            if (typeInfo.ItemType != BrokerItemType.NONE)
                info.Type = Convert.ToString((char)typeInfo.ItemType);

            string subTypes = GetBrokerItemSubTypes(typeInfo);
            info.SubType = subTypes;
            info.Sliceable = typeInfo.IsSliceableProcess ? "T" : "F";

            bool publish = false;
            string caption = type.Name;
            string module = null;

            if (typeInfo.ItemType == BrokerItemType.ACTION)
            {
                ActionInfoAttribute actionInfo = ActionInfoAttribute.GetInstanceAttribute(type);
                // The condition tests the caption of the freshly built info, not the attribute's.
                // The attribute caption is used only when it is non-empty; otherwise the type name
                // stays.
                if (actionInfo != null && info.Caption != null)
                {
                    try
                    {
                        string title = actionInfo.Caption;
                        if (!string.IsNullOrEmpty(title))
                            caption = title;
                        module = actionInfo.Module;
                    }
                    catch
                    {
                        Trace.WriteLine("Erro ao carregar o assembly: " + fileName + " - Caption inválido da action: " + type.Name);
                        // A failure reading the action's caption or module drops the whole type by
                        // returning null, so no row is added for it.
                        return null;
                    }
                }

                ActionInfoAttribute att = ActionInfoAttribute.GetInstanceAttribute(type);
                // Published depends only on the attribute's Publish flag; types without the
                // attribute stay unpublished ("N").
                publish = att != null && att.Publish;
            }
            else if (typeInfo.ItemType == BrokerItemType.SUBSCRIBER)
            {
                Trace.WriteLine("Subscriber - " + fileName);
                StringBuilder description = new StringBuilder();
                // Inherited description attributes are included. A subscriber with none is not
                // registered.
                object[] ats = type.GetCustomAttributes(typeof(SOLRITRADescriptionSubscriberAttr), true);

                if (ats.Length == 0)
                    return null;

                foreach (object at in ats)
                {
                    try
                    {
                        // Descriptions are joined in attribute order, so "A" and "B" give "A / B".
                        // A description that throws is traced and skipped without dropping the
                        // subscriber.
                        if (!string.IsNullOrEmpty(description.ToString())) 
                            description.Append(" / ");
                        description.Append(((SOLRITRADescriptionSubscriberAttr)at).Description);
                    }
                    catch
                    {
                        Trace.WriteLine("Erro ao carregar o assembly: " + fileName + " - Caption inválido para objetos de subscribers: " + type.Name);
                    }
                }
                caption = description.ToString();
            }

            if (typeInfo.ItemType == BrokerItemType.SERVER)
            {
                // Convert.ToString of a bool yields "True" or "False". The interfaces are found by
                // name with case ignored, not by exact type identity.
                info.AutoRegister = Convert.ToString(type.GetInterface(typeof(IRMSServerAutoRegister).Name, true) != null);
                info.NotifyRegister = Convert.ToString(type.GetInterface(typeof(IRMSServerNotifyRegister).Name, true) != null);

                SOLRITRAServerInfoAttribute serverInfo = SOLRITRAServerInfoAttribute.GetInstanceAttribute(type);
                if (serverInfo != null && info.Caption != null)
                {
                    try
                    {
                        string title = serverInfo.Caption;
                        if (!string.IsNullOrEmpty(title))
                            caption = title;
                        module = serverInfo.Module;
                    }
                    catch
                    {
                        Trace.WriteLine("Erro ao carregar o assembly: " + fileName + " - Caption inválido do Server: " + type.Name);
                        return null;
                    }
                }
            }
            info.Caption = caption;

            var hostClientAttr = HostClientEnabledAttribute.GetInstanceAttribute(type);
            // Requires an enabled HostClientEnabled attribute and a module found in the list
            // string via IndexOf. Module "A" is found, giving "True", while "Q" is not, giving
            // "False". Types that set no module, which means anything other than actions and
            // servers, always get "False".
            info.HostClientEnabled = Convert.ToString(hostClientAttr != null
                && hostClientAttr.Enabled
                && module != null
                && "A;B;C;D;E;F;G;H;I;J;K;L;M;N;O;P;S;T;U;V;W;X;Y;Z;0".IndexOf(module) >= 0);

            info.Published = publish ? "S" : "N";
            info.FullClassName = type.Namespace + "." + type.Name;
            // Only the file name is stored, without its directory, so the row does not depend on
            // where the DLL was scanned.
            info.Assembly = new FileInfo(fileName).Name;
            return info;
        }

        private static string GetBrokerItemSubTypes(SOLRITRABrokerTypeInfo info)
        {
            string sbTypes = string.Empty;
            // Flags are concatenated with trailing separators, so a process that is also a view
            // gives "P;V;". A type with no flags gets an empty string.
            if (info.IsActionProcess || info.IsServerProcess) sbTypes += "P;";
            if (info.IsActionView) sbTypes += "V;";
            if (info.IsActionWebView) sbTypes += "W;";
            if (info.IsActionWord) sbTypes += "R;";
            if (info.IsActionExcel) sbTypes += "E;";
            if (info.IsActionOutlook) sbTypes += "O;";
            return sbTypes;
        }

        internal void SaveBrokerData(IRMSBrokerData dataSet)
        {
            try
            {
                // An empty data set is never written, so an existing file is not replaced with
                // nothing. After writing, SOLRITRAUpdateModule.UpdateFile gets the bare file name.
                if (dataSet.Entries.Count > 0)
                {
                    string applicationPath = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
                    string path = Path.Combine(applicationPath, brokerFileName);
                    dataSet.Save(path);
                    SOLRITRAUpdateModule.UpdateFile(brokerFileName);
                }
            }
            catch (Exception exc)
            {
                string message = String.Format(Properties.Resources.SLibErrorSalvarArquivoBroker,
                                               brokerFileName,
                                               SOLRITRAException.GetExceptionText(exc));
                Trace.WriteLine(Properties.Resources.ErroAoSalvarArquivoBrokerDat + message);
                // Wraps and rethrows, so BuildBrokerObjects stops here and its finally block
                // clears IsCreatingBrokerDatFile.
                throw new SOLRITRAApplicationException(message, exc, SOLRITRAExceptionLevel.Error);
            }
        }

        internal IRMSBrokerData LoadBrokerData()
        {
            return fileReader.LoadBrokerData();
        }

        private void GetFiles(List<string> fileList, string[] path)
        {
            foreach (var item in path)
            {
                GetFiles(fileList, item);
            }
        }
        private void GetFiles(List<string> fileList, string path)
        {
            // "Custom" (any case) switches to a different pattern set. Normal mode scans
            // path\subPath for rm.*.dll (minus the RM.CST and metadata prefixes), valrelin.*.dll
            // and GARMEREL.*.dll.
            bool fromCustomization = subPathToLoadAssemblies.Equals("Custom", StringComparison.InvariantCultureIgnoreCase);
            string fullPath = Path.Combine(path, subPathToLoadAssemblies);
            try
            {
                string[] files;
                List<string> filesTemp = new List<string>();
                // In normal mode a missing sub-directory simply contributes no files.
                if (!Directory.Exists(fullPath) && !fromCustomization)
                    return;
                if (!fromCustomization)
                {
                    var aux = Directory.GetFiles(fullPath, "rm.*.dll", assemblySearchOption);
                    foreach (var item in aux)
                    {
                        // The upper-cased name is compared against upper-case prefixes, so
                        // "rm.cst.x.dll" is excluded just as "RM.CST.X.DLL" is.
                        var fileName = Path.GetFileName(item.ToUpper());
                        if (fileName.StartsWith("RM.CST") || fileName.StartsWith(METADATAPREFIX))
                        {
                            continue;
                        }

                        filesTemp.Add(item);
                    }
                    filesTemp.AddRange(Directory.GetFiles(fullPath, "valrelin.*.dll", assemblySearchOption));
                    filesTemp.AddRange(Directory.GetFiles(fullPath, "GARMEREL.*.dll", assemblySearchOption));
                }
                else
                {
                    // In custom mode a missing sub-directory falls back to the base path, and only
                    // a missing base path stops the scan.
                    if (!Directory.Exists(fullPath))
                    {
                        if (!Directory.Exists(path))
                            return;
                        fullPath = path;
                    }    
                    // Metadata libraries are always read from the base path itself, while rm.cst
                    // and valrelin files come from the sub-directory or its fallback.
                    filesTemp.AddRange(Directory.GetFiles(path, "rm.md.prj*.dll", assemblySearchOption));
                    filesTemp.AddRange(Directory.GetFiles(fullPath, "rm.cst*.dll", assemblySearchOption));
                    filesTemp.AddRange(Directory.GetFiles(fullPath, "valrelin.*.dll", assemblySearchOption));
                }

                files = filesTemp.ToArray();

                foreach (string file in files)
                {
                    if (!IsValidBrokerDll(file))
                        continue;

                    // Deduplicates by exact string, so the same file reached through two
                    // differently written paths is listed twice.
                    if (fileList.IndexOf(file) < 0)
                        fileList.Add(file);
                }
            }
            catch (Exception ex)
            {
                // Files are added only after all patterns are enumerated, so an enumeration
                // failure means this path contributes nothing.
                Trace.WriteLine("Erro ao carregar lista de arquivos com GetFile em " + fullPath + " - " + SOLRITRAException.GetExceptionText(ex, true));
            }
        }

        private static bool IsValidBrokerDll(string file)
        {
            // The whole path is tested, directories included, so a DLL under a folder containing
            // "Microsoft" is skipped as well.
            return (file.IndexOf(".intf.", StringComparison.OrdinalIgnoreCase) < 0 &&
                file.IndexOf("vsto", StringComparison.OrdinalIgnoreCase) < 0 &&
                file.IndexOf("microsoft", StringComparison.OrdinalIgnoreCase) < 0);
        }
        #endregion
    }

    /// <summary>
    /// One progress report per processed file: Progress holds that file's share of 100, and
    /// ErrorMessage is empty when loading succeeded.
    /// </summary>
    public struct BrokerCreationProgress
    {
        public float Progress;
        public string ErrorMessage;

        /// <summary>
        /// Takes an int share, while ProcessAssemblies fills the float field directly through an
        /// initializer so fractional shares such as 33.33 are kept.
        /// </summary>
        public BrokerCreationProgress(int progress, string errorMessage)
        {
            Progress = progress;
            ErrorMessage = errorMessage;
        }
    }
}
