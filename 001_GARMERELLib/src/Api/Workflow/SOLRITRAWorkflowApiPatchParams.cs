/*
 * Parameters for a patch workflow trigger, carrying a view model in addition to the server class
 * and trigger names.
 */
namespace GARMEREL.Lib.Api.Workflow
{
    public class SOLRITRAWorkflowApiPatchParams : SOLRITRAWorkflowApiParams
    {
        public SOLRITRAWorkflowApiPatchParams(string serverClassName, string triggerName, string id, object viewModel) : base(serverClassName, triggerName)
        {
            this.ViewModel = viewModel;
        }

        public object ViewModel { get; set; }
    }
}
