/*
 * Parameters for a delete workflow trigger, adding the target id to the server class and trigger
 * names.
 */
namespace GARMEREL.Lib.Api.Workflow
{
    public class SOLRITRAWorkflowApiDeleteParams : SOLRITRAWorkflowApiParams
    {
        public SOLRITRAWorkflowApiDeleteParams(string serverClassName, string triggerName, string id) : base(serverClassName, triggerName)
        {
            this.Id = id;
        }

        public string Id { get; set; }
    }
}
