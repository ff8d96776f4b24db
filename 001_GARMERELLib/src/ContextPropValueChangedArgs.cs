using System;
using System.Collections.Generic;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Propriedades do contexto que mudaram, com os seus novos valores (na mesma ordem).
    /// </summary>
    [Serializable]
    public class ContextPropValueChangedArgs : EventArgs
    {
        public ContextPropValueChangedArgs()
        {
            ContextPropNames = new List<string>();
            ContextPropNewValues = new List<object>();
        }

        /// <summary>
        /// Nomes das propriedades alteradas.
        /// </summary>
        public List<string> ContextPropNames { get; private set; }

        /// <summary>
        /// Novos valores das propriedades alteradas.
        /// </summary>
        public List<object> ContextPropNewValues { get; private set; }
    }
}
