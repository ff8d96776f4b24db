/*
 * Declares the callback signature that receives a sender and a DoGetTriggersWorkflowArgs instance.
 */
namespace GARMEREL.Lib
{
    public delegate void DoGetTriggersWorkflowEventHandle(object sender, DoGetTriggersWorkflowArgs args);
}
