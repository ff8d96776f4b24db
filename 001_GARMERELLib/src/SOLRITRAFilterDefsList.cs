using System;
using System.Collections.ObjectModel;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Lista das definições de entrada (<see cref="SOLRITRAFilterDefs"/>) dos campos de um filtro.
    /// Cada definição conhece a lista que a contém (<see cref="SOLRITRAFilterDefs.Owner"/>).
    /// </summary>
    public class SOLRITRAFilterDefsList : Collection<SOLRITRAFilterDefs>
    {
        #region Métodos públicos

        /// <summary>
        /// Cria a definição do campo, já ligada a esta lista, e a inclui.
        /// </summary>
        public SOLRITRAFilterDefs Add(string fieldName)
        {
            SOLRITRAFilterDefs defs = new SOLRITRAFilterDefs(this);
            defs.FieldName = fieldName;
            Add(defs);
            return defs;
        }

        /// <summary>
        /// Definição do campo informado (sem diferenciar maiúsculas), ou null.
        /// </summary>
        public SOLRITRAFilterDefs this[string fieldName]
        {
            get
            {
                foreach (SOLRITRAFilterDefs defs in this)
                    if (string.Equals(defs.FieldName, fieldName, StringComparison.OrdinalIgnoreCase))
                        return defs;
                return null;
            }
        }

        #endregion
    }
}
