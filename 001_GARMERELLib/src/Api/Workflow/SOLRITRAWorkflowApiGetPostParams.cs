/*
 * Parameters for the Post stage of a single-item get trigger: the id, the query and one view
 * model, in addition to the server class and trigger names.
 */
namespace GARMEREL.Lib.Api.Workflow
{
    public class SOLRITRAWorkflowApiGetPostParams : SOLRITRAWorkflowApiParams
    {
        public SOLRITRAWorkflowApiGetPostParams(string serverClassName, string triggerName, string id, SOLRITRAApiQuery query, object viewModel) : base(serverClassName, triggerName)
        {
            this.Query = query;
            this.Id = id;
            this.ViewModel = viewModel;
        }

        public string Id { get; set; }
        public SOLRITRAApiQuery Query { get; set; }
        public object ViewModel { get; set; }
    }
}
