/*
 * Holds one table and column permission and derives deny flags from its text fields. Instances
 * compare equal by table and column name regardless of case, so hashed sets treat duplicates as
 * one.
 */
using GARMEREL.Lib.Data.ORM;

namespace GARMEREL.Lib.Server.FieldLevelSecurity
{
    public class FieldLevelSecurityInfo : SOLRITRABaseORMDataModel
    {
        public string TableName { get; set; }
        public string ColumnName { get; set; }
        /// <summary>
        /// Only the exact value "F" denies. Null, lowercase "f" or any other value leaves the
        /// column allowed.
        /// </summary>
        public bool DenyEdit { get { return this.PodeAlterar == "F"; } }
        public bool DenyView { get { return this.PodeConsultar == "F"; } }

        public string PodeConsultar { get; set; }
        public string PodeAlterar { get; set; }

        private string FieldIdentity
        {
            get
            {
                return (this.TableName + this.ColumnName).ToUpper();
            }
        }

        public override bool Equals(object obj)
        {
            // Runtime types must match exactly, so a subclass instance never equals a base
            // instance.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            var other = obj as FieldLevelSecurityInfo;
            return this.FieldIdentity.Equals(other.FieldIdentity);
        }

        public override int GetHashCode()
        {
            return this.FieldIdentity.GetHashCode();
        }
    }
}
