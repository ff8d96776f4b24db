/*
 * Parameters for a put workflow trigger, carrying a view model beside the server class and trigger
 * names.
 */
namespace GARMEREL.Lib.Api.Workflow
{
    public class SOLRITRAWorkflowApiPutParams : SOLRITRAWorkflowApiParams
    {
        public SOLRITRAWorkflowApiPutParams(string serverClassName, string triggerName, string id, object viewModel) : base(serverClassName, triggerName)
        {
            this.ViewModel = viewModel;
        }

        public object ViewModel { get; set; }
    }
}
