/*
 * Imports a batch of uploaded files, each holding one serialized data item, by reading the file by
 * id from the file-server module, deserializing it and passing it to the provider named by the
 * item. DoExecute runs the loop, sets progress and deletes each file. ImportItem and
 * ImportWorkflowItem walk the item's dependency tree in opposite orders, and both end in Import,
 * which checks the version, calls the provider and writes to the shared "IMPEXP" server log. A
 * failing item only sets Status to Warning, but I/O or deserialization errors stop the whole
 * batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.ImpExp;
using GARMEREL.Lib.ConfigOptions;
using GARMEREL.Lib.Monitoring.Tracklog;
using GARMEREL.Lib.TargetLog;

namespace GARMEREL.Lib.Server.ImpExp
{
    [SOLRITRAServerInfo("", "")]
    [SOLRITRAServerSecurityInfo("", "", 0)]
    public class SOLRITRAImpExpImportProcServer : SOLRITRAProcess
    {
        /// <summary>
        /// Created on the first read of FileModule and reused for every file in the batch.
        /// </summary>
        private SOLRITRAFileServerModule _fileModule = null;
        private SOLRITRAFileServerModule FileModule
        {
            get
            {
                if (_fileModule == null)
                    _fileModule = CreateModule<SOLRITRAFileServerModule>();
                return _fileModule;
            }
        }

        /// <summary>
        /// Set at the start of DoExecute and read again by Import, so Import depends on DoExecute
        /// having run first.
        /// </summary>
        SOLRITRAImpExpImportProcParam impPar;

        /// <summary>
        /// Supplies an instance of the parameter type that DoExecute casts to; any other type would
        /// make that cast throw InvalidCastException.
        /// </summary>
        protected override void DoReadParams(out SOLRITRAParamsProc paramsProc, Object ownerData)
        {
            paramsProc = new SOLRITRAImpExpImportProcParam();
        }

        protected override void DoExecute(SOLRITRAParamsProc Params)
        {
            // Opened before the try so the outer finally closes the log on every exit path.
            ServerLog.Open("IMPEXP");
            impPar = (SOLRITRAImpExpImportProcParam)Params;

            // Defaults to true when the option is absent.
            bool importWithReleaseCorpore = Settings.Default.GetValue<bool>(RMSCONFIGOPTIONSENUM.IMPORT_WITH_RELEASE_CORPORE, true);

            try
            {
                int mCount = 0;
                // Steps is set to the 1-based counter after each file is deserialized, so with 3
                // files the second reports 2 of 3.
                ExecProgress.MaxSteps = impPar.FilesId.Count;
                foreach (Guid fileId in impPar.FilesId)
                {
                    mCount++;
                    string arqName = FileModule.GetFilePath(fileId, true);
                    // The finally deletes the file whether the item imports, is skipped by
                    // continue, or throws.
                    try
                    {
                        using (System.IO.FileStream mFile = new System.IO.FileStream(arqName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                        {
                            // The custom binder decides which types the type names in the stream
                            // resolve to.
                            BinaryFormatter bf = new BinaryFormatter() { Binder = new GARMEREL.Lib.Communications.SOLRITRAProductTypeBinder() };
                            SOLRITRAImpExpDataItem item = (SOLRITRAImpExpDataItem)bf.Deserialize(mFile);
                            item.FilesCount = impPar.FilesId.Count;

                            ExecProgress.Steps = mCount;

                            // With the setting on, an item whose IsObjectManagement is null or
                            // false is logged by name and skipped, Status becomes Warning, and its
                            // file is still deleted.
                            if(importWithReleaseCorpore && !item.IsObjectManagement.GetValueOrDefault())
                            {
                                Status = SOLRITRAProcessStatus.Warning;
                                // Falls back to the file-name part of nomeArquivo when nomeItem is
                                // empty.
                                var object_name = String.IsNullOrEmpty(item.nomeItem) ? Path.GetFileName(item.nomeArquivo) : item.nomeItem;
                                ServerLog.Write("IMPEXP", String.Format(GARMEREL.Lib.Server.Properties.Resources.S_buObjetoNaoFoiImportadoPoisMesmo, object_name));
                                continue;
                            }

                            // Workflow items are imported parent first so that children can
                            // receive the parent's key; all other providers import dependencies
                            // first.
                            if (item.Provider == "GlbImpExpWorkflowProvider")
                                ImportWorkflowItem(ref item, impPar.CodUsuario);
                            else
                                ImportItem(ref item, impPar.CodUsuario);

                            // Only items that produced a key are collected; the cast requires
                            // PrimaryKeyList to be a List<object[]>.
                            if (item.ImportedKey != null)
                                ((List<object[]>)impPar.PrimaryKeyList).Add(item.ImportedKey);
                        }
                    }
                    finally
                    {
                        if (System.IO.File.Exists(arqName))
                            System.IO.File.Delete(arqName);
                    }
                }
            }
            catch (IOException ex)
            {
                // Catches IOException thrown anywhere in the loop, logs its message and stack,
                // then rethrows it wrapped, which ends the batch.
                SOLRITRATracklog.Error(LogOption.All, GARMEREL.Lib.TargetLog.ObjetosGerenciais.Importacao.Execute, string.Format(GARMEREL.Lib.Server.Properties.Resources.SLibErroArquivoOuCaminhoInexistentesOuSemPermissao, "FileServerPath") + " " + "Error: " + ex.Message + " " + "Stack: " + ex.StackTrace);
                throw new SOLRITRAApplicationException(string.Format(GARMEREL.Lib.Server.Properties.Resources.SLibErroArquivoOuCaminhoInexistentesOuSemPermissao, "FileServerPath"), ex, string.Empty);
            }
            catch (Exception ex)
            {
                // Reached by deserialization failures, failed casts and other errors outside
                // Import, which catches its own.
                SOLRITRATracklog.Error(LogOption.All, GARMEREL.Lib.TargetLog.ObjetosGerenciais.Importacao.Execute, GARMEREL.Lib.Server.Properties.Resources.sLibErroInconsistenciaNaImportacaoObjetoGerencial + " " + "Error: " + ex.Message + " " + "Stack: " + ex.StackTrace);
                throw new SOLRITRAApplicationException(GARMEREL.Lib.Server.Properties.Resources.sLibErroInconsistenciaNaImportacaoObjetoGerencial, ex, string.Empty);
            }
            finally
            {
                ServerLog.Close("IMPEXP");
            }


        }

        /// <summary>
        /// Recurses depth-first so each dependency is imported before its parent; each child is
        /// written back because the ref call may replace the instance.
        /// </summary>
        private void ImportItem(ref SOLRITRAImpExpDataItem item, string codUsuario)
        {

            for (int i = 0; i < item.DependenceItens.Count; i++)
            {
                SOLRITRAImpExpDataItem dtItem = item.DependenceItens[i];
                ImportItem(ref dtItem, codUsuario);
                item.DependenceItens[i] = dtItem;
            }

            Import(ref item, codUsuario);

        }

        /// <summary>
        /// Imports the parent before its children; when the parent's ImportedKey has at least two
        /// entries, the second one is converted and stored as IdPai in each child's ImportParams
        /// before that child is imported.
        /// </summary>
        private void ImportWorkflowItem(ref SOLRITRAImpExpDataItem item, string codUsuario)
        {
            Import(ref item, codUsuario);

            for (int i = 0; i < item.DependenceItens.Count; i++)
            {
                SOLRITRAImpExpDataItem dtItem = item.DependenceItens[i];

                if (item.Provider == "GlbImpExpWorkflowProvider" && item.ImportedKey != null && !(item.ImportedKey.Length < 2))
                {
                    dtItem.ImportParams["IdPai"] = SOLRITRAConvert.ToInt32(item.ImportedKey[1]);
                }

                ImportWorkflowItem(ref dtItem, codUsuario);
                item.DependenceItens[i] = dtItem;
            }

        }


        private void Import(ref SOLRITRAImpExpDataItem item, string codUsuario)
        {
            try
            {
                // Imports when versaoObj is empty, when the batch's IsObjectManagement is set, or
                // when the first four characters match the current version, e.g. "12.1.5" against
                // "12.1.9" compares "12.1" with "12.1".
                if (string.IsNullOrEmpty(item.versaoObj) || impPar.IsObjectManagement || item.versaoObj.SafeSubstring(0, 4).Equals(GARMEREL.Lib.Version.SOLRITRAVersion.CorporeVersion.SafeSubstring(0, 4)))
                {
                    // A provider is created by name for each item and disposed after it.
                    using (IRMSImpExpProvider mServer = SOLRITRABroker.CreateServer<IRMSImpExpProvider>(item.Provider))
                    {
                        // E.g. OriginalKey {1, 7} with provider P gives "1-7/P".
                        ExecProgress.ProgressMessage = string.Join("-", item.OriginalKey) + "/" + item.Provider;
                        mServer.Import(ref item, codUsuario);

                        // Provider warnings set Status to Warning, while custom messages are only
                        // logged.
                        if (item.LogWarning.Count > 0)
                        {
                            ServerLog.Write("IMPEXP", String.Format(GARMEREL.Lib.Server.Properties.Resources.SLibImportObjectGerencialWarning, string.Join("-", item.OriginalKey), item.nomeArquivo));
                            Status = SOLRITRAProcessStatus.Warning;
                            foreach (string msg in item.LogWarning)
                                ServerLog.Write("IMPEXP", msg);
                        }

                        if (item.LogCustomMessages.Count > 0)
                        {
                            foreach (string msg in item.LogCustomMessages)
                            {
                                ServerLog.Write("IMPEXP", msg);
                            }
                        }
                    }
                }
                else
                {
                    // A version mismatch is logged with five characters of each version and the
                    // item is not imported.
                    ServerLog.Write("IMPEXP", String.Format(GARMEREL.Lib.Server.Properties.Resources.SLibImportObjectGerencialValid, string.Join("-", item.OriginalKey), item.nomeArquivo, item.versaoObj.SafeSubstring(0, 5), GARMEREL.Lib.Version.SOLRITRAVersion.CorporeVersion.SafeSubstring(0, 5)));
                    Status = SOLRITRAProcessStatus.Warning;
                }
            }
            catch (Exception ex)
            {
                // Swallows the error so that the batch continues; Exception keeps only the last
                // error, and StatusMessage is set only when Status wasn't already Warning.
                Exception = ex;

                if (Status != SOLRITRAProcessStatus.Warning)
                {
                    Status = SOLRITRAProcessStatus.Warning;
                    StatusMessage = GARMEREL.Lib.Server.Properties.Resources.SLibProcessImportError;
                }

                // When a call is made through reflection, the error is wrapped in
                // TargetInvocationException, so the inner message is the one logged.
                if (ex is System.Reflection.TargetInvocationException)
                    ServerLog.Write("IMPEXP", string.Format(GARMEREL.Lib.Server.Properties.Resources.SLibImportObjectError, string.Join("-", item.OriginalKey), item.nomeArquivo, ex.InnerException.Message));
                else
                    ServerLog.Write("IMPEXP", string.Format(GARMEREL.Lib.Server.Properties.Resources.SLibImportObjectError, string.Join("-", item.OriginalKey), item.nomeArquivo, ex.Message));

            }
        }

        protected override SOLRITRAProcessSupport DoGetProcessSupport()
        {
            return SOLRITRAProcessSupport.Any;
        }
    }
}
