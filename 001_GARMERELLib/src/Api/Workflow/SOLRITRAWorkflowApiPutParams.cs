/*
 * Same shape as the patch parameters: an id and an untyped view model stored alongside the server
 * class and trigger names.
 */
namespace GARMEREL.Lib.Api.Workflow
{
    public class SOLRITRAWorkflowApiPutParams : SOLRITRAWorkflowApiParams
    {
        public SOLRITRAWorkflowApiPutParams(string serverClassName, string triggerName, string id, object viewModel) : base(serverClassName, triggerName)
        {
            this.Id = id;
            this.ViewModel = viewModel;
        }

        public string Id { get; set; }

        public object ViewModel { get; set; }
    }
}
