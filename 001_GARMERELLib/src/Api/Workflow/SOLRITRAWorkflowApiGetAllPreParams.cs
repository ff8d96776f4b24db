/*
 * Parameters for the Pre stage of a get-all workflow trigger, carrying only the query besides the
 * server class and trigger names.
 */
namespace GARMEREL.Lib.Api.Workflow
{
    public class SOLRITRAWorkflowApiGetAllPreParams : SOLRITRAWorkflowApiParams
    {
        public SOLRITRAWorkflowApiGetAllPreParams(string serverClassName, string triggerName, SOLRITRAApiQuery query) : base(serverClassName, triggerName)
        {
            this.Query = query;
        }

        public SOLRITRAApiQuery Query { get; set; }
    }
}
