using System;
using System.Linq;

namespace GARMEREL.Lib.Data
{
    /// <summary>
    /// Possible statuses for an Election
    /// </summary>
    public enum SOLRITRAElectionStatuses
    {
        WaitingForPendingVotes,
        Commited,
        Rollbacked
    }

    /// <summary>
    /// Possible votes inside an election
    /// </summary>
    public enum SOLRITRAVoteOptions
    {
        Commit,
        Rollback
    }

    /// <summary>
    /// Contract to be used by all types of transation consumers
    /// </summary>
    public interface IRMSEligibleTransaction
    {
        /// <summary>
        /// Get the current status for the election
        /// </summary>
        SOLRITRAElectionStatuses CurrentElectionStatus { get; }
        /// <summary>
        /// Get the number of people/resources we are waiting a vote to close the election
        /// </summary>
        int NumberOfNeededVotes { get; }
        /// <summary>
        /// Get the number of votes for commiting the transaction
        /// </summary>
        int NumberOfVotesToCommit { get; }
        /// <summary>
        /// Get the number of votes for rollbacking the transaction
        /// </summary>
        int NumberOfVotesToRollback { get; }
        /// <summary>
        /// Increase the number of votes needed during the election
        /// </summary>
        void IncreaseNumberOfNeededVotes();
        /// <summary>
        /// Vote for commiting the transaction
        /// </summary>
        void VoteCommit();
        /// <summary>
        /// Vote for rollbacking the transaction
        /// </summary>
        void VoteRollback();
    }

    /// <summary>
    /// Contract to be used when a it's necessary to share a same transaction scope
    /// </summary>
    public interface IRMSDataConsumer
    {
        /// <summary>
        /// Object to receive informations from the general transaction informations
        /// </summary>
        IRMSEligibleTransaction EligibleTransaction { get; set; }
    }
}
