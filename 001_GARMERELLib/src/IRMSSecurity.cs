/*
 * Permission state for one user, company and module: allow flags for each action, paired with
 * numeric permission IDs, plus options for signing, file repository and notifications.
 * CheckPermission has one form with no argument and one that takes an ID and returns a flag.
 */
namespace GARMEREL.Lib
{
    public interface IRMSSecurity
    {
        bool AllowColigada { get; }

        bool AllowDelete { get; set; }

        bool AllowDeleteFilter { get; set; }

        bool AllowEdit { get; set; }

        bool AllowEditFilter { get; set; }

        bool AllowInsert { get; set; }

        bool AllowInsertFilter { get; set; }

        bool AllowPrint { get; set; }

        bool AllowValrelinSign { get; set; }

        bool AllowFileRepo { get; set; }

        bool AllowNotificationSlowSqlQuery { get; set; }

        bool AllowNotificationSuggestionImg { get; set; }

        string NotificationSuggestionNameImg { get; set; }

        bool AllowView { get; set; }

        int CodColigada { get; }

        string CodUsuario { get; }

        int DeleteFilterID { get; set; }

        int DeleteID { get; set; }

        int EditFilterID { get; set; }

        int EditID { get; set; }

        /// <summary>
        /// ExecuteId (read-only) and ExecuteID (settable) are separate members that differ only in
        /// letter case.
        /// </summary>
        int ExecuteId { get; }

        int ExecuteID { get; set; }

        int InsertFilterID { get; set; }

        int InsertID { get; set; }

        string Module { get; }

        int PrintID { get; set; }

        int ValrelinSignID { get; set; }

        int SecurityId { get; }

        void CheckPermission();
        bool CheckPermission(int ID);
    }
}
