/*
 * Describes whether a job may be split to run in parallel, and into how many parts.
 */
namespace GARMEREL.Lib.Interfaces
{
    public interface IRMSParallelizeOptions
    {
        bool AllowBeParallelize { get; }

        int MinimumNumberOfAllowedSplits { get; }

        int MaximumNumberOfAllowedSplits { get; }

        int GetSuggestedQuantityOfSplits();
    }
}
