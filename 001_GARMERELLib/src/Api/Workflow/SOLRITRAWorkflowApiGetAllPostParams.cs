/*
 * Parameters for the Post stage of a get-all workflow trigger. Besides the server class and
 * trigger names, they carry the query and a sequence of view models.
 */
using System.Collections.Generic;

namespace GARMEREL.Lib.Api.Workflow
{
    public class SOLRITRAWorkflowApiGetAllPostParams : SOLRITRAWorkflowApiParams
    {
        public SOLRITRAWorkflowApiGetAllPostParams(string serverClassName, string triggerName, SOLRITRAApiQuery query, IEnumerable<object> viewModels) : base(serverClassName, triggerName)
        {
            this.Query = query;
            this.ViewModels = viewModels;
        }

        public SOLRITRAApiQuery Query { get; set; }
        public IEnumerable<object> ViewModels { get; set; }
    }
}
