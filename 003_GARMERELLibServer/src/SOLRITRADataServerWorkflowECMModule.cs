/*
 * Links data-server workflows to a Fluig process server. It reads a process's states, loads the
 * locally configured state rows for an instance's active states, and starts a new process instance
 * from a data row. Each Fluig call opens an IRMSFluigServer through SOLRITRABroker inside a using
 * block, so that connection is disposed after the one request. Starting an instance fills the
 * comments by replacing {column} tags in the workflow's subject and text with the row's values.
 * The primary-key and expand-flagged columns are sent as card data. All instances share the tag
 * regex through a static cache.
 */
using GARMEREL.Lib.Cache;
using GARMEREL.Lib.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;

namespace GARMEREL.Lib.Server
{
    public class SOLRITRADataServerWorkflowECMModule : SOLRITRAModule, IRMSDataServerWorkflowModule
    {
        private const string REGEX_ENTRE_CHAVES_KEY = "REGEXENTRECHAVESKEY";
        /// <summary>
        /// Static and created with no isolation, so every instance of this module shares the one
        /// Regex stored under REGEX_ENTRE_CHAVES_KEY.
        /// </summary>
        private static readonly IRMSCacheService cacheRegexEntreChaves = CacheService.CreateCache(typeof(SOLRITRADataServerWorkflowECMModule), "cacheRegexEntreChaves", CacheIsolation.NoIsolation, false);

        /// <summary>
        /// Returns an empty list when the workflow is not an ECM workflow; otherwise each Fluig
        /// state becomes an ECM state whose StateName and Caption are both the Fluig name.
        /// </summary>
        public SOLRITRADataServerWorkflowStateList LoadWorkflowStates(SOLRITRADataServerWorkflow workflow)
        {
            SOLRITRADataServerWorkflowStateList lret = new SOLRITRADataServerWorkflowStateList();
            if (workflow is SOLRITRADataServerECMWorkflow)
            {
                SOLRITRADataServerECMWorkflow wf = (SOLRITRADataServerECMWorkflow)workflow;
                List<SOLRITRAFluigWorkflowState> states = null;
                using (IRMSFluigServer server = SOLRITRABroker.CreateServer<IRMSFluigServer>("SOLRITRAFluigServer"))
                {
                    states = server.GetWorkflowStates(wf.CompanyId, wf.ProcessId);
                }
                foreach (SOLRITRAFluigWorkflowState s in states)
                {
                    SOLRITRADataServerECMWorkflowState state = new SOLRITRADataServerECMWorkflowState();
                    state.StateId = s.StateId;
                    state.StateName = s.Name;
                    state.Caption = s.Name;
                    lret.Add(state);
                }
            }
            return lret;
        }

        /// <summary>
        /// Collects the configured GDATASERVERWORKFLOWSTATE rows for each state id Fluig reports as
        /// active. An active state with no configured row adds nothing, and one with several rows
        /// adds several entries. The cast throws InvalidCastException for instances that are not
        /// ECM instances.
        /// </summary>
        public SOLRITRADataServerWorkflowStateList LoadCurrentStateConditions(SOLRITRADataServerWorkflowInstance workflowInstance)
        {
            SOLRITRADataServerWorkflowStateList lret = new SOLRITRADataServerWorkflowStateList();
            SOLRITRADataServerECMWorkflowInstance ecmWorkflowInstance = (SOLRITRADataServerECMWorkflowInstance)workflowInstance;
            List<int> states = null;
            using (IRMSFluigServer server = SOLRITRABroker.CreateServer<IRMSFluigServer>("SOLRITRAFluigServer"))
            {
                states = server.GetActiveStates(ecmWorkflowInstance.CompanyId, ecmWorkflowInstance.ProcessInstanceID, (string)null);
            }
            foreach (int s in states)
            {
                using (DataTable dtWfState = DBS.QuerySelect("GDATASERVERWORKFLOWSTATE", @"SELECT GDATASERVERWORKFLOWSTATE.IDDATASERVERWORKFLOWSTATE, GDATASERVERWORKFLOWSTATE.IDDATASERVERWORKFLOW, 
        GDATASERVERWORKFLOWSTATE.CONDICAOBLOQUEIO, GDATASERVERWORKFLOWSTATE.BLOQUEAREDICAO, 
        GDATASERVERWORKFLOWSTATE.BLOQUEARPROCESSOS, GDATASERVERWORKFLOWSTATE.ACTIONPROCESSOS, 
        GDATASERVERWORKFLOWSTATE.SERVERPROCESSOS, GDATASERVERWORKFLOWSTATE.CODCOLIGADATAREFA, 
        GDATASERVERWORKFLOWSTATE.CODTIPOATENDTAREFA, GDATASERVERWORKFLOWSTATE.CODTAREFA, 
        GDATASERVERWORKFLOWSTATE.FLUIGSTATEID, GDATASERVERWORKFLOWSTATE.FLUIGSTATENAME,
        GDATASERVERWORKFLOWSTATE.RECCREATEDBY, GDATASERVERWORKFLOWSTATE.RECCREATEDON, 
        GDATASERVERWORKFLOWSTATE.RECMODIFIEDBY, GDATASERVERWORKFLOWSTATE.RECMODIFIEDON FROM GDATASERVERWORKFLOWSTATE (NOLOCK)
            WHERE IDDATASERVERWORKFLOW = :IDDATASERVERWORKFLOW
              AND FLUIGSTATEID = :FLUIGSTATEID", new object[] { workflowInstance.IdWorkflow, s }))
                {
                    foreach (DataRow row in dtWfState.Rows)
                    {
                        SOLRITRADataServerCRMWorkflowState state = new SOLRITRADataServerCRMWorkflowState();
                        state.LoadFromRow(row);
                        lret.Add(state);
                    }
                }
            }
            return lret;
        }

        /// <summary>
        /// Starts the Fluig process on behalf of the workflow's ColleagueId or, when that is empty,
        /// the context's user, and returns an active instance record that links the row to the new
        /// process instance id.
        /// </summary>
        public SOLRITRADataServerWorkflowInstance GenerateRecordWorkflowFlow(SOLRITRAContext context, SOLRITRADataServerWorkflow workflow, DataRow row)
        {
            SOLRITRADataServerECMWorkflow wf = (SOLRITRADataServerECMWorkflow)workflow;

            SOLRITRAFluigProcessStartParams startParams = new SOLRITRAFluigProcessStartParams();
            startParams.CompanyId = wf.CompanyId;
            startParams.ProcessId = wf.ProcessId;
            startParams.UserId = string.IsNullOrEmpty(wf.ColleagueId) ? context.CodUsuario : wf.ColleagueId;

            // The comments hold an optional subject line (resource caption plus the substituted
            // subject, ending in a newline) followed by the substituted text with no trailing
            // newline; an empty subject or text leaves its part out.
            System.Text.StringBuilder comments = new System.Text.StringBuilder();
            if (!String.IsNullOrEmpty(workflow.Subject))
                comments.AppendLine(GARMEREL.Lib.Server.Properties.Resources.SLibCaptionSubject + SubstituiTagsNoTextoPorCamposDoRegistro(workflow.Subject, row));

            List<string[]> fields = new List<string[]>();

            if (!String.IsNullOrEmpty(workflow.Text))
                comments.Append(SubstituiTagsNoTextoPorCamposDoRegistro(workflow.Text, row));

            startParams.Comments = comments.ToString();
            // Card data is one [name, value] pair per column that is in the primary key or has
            // TypeExpand set; Convert.ToString turns DBNull into an empty string. With no table,
            // CardData is an empty array.
            if (row.Table != null)
            {
                System.Collections.Generic.List<DataColumn> lpk = new System.Collections.Generic.List<DataColumn>();
                lpk.AddRange(row.Table.PrimaryKey);

                foreach (DataColumn col in row.Table.Columns)
                    if (SOLRITRAConvert.ToBoolean(DataProps.GetProps(col, ColProps.TypeExpand)) || lpk.Contains(col))
                        fields.Add(new string[] { col.ColumnName, Convert.ToString(row[col]) });
            }
            startParams.CardData = fields.ToArray();

            int processInstanceId = 0;
            using (IRMSFluigServer server = SOLRITRABroker.CreateServer<IRMSFluigServer>("SOLRITRAFluigServer"))
            {
                processInstanceId = server.CreateInstance(startParams);
            }

            SOLRITRADataServerECMWorkflowInstance workflowInstance = new SOLRITRADataServerECMWorkflowInstance();
            workflowInstance.ActionName = workflow.ActionName;
            workflowInstance.Active = true;
            workflowInstance.DataServerName = workflow.DataServerName;
            workflowInstance.IdWorkflow = workflow.Id;
            // Stored as a semicolon-joined key string so the instance can be matched back to its
            // record.
            workflowInstance.RecordPK = GetRowPrimaryKeyText(row);
            workflowInstance.ProcessInstanceID = processInstanceId;
            workflowInstance.CompanyId = wf.CompanyId;

            return workflowInstance;
        }

        /// <summary>
        /// Joins the key values in PrimaryKey order, for example keys 1 and 42 give "1;42"; a table
        /// with no primary key gives an empty string.
        /// </summary>
        private string GetRowPrimaryKeyText(DataRow row)
        {
            StringBuilder pks = new StringBuilder();
            foreach (DataColumn col in row.Table.PrimaryKey)
            {
                if (pks.Length > 0)
                    pks.Append(";");
                pks.Append(row[col]);
            }
            return pks.ToString();
        }

        /// <summary>
        /// Replaces each {name} tag that names a column of the row with the value's ToString, or
        /// with an empty string when the value is null. Tags naming unknown columns stay as
        /// written, so "Order {ID} {X}" with ID = 7 and no column X becomes "Order 7 {X}".
        /// </summary>
        private String SubstituiTagsNoTextoPorCamposDoRegistro(String pTextoOriginalComTags, DataRow pRegistroSelecionado)
        {
            // On a cache miss the regex is built and stored, so later calls reuse the same
            // instance. The lazy .*? makes "{A}{B}" two matches instead of one spanning both.
            var regexEntreChavesService = cacheRegexEntreChaves.Get<Regex>(REGEX_ENTRE_CHAVES_KEY);
            if (regexEntreChavesService == null)
            {
                regexEntreChavesService = new Regex("\\{(.*?)\\}");
                cacheRegexEntreChaves.Put<Regex>(REGEX_ENTRE_CHAVES_KEY, regexEntreChavesService);
            }
            String textoComSubstituicaoDeTags = pTextoOriginalComTags;
            // Matches come from the original text while replacements go to the working copy.
            // String.Replace changes every occurrence of a tag at once, so a repeated tag finds
            // nothing left to replace on its later matches.
            MatchCollection valoresEncontradosEntreChaves = regexEntreChavesService.Matches(pTextoOriginalComTags);
            foreach (Match valorEncontradoEntreChave in valoresEncontradosEntreChaves)
            {
                if (pRegistroSelecionado.Table.Columns.Contains(GetNomeColuna(valorEncontradoEntreChave.Value)))
                {
                    if (!pRegistroSelecionado.IsNull(GetNomeColuna(valorEncontradoEntreChave.Value)))
                        textoComSubstituicaoDeTags = textoComSubstituicaoDeTags.Replace(valorEncontradoEntreChave.Value, pRegistroSelecionado[GetNomeColuna(valorEncontradoEntreChave.Value)].ToString());
                    else
                        textoComSubstituicaoDeTags = textoComSubstituicaoDeTags.Replace(valorEncontradoEntreChave.Value, string.Empty);
                }
            }
            return textoComSubstituicaoDeTags;
        }

        /// <summary>
        /// Strips the surrounding braces, for example "{ID}" gives "ID" and "{}" gives an empty
        /// string. Every regex match starts and ends with a brace, so the length is at least 2.
        /// </summary>
        private String GetNomeColuna(String pValorEncontradoNaTag)
        {
            return pValorEncontradoNaTag.Substring(1, (pValorEncontradoNaTag.Length - 2));
        }
    }
}
