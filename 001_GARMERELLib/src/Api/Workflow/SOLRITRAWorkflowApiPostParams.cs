/*
 * Parameters for a post workflow trigger, carrying a view model beside the server class and
 * trigger names.
 */
namespace GARMEREL.Lib.Api.Workflow
{
    public class SOLRITRAWorkflowApiPostParams : SOLRITRAWorkflowApiParams
    {
        public SOLRITRAWorkflowApiPostParams(string serverClassName, string triggerName, object viewModel) : base(serverClassName, triggerName)
        {
            this.ViewModel = viewModel;
        }

        public object ViewModel { get; set; }
    }
}
