/*
 * Parameters for the Pre stage of a single-item get trigger, holding the id and the query; unlike
 * the Post stage, there is no view model.
 */
namespace GARMEREL.Lib.Api.Workflow
{
    public class SOLRITRAWorkflowApiGetPreParams : SOLRITRAWorkflowApiParams
    {
        public SOLRITRAWorkflowApiGetPreParams(string serverClassName, string triggerName, string id, SOLRITRAApiQuery query) : base(serverClassName, triggerName)
        {
            this.Query = query;
            this.Id = id;
        }

        public string Id { get; set; }
        public SOLRITRAApiQuery Query { get; set; }
    }
}
