/*
 * Common base for the workflow trigger parameters, holding the server class and trigger names.
 */
namespace GARMEREL.Lib.Api.Workflow
{
    public class SOLRITRAWorkflowApiParams
    {
        public SOLRITRAWorkflowApiParams(string serverClassName, string triggerName)
        {
            this.TriggerName = triggerName;
            this.ServerClassName = serverClassName;
        }

        public string ServerClassName { get; set; }
        /// <summary>
        /// A public field rather than a property, so code that reflects only over properties will
        /// not see it.
        /// </summary>
        public string TriggerName;
    }
    
}
