/*
 * Describes per-server limits on splitting a process into slices and converts them to
 * parallelization options. GetSlicingSecurity fetches the item for a job server from a server
 * object created through SOLRITRABroker, disposing it after the call.
 */
namespace GARMEREL.Lib
{
    #region SlicingSecurityItem
    [System.Runtime.Serialization.DataContract()]
    public class SlicingSecurityItem
    {
        [System.Runtime.Serialization.DataMember]
        public int MinSlicingValue { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int MaxSlicingValue { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool CanSliceProcess { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string UserName { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int CodColigada { get; set; }

        /// <summary>
        /// Maps only the slicing flag and the minimum and maximum; UserName and CodColigada are not
        /// carried over.
        /// </summary>
        public ParallelizeClass ToParallelizeOptions()
        {
            return new ParallelizeClass()
            {
                AllowBeParallelize = CanSliceProcess,
                MinimumNumberOfAllowedSplits = MinSlicingValue,
                MaximumNumberOfAllowedSplits = MaxSlicingValue
            };
        }
    }
    public class ParallelizeClass : Interfaces.IRMSParallelizeOptions
    {

        public bool AllowBeParallelize { get; set; }
        public int MinimumNumberOfAllowedSplits { get; set; }
        public int MaximumNumberOfAllowedSplits { get; set; }

        /// <summary>
        /// Always suggests the maximum allowed number of splits.
        /// </summary>
        public int GetSuggestedQuantityOfSplits()
        {
            return MaximumNumberOfAllowedSplits;
        }
    }
    #endregion


    public static class SOLRITRASlicingSecurityClient
    {
        public static SlicingSecurityItem GetSlicingSecurity(string jobServerName)
        {
            // The using block disposes the server object even if the call throws.
            using (IRMSSlicingSecurityServer iSOLRITRASlicingSecurity = SOLRITRABroker.CreateServer<IRMSSlicingSecurityServer>())
            {
                return iSOLRITRASlicingSecurity.GetSlicingSecurity(jobServerName);
            }
        }
    }
}
