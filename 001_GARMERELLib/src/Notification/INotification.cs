/*
 * Declares a notification collector for four kinds of message: informations, errors, warnings and
 * questions. Each kind has a read-only list, a presence flag and a count. Entries go in through
 * per-kind Add methods, and only errors, warnings and informations also have Distinct variants.
 * Whole collectors can be merged with Add or AddDistinct, and the Get methods return the contents
 * as strings.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Notification
{
    #region Interfaces

    public interface INotification
    {
        [DataMember]
        IReadOnlyList<IInformation> Informations { get; }

        [DataMember]
        IReadOnlyList<IError> Errors { get; }

        [DataMember]
        IReadOnlyList<IWarning> Warnings { get; }

        [DataMember]
        IReadOnlyList<IQuestion> Questions { get; }

        [DataMember]
        bool HasAnyNotification { get; }

        [DataMember]
        bool HasInformations { get; }

        [DataMember]
        bool HasErrors { get; }

        [DataMember]
        bool HasWarnings { get; }

        [DataMember]
        bool HasQuestions { get; }

        [DataMember]
        int InformationsCount { get; }

        [DataMember]
        int ErrorsCount { get; }

        [DataMember]
        int WarningsCount { get; }

        [DataMember]
        int QuestionsCount { get; }

        [DataMember]
        int MessagesCount { get; }

        void AddInformation(string description);

        void AddError(string description);

        void AddWarning(string description);

        /// <summary>
        /// Questions have no Distinct variant, unlike the other three kinds.
        /// </summary>
        void AddQuestion(string description);

        void AddErrorDistinct(string description);

        void AddWarningDistinct(string description);

        void AddInformationDistinct(string description);

        void Add(INotification notification);

        void AddDistinct(INotification notification);

        void Clear();

        string GetMessages();

        string GetInformations();

        string GetErrors();

        string GetWarnings();

        string GetQuestions();
    }

    #endregion
}
