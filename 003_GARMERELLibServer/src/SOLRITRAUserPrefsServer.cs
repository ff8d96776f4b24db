/*
 * Reads and writes a user's preferences in the database: preference text per system and user in
 * GUSRPAR, named grid layouts in GUSRGRIDPREF, ordered linked actions per grid in GGRIDACTIONS,
 * and copy-paste layouts per edit form in GUSRCOPYPASTEPREFS. Each public method calls InitServer
 * before using DBS, and the grid and single-user methods take the user from the current
 * principal's identity name. Writes either check for an existing row and then update, insert or
 * delete it, or load rows into a DataTable, edit them and pass the table to DBS.QueryUpdate. The
 * two-argument GetLines goes instead through SOLRITRAUserPrefsModule, which is created on first
 * use and handed this server's DBS. Most methods write start and end trace lines, usually with the
 * end line in a finally block so it appears even when a query throws.
 */
using System;
using System.Data;
using System.ServiceModel;
using System.Runtime.Serialization;
using System.Web.UI;
using System.Windows.Forms;
using GARMEREL.Lib;
using GARMEREL.Lib.Interfaces;

namespace GARMEREL.Lib.Server {
/// <summary>
/// Acesso a base de dados
/// </summary>
    [SOLRITRAServerInfo()]
    [DataContract(Namespace="http://www.valrelin.com/")]
    [Serializable]
    public class SOLRITRAUserPrefsServer : SOLRITRAServer, IRMSUserPrefsServer, IRMSGridPrefsServer, GARMEREL.Lib.Interfaces.IRMSCopyPastePrefs
    {
        /// <summary>
        /// Created on first use of Module and then kept for the life of this server instance.
        /// </summary>
        SOLRITRAUserPrefsModule _module;

        /// <summary>
        /// Each access runs InitServer and copies this server's current DBS into the module, so the
        /// module queries through the same database object as the server even if DBS changed after
        /// the module was created.
        /// </summary>
        SOLRITRAUserPrefsModule Module {
            get {
                if (_module==null)
                    _module = CreateModule<SOLRITRAUserPrefsModule>();

                InitServer();

                _module.DBS = DBS;

                return _module;
            }

        }

        /// <summary>
        /// Reads the preference text of the calling user for the given system.
        /// </summary>
        public string GetLines (
            string codSistema)
        {
            System.Diagnostics.Trace.WriteLine ("*** GetLines => Inicio: " + System.DateTime.Now.ToString ());

            InitServer ();

            string userID = SOLRITRAContextManager.Principal.Identity.Name;

            // The system code and the principal's name bind to :1 and :2 in that order, and
            // ToString turns the result into the returned text.
            string lines = DBS.QueryValue ("", "SELECT PREFERENCIAS FROM GUSRPAR (NOLOCK) WHERE CODSISTEMA = :1 AND CODUSUARIO = :2", codSistema, userID).ToString ();

            System.Diagnostics.Trace.WriteLine ("*** GetLines => Fim: " + System.DateTime.Now.ToString ());

            return lines;
        }

        /// <summary>
        /// Reads the preferences of an explicitly given user code. The query runs in
        /// SOLRITRAUserPrefsModule.GetLines, reached through Module, which runs InitServer again
        /// and passes DBS along.
        /// </summary>
        public string GetLines (
            string codSistema, string codUsuario)
        {
            InitServer ();

            return Module.GetLines( codSistema, codUsuario);
        }

        /// <summary>
        /// Saves the calling user's preference text for a system as an upsert: it looks for the
        /// GUSRPAR row, then updates that row or inserts a new one.
        /// </summary>
        public void SetLines (
            string codSistema,
            string lines)
        {
            System.Diagnostics.Trace.WriteLine ("*** SetLines => Inicio: " + System.DateTime.Now.ToString ());

            InitServer ();

            // The connection is opened once so the existence check and the write share it, and the
            // finally block closes it even if either query throws.
            DBS.OpenConnection ();

            try
            {
                string userID = SOLRITRAContextManager.Principal.Identity.Name;

                bool fExists = DBS.QueryFind (
                    "SELECT CODUSUARIO FROM GUSRPAR (NOLOCK) " +
                    "WHERE CODSISTEMA = :1 AND CODUSUARIO = :2", codSistema, userID);

                // Arguments follow the order in which placeholders appear in the SQL text, not
                // their numbers. Here :0 gets lines, :RECMODIFIEDBY gets userID, then :1 and :2
                // get the system and the user. In the INSERT below, :0 gets the user instead,
                // matching its first column.
                if (fExists)
                    DBS.QueryExec (
                        "UPDATE GUSRPAR SET PREFERENCIAS = :0, RECMODIFIEDBY = :RECMODIFIEDBY, RECMODIFIEDON = $DATE " +
                        "WHERE CODSISTEMA = :1 AND CODUSUARIO = :2", lines, userID, codSistema, userID);
                else
                    DBS.QueryExec (
                        "INSERT INTO GUSRPAR (CODUSUARIO, CODSISTEMA, PREFERENCIAS, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON)\r\n" +
                        "                          VALUES (:0,:1,:2, :RECCREATEDBY, $DATE, :RECMODIFIEDBY, $DATE)",
                        userID, codSistema, lines, userID, userID);
            }
            finally
            {
                DBS.CloseConnection ();
                System.Diagnostics.Trace.WriteLine ("*** SetLines => Fim: " + System.DateTime.Now.ToString ());
            }
        }

        /// <summary>
        /// Runs the same upsert as the two-argument SetLines, but for an explicitly given user
        /// code, which is also written as the creator and the modifier.
        /// </summary>
        public void SetLines (
            string codSistema,
            string lines,
            string codUsuario)
        {
            System.Diagnostics.Trace.WriteLine ("*** SetLines => Inicio: " + System.DateTime.Now.ToString ());

            InitServer ();

            DBS.OpenConnection ();

            try
            {
                bool fExists = DBS.QueryFind (
                    "SELECT CODUSUARIO FROM GUSRPAR (NOLOCK) \r\n" +
                    "                                         WHERE CODSISTEMA = :1 AND CODUSUARIO = :2", codSistema, codUsuario);

                if (fExists)
                    DBS.QueryExec (
                        "UPDATE GUSRPAR SET PREFERENCIAS = :0, RECMODIFIEDBY = :RECMODIFIEDBY, RECMODIFIEDON = $DATE\r\n" +
                        "                                    WHERE CODSISTEMA = :1 AND CODUSUARIO = :2", lines, codUsuario, codSistema, codUsuario);
                else
                    DBS.QueryExec (
                        "INSERT INTO GUSRPAR (CODUSUARIO, CODSISTEMA, PREFERENCIAS, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON)\r\n" +
                        "                          VALUES (:0,:1,:2, :RECCREATEDBY, $DATE, :RECMODIFIEDBY, $DATE)",
                        codUsuario, codSistema, lines, codUsuario, codUsuario);
            }
            finally
            {
                DBS.CloseConnection ();
                System.Diagnostics.Trace.WriteLine ("*** SetLines => Fim: " + System.DateTime.Now.ToString ());
            }
        }

        /// <summary>
        /// Lists the layout names the calling user has saved for one grid. When no layouts are
        /// saved, the result is an empty array.
        /// </summary>
        public string[] GetGridLayoutNames (
            string gridID)
        {
            System.Diagnostics.Trace.WriteLine ("*** GetGridLayoutNames => Inicio: " + System.DateTime.Now.ToString ());

            try
            {

                InitServer ();

                string userID = SOLRITRAContextManager.Principal.Identity.Name;

                DataTable layouts = DBS.QuerySelect ("GUSRGRIDPREF", "Select LAYOUTNAME \r\n" + 
                                                                     "            From GUSRGRIDPREF (NOLOCK) \r\n" +
                              "            Where CODUSUARIO = :CODUSUARIO\r\n" +
                              "              And GRIDID = :GRIDID",
                              userID, gridID);

                // The array is sized from the row count, and column 0 is LAYOUTNAME, the only
                // column selected.
                string [] layoutNames = new string [layouts.Rows.Count];

                for (int i = 0; i<layouts.Rows.Count; i++)
                    layoutNames [i] = Convert.ToString (layouts.Rows [i] [0]);

                return layoutNames;
            }
            finally
            {
                System.Diagnostics.Trace.WriteLine ("*** GetGridLayoutNames => Fim: " + System.DateTime.Now.ToString ());
            }
        }

        /// <summary>
        /// Returns the stored layout text for one named layout of the calling user on a grid.
        /// </summary>
        public string GetGridLayout (
            string gridID,
            string layoutName)
        {
            System.Diagnostics.Trace.WriteLine ("*** GetGridLayout => Inicio: " + System.DateTime.Now.ToString ());

            try
            {
                InitServer ();

                string userID = SOLRITRAContextManager.Principal.Identity.Name;

                // If the query yields null or DBNull, Convert.ToString makes it an empty string,
                // so StartsWith below never receives null.
                string layoutData = Convert.ToString (
                    DBS.QueryValue ("", "SELECT LAYOUT \r\n" +
                                        "            FROM GUSRGRIDPREF (NOLOCK) \r\n" +
                              "            WHERE CODUSUARIO = :CODUSUARIO \r\n" +
                              "              AND GRIDID = :GRIDID\r\n" +
                              "              AND LAYOUTNAME = :LAYOUTNAME",
                              userID, gridID, layoutName)); 

                // Only one leading question mark is removed before returning: "?ABC" becomes "ABC"
                // and "??ABC" becomes "?ABC". Text without the mark is returned as stored.
                if (layoutData.StartsWith ("?"))
                    layoutData = layoutData.Substring (1);

                return layoutData;
            }
            finally
            {
                System.Diagnostics.Trace.WriteLine ("*** GetGridLayout => Fim: " + System.DateTime.Now.ToString ());
            }
        }

        /// <summary>
        /// Works like GetGridLayout but returns the whole keyed DataTable holding the row, or null
        /// when the user has no such layout.
        /// </summary>
        public DataTable GetGridLayoutRow (string gridID, string layoutName)
        {
            System.Diagnostics.Trace.WriteLine ("*** GetGridLayout => Inicio: " + System.DateTime.Now.ToString ());

            try
            {
                InitServer ();

                string userID = SOLRITRAContextManager.Principal.Identity.Name;

                DataTable dt = DBS.QuerySelectWithKey ("GUSRGRIDPREF", "SELECT * \r\n" +
                                                                   "            FROM GUSRGRIDPREF (NOLOCK) \r\n" +
                              "            WHERE CODUSUARIO = :CODUSUARIO \r\n" +
                              "              AND GRIDID = :GRIDID\r\n" +
                              "              AND LAYOUTNAME = :LAYOUTNAME",
                              userID, gridID, layoutName);

                if (dt != null && dt.Rows.Count > 0)
                {
                    DataRow row = dt.Rows[0];
                    
                    // The same single leading "?" is stripped from the LAYOUT column in place,
                    // inside the returned table. A DBNull layout is left as it is.
                    if (row["LAYOUT"] != DBNull.Value)
                        if (row["LAYOUT"].ToString().StartsWith("?"))
                            row["LAYOUT"] = row["LAYOUT"].ToString().Substring(1);

                    return dt;
                }
                else
                {
                    return null;
                }
            }
            finally
            {
                System.Diagnostics.Trace.WriteLine ("*** GetGridLayoutRow => Fim: " + System.DateTime.Now.ToString ());
            }
        }

        /// <summary>
        /// Saves, replaces or removes a named grid layout for the calling user. A null or empty
        /// gridID returns at once, with no trace and no database access.
        /// </summary>
        public void SetGridLayout (
            string gridID,
            string layoutName,
            string layoutData)
        {
            if (String.IsNullOrEmpty (gridID))
                return;

            System.Diagnostics.Trace.WriteLine ("*** SetGridLayout => Inicio: " + System.DateTime.Now.ToString ());

            try
            {
                InitServer ();

                string userID = SOLRITRAContextManager.Principal.Identity.Name;

                // The connection is opened inside the outer try, so the inner finally closes it
                // while the outer finally still writes the end trace.
                DBS.OpenConnection ();

                try
                {
                    bool fExists = DBS.QueryFind ("SELECT CODUSUARIO \r\n" +
                                                  "              FROM GUSRGRIDPREF (NOLOCK) \r\n" +
                                  "              WHERE CODUSUARIO = :CODUSUARIO\r\n" +
                                  "                AND GRIDID = :GRIDID\r\n" +
                                  "                AND LAYOUTNAME = :LAYOUTNAME", userID, gridID, layoutName);

                    // An existing row is deleted when layoutData is null or empty and updated
                    // otherwise. When no row exists, the insert runs with whatever layoutData was
                    // given.
                    if (fExists)
                    {
                        if (String.IsNullOrEmpty (layoutData))
                            DBS.QueryExec ("DELETE FROM GUSRGRIDPREF\r\n" +
                                  "                  WHERE CODUSUARIO = :CODUSUARIO\r\n" +
                                  "                    AND GRIDID = :GRIDID\r\n" +
                                  "                    AND LAYOUTNAME = :LAYOUTNAME",
                                  userID, gridID, layoutName);
                        else
                            DBS.QueryExec ("UPDATE GUSRGRIDPREF SET LAYOUT = :LAYOUT, RECMODIFIEDBY = :RECMODIFIEDBY, RECMODIFIEDON = $DATE \r\n" +
                              "                WHERE CODUSUARIO = :CODUSUARIO\r\n" +
                              "                  AND GRIDID = :GRIDID\r\n" +
                              "                  AND LAYOUTNAME = :LAYOUTNAME",
                              layoutData, userID, userID, gridID, layoutName);
                    }
                    else
                        DBS.QueryExec ("INSERT INTO GUSRGRIDPREF (CODUSUARIO, GRIDID, LAYOUTNAME, LAYOUT, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) \r\n" +
                              "                  VALUES (:CODUSUARIO, :GRIDID, :LAYOUTNAME, :LAYOUT, :RECCREATEDBY, $DATE, :RECMODIFIEDBY, $DATE)",
                              userID, gridID, layoutName, layoutData, userID, userID);
                }
                finally
                {
                    DBS.CloseConnection ();
                }

            }
            finally
            {
                System.Diagnostics.Trace.WriteLine ("*** SetGridLayout => Fim: " + System.DateTime.Now.ToString ());
            }
        } // SetGridLayout

        /// <summary>
        /// Builds the linked-action settings for a grid. The supervisor flag comes from the
        /// security module for this system, codColigada and user, and the actions are the grid's
        /// GGRIDACTIONS rows in ORDEM order.
        /// </summary>
        public SOLRITRALinkedActionsSettings GetGridActions (
            string codSistema,
            int codColigada,
            string gridID)
        {
            System.Diagnostics.Trace.WriteLine ("*** GetGridActions => Inicio: " + System.DateTime.Now.ToString ());

            try
            {
                InitServer ();

                string userID = SOLRITRAContextManager.Principal.Identity.Name;

                // The security module is created by type name through CreateModule and used only
                // to read the supervisor flag.
                IRMSSecurityUtilsMod secUtils = CreateModule<IRMSSecurityUtilsMod> ("SOLRITRASecurityUtilsMod");

                SOLRITRALinkedActionsSettings settings = new SOLRITRALinkedActionsSettings (
                    secUtils.IsSupervisor (codSistema, codColigada, userID));

                DataTable tbl = DBS.QuerySelect ("GGRIDACTIONS", "SELECT NOMEACTION, CHAVEACTION\r\n" +
                                        "            FROM GGRIDACTIONS (NOLOCK) \r\n"+
                                        "            WHERE GRIDID = :GRIDID\r\n" +
                                        "            ORDER BY ORDEM",
                    gridID);

                foreach (DataRow row in tbl.Rows)
                {
                    SOLRITRALinkedActionsSettings.SOLRITRALinkedAction action = new SOLRITRALinkedActionsSettings.SOLRITRALinkedAction ();

                    action.ActionName = Convert.ToString (row ["NOMEACTION"]);
                    action.ActionKey = Convert.ToString (row["CHAVEACTION"]);
                    // A stored key of "$" stands for an empty key, which reverses the substitution
                    // that SetGridActions makes when saving.
                    if (String.Compare(action.ActionKey, "$") == 0)
                        action.ActionKey = "";
                    settings.Actions.Add (action);
                }

                return settings;
            }
            finally
            {
                System.Diagnostics.Trace.WriteLine ("*** GetGridActions => Fim: " + System.DateTime.Now.ToString ());
            }
        }

        /// <summary>
        /// Makes the GGRIDACTIONS rows for the grid match settings.Actions. Rows are matched by
        /// action name, numbered by list position, given the action's key, added when missing and
        /// deleted when no longer listed. One DBS.QueryUpdate runs, and only if something changed.
        /// </summary>
        public void SetGridActions (
            string gridID,
            SOLRITRALinkedActionsSettings settings)
        {
            System.Diagnostics.Trace.WriteLine ("*** SetGridActions => Inicio: " + System.DateTime.Now.ToString ());

            try
            {
                InitServer ();

                DataTable tbl = DBS.QuerySelect ("GGRIDACTIONS", "SELECT GRIDID, NOMEACTION, ORDEM, CHAVEACTION\r\n" +
                                                      "            FROM GGRIDACTIONS (NOLOCK) \r\n" +
                                                      "            WHERE GRIDID = :GRIDID",
                                        gridID);

                bool fUpdate = false;

                for (int i = 0; i<settings.Actions.Count; i++)
                {
                    SOLRITRALinkedActionsSettings.SOLRITRALinkedAction action = settings.Actions [i];

                    // Single quotes in the name are doubled because DataTable.Select parses the
                    // filter as an expression, and a null name is searched as an empty string. If
                    // two actions share a name, the later one finds the row the earlier one
                    // matched or added, and overwrites its order and key.
                    DataRow [] founds = tbl.Select (String.Format ("NOMEACTION = '{0}'", (action.ActionName ?? String.Empty).Replace ("'", "''")));

                    DataRow row;

                    if (founds.Length > 0)
                        row = founds [0];
                    else
                    {
                        // The new row stays detached until the end of this iteration, so its
                        // columns are filled before it joins the table.
                        row = tbl.NewRow ();
                        row ["GRIDID"] = gridID;
                        row ["NOMEACTION"] = action.ActionName;
                        fUpdate = true;
                    }

                    // ORDEM holds the 1-based list position: the third action, at i = 2, must hold
                    // 3. A null or different value is rewritten.
                    if (row ["ORDEM"] == DBNull.Value || Convert.ToInt32 (row ["ORDEM"]) != i + 1)
                    {
                        row ["ORDEM"] = i+1;
                        fUpdate = true;
                    }

                    // A null or empty key is stored as "$". This also changes ActionKey on the
                    // caller's own action object.
                    if (String.IsNullOrEmpty (action.ActionKey))
                        action.ActionKey = "$";

                    if (String.Compare (Convert.ToString (row ["CHAVEACTION"]), action.ActionKey)!=0)
                    {
                        row ["CHAVEACTION"] = action.ActionKey;
                        fUpdate = true;
                    }

                    if (row.RowState == DataRowState.Detached)
                        tbl.Rows.Add (row);
                }

                // excluir os que nao forem necessarios
                for (int i = tbl.Rows.Count - 1; i>=0; i--)
                {
                    // The loop walks backwards so deleting a row never shifts the index of rows
                    // not yet visited. Each table row is compared by name with every listed
                    // action, and a row that matches none is marked for deletion.
                    string actionName = Convert.ToString (tbl.Rows [i] ["NOMEACTION"]);

                    bool fDelete = true;

                    foreach (SOLRITRALinkedActionsSettings.SOLRITRALinkedAction action in settings.Actions)
                        if (String.Compare (action.ActionName, actionName) == 0)
                        {
                            fDelete = false;
                            break;
                        }

                    if (fDelete)
                    {
                        tbl.Rows [i].Delete ();
                        fUpdate = true;
                    }
                }

                // Skips the database write when every row already matched the list.
                if (fUpdate)
                    DBS.QueryUpdate (tbl);

            }
            finally
            {
                System.Diagnostics.Trace.WriteLine ("*** SetGridActions => Fim: " + System.DateTime.Now.ToString ());
            }
        }

        #region IRMSCopyPastePrefs Members

        /// <summary>
        /// These are explicit interface members, callable only through IRMSCopyPastePrefs. Unlike
        /// the grid methods, they take the user name as a parameter instead of reading it from the
        /// principal. This one returns the LAYOUT for the user and edit form as a string.
        /// </summary>
        string IRMSCopyPastePrefs.GetCopyPastePrefsLayout(string editFormName, string userName)
        {
            System.Diagnostics.Trace.WriteLine("*** GetCopyPastePrefsLayout => Inicio: " + System.DateTime.Now.ToString());

            try
            {
                InitServer();

                return DBS.QueryValue(String.Empty, "SELECT GUSRCOPYPASTEPREFS.LAYOUT\r\n" +
                                            "            FROM   GUSRCOPYPASTEPREFS (NOLOCK)\r\n" +
                                            "            WHERE  GUSRCOPYPASTEPREFS.CODUSUARIO = :CODUSUARIO\r\n" +
                                            "              AND  GUSRCOPYPASTEPREFS.EDITFORMNAME = :EDITFORMNAME",
                                            userName, editFormName).ToString();
            }
            finally
            {
                System.Diagnostics.Trace.WriteLine("*** GetCopyPastePrefsLayout => Fim: " + System.DateTime.Now.ToString());
            }
        }

        /// <summary>
        /// Upserts the copy-paste layout through a DataTable. It loads the matching row, or fills a
        /// new row with the user and form and adds it, then sets LAYOUT and lets DBS.QueryUpdate
        /// write the change.
        /// </summary>
        void IRMSCopyPastePrefs.SetCopyPastePrefsLayout(string editFormName, string userName, string layout)
        {
            System.Diagnostics.Trace.WriteLine("*** GetCopyPastePrefsLayout => Inicio: " + System.DateTime.Now.ToString());

            try
            {
                InitServer();

                // :USERNAME binds first, to userName, and :EDITFORMNAME binds second, to
                // editFormName.
                DataTable tbl = DBS.QuerySelect("GUSRCOPYPASTEPREFS", "SELECT  GUSRCOPYPASTEPREFS.EDITFORMNAME,\r\n" +
                                                                           "                    GUSRCOPYPASTEPREFS.CODUSUARIO,\r\n" +
                                                                           "                    GUSRCOPYPASTEPREFS.LAYOUT\r\n\r\n" +
                                                     "            FROM    GUSRCOPYPASTEPREFS (NOLOCK)\r\n\r\n" +
                                                     "            WHERE   GUSRCOPYPASTEPREFS.CODUSUARIO = :USERNAME\r\n" +
                                                     "              AND   GUSRCOPYPASTEPREFS.EDITFORMNAME = :EDITFORMNAME",
                                                    userName, editFormName);

                // NewRow is called before the check. When a row already exists, this detached row
                // is replaced by the loaded one and never added to the table.
                DataRow row = tbl.NewRow();

                if (tbl.Rows.Count > 0)
                    row = tbl.Rows[0];
                else
                {
                    row["CODUSUARIO"] = userName;
                    row["EDITFORMNAME"] = editFormName;
                    tbl.Rows.Add(row);
                }

                row["LAYOUT"] = layout;

                DBS.QueryUpdate(tbl);
            }

            finally
            {
                System.Diagnostics.Trace.WriteLine("*** GetCopyPastePrefsLayout => Fim: " + System.DateTime.Now.ToString());
            }
        }

        #endregion
    }
}
