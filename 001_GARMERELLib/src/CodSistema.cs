/*
 * Constant system codes: single-character codes, two semicolon-separated lists built from them,
 * and longer multi-character codes.
 */
namespace GARMEREL.Lib
{
    /// <summary>
    /// These are const fields, so their values are copied into calling assemblies at compile time,
    /// and changing one means rebuilding those callers.
    /// </summary>
    public static class CodSistema
    {
        public const string Pto = "A";
        public const string Tst = "B";
        public const string Ctb = "C";
        public const string Fis = "D";
        public const string Acd = "E";
        public const string Fin = "F";
        public const string Glb = "G";
        public const string CRM = "H";
        public const string Pat = "I";
        public const string Cvn = "J";
        public const string PCP = "K";
        public const string Bib = "L";
        public const string Prj = "M";
        public const string Mnt = "N";
        public const string Sau = "O";
        public const string Fop = "P";
        public const string Edu = "S";
        /// <summary>
        /// Est, Cmp, Ctr and Mov share the value T, just as Glb and Con share G and Rhu and Smt
        /// share V. A comparison on the code alone cannot tell the members of each group apart.
        /// </summary>
        public const string Est = "T";
        public const string Cmp = "T";
        public const string Ctr = "T";
        public const string Mov = "T";
        public const string Uni = "U";
        public const string Rhu = "V";
        public const string Smt = "V";
        public const string Prt = "W";
        public const string Imb = "X";
        public const string Acp = "Y";
        public const string Con = "G";
        public const string Cst = "Z";
        public const string Gch = "0";
        public const string Sso = "R";
        /// <summary>
        /// Entries are single-character codes joined by semicolons, with no trailing separator.
        /// </summary>
        public const string All = "A;B;C;D;E;F;G;H;I;J;K;L;M;N;O;P;S;T;U;V;W;X;Y;Z;0";
        public const string AllEdu = "E;S";

        /// <summary>
        /// Unlike the codes above, these are multi-character strings and do not appear in All or
        /// AllEdu.
        /// </summary>
        public const string MeuRH = "MEURH";
        public const string EduConnect = "EDUC";
        public const string EduPortal = "EDUP";
        public const string EduPortalCandidato = "EDUPC";
        public const string TOPMobile = "TOPM";
        public const string ImbPDC = "IMBPDC";
        public const string ImbPVI = "IMBPVI";
        public const string EduParceiros = "EDUPARCEIROS";
    }
}
