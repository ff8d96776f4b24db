/*
 * Describes a workflow model by name, caption, assembly name, full class name and class name. In
 * this code these values are set only through the constructor and are exposed read-only. The type
 * is marked Serializable, and its string form is the caption.
 */
using System;

namespace GARMEREL.Lib.SmartX
{
    [Serializable]
    public class SOLRITRASmartXWorkflowModels
    {
        private string _name;
        private string _caption;
        private string _assemblyName;
        private string _fullNameClass;
        private string _className;

        public SOLRITRASmartXWorkflowModels(string name, string caption, string assemblyName, string fullNameClass, string className)
        {
            _name = name;
            _caption = caption;
            _assemblyName = assemblyName;
            _fullNameClass = fullNameClass;
            _className = className;
        }

        /// <summary>
        /// Leaves every field null, so each property and ToString return null.
        /// </summary>
        public SOLRITRASmartXWorkflowModels()
        {
        }

        public string Name => _name;

        public string Caption => _caption;

        public string AssemblyName => _assemblyName;

        public string FullNameClass => _fullNameClass;

        public string ClassName => _className;

        public override string ToString()
        {
            // Returns the caption as given, which may be null.
            return Caption;
        }
    }
}
