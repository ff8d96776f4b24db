/*
 * Reads the stored preference text from GUSRPAR for a given system code and user code, through a
 * DBS object that SOLRITRAUserPrefsServer assigns each time it reaches this module.
 */
using System;
using System.ServiceModel;
using GARMEREL.Lib;
using GARMEREL.Lib.Server;

namespace GARMEREL.Lib.Server
{
    public class SOLRITRAUserPrefsModule : SOLRITRAModule
    {
        public SOLRITRAUserPrefsModule()
        {
        }

        public virtual string GetLines (
            string codSistema,
            string codUsuario)
        {
            System.Diagnostics.Trace.WriteLine ("*** GetLines => Inicio: " + System.DateTime.Now.ToString ());

            // The two codes bind to :1 and :2 in the order given, and ToString turns the query
            // result into the returned text.
            string lines = DBS.QueryValue ("", "SELECT PREFERENCIAS FROM GUSRPAR (NOLOCK) WHERE CODSISTEMA = :1 AND CODUSUARIO = :2", codSistema, codUsuario).ToString ();

            System.Diagnostics.Trace.WriteLine ("*** GetLines => Fim: " + System.DateTime.Now.ToString ());

            return lines;
        }
    }
}
