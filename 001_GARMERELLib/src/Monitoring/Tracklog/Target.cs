using System;
using System.Reflection;

namespace GARMEREL.Lib.Monitoring.Tracklog
{
    /// <summary>
    /// Alvo de uma entrada de log: módulo, grupo e funcionalidade (ex.: Login.RmExe.InvalidLogin).
    /// Os alvos são declarados nos módulos de GARMEREL.Lib.TargetLog, a partir de <see cref="ModuleBase"/>.
    /// </summary>
    public sealed class Target
    {
        #region Campos Privados

        private const int NoFeature = -1;

        private readonly Type _module;
        private readonly uint _group;
        private readonly int _feature;
        private string _name;

        #endregion

        #region Construtores

        internal Target(Type module, uint group) : this(module, group, NoFeature)
        {
        }

        private Target(Type module, uint group, int feature)
        {
            _module = module;
            _group = group;
            _feature = feature;
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// Alvo da funcionalidade <paramref name="feature"/> deste grupo.
        /// </summary>
        public Target this[int feature]
        {
            get { return new Target(_module, _group, feature); }
        }

        /// <summary>
        /// Nome do alvo como declarado no módulo (Módulo.Grupo.Funcionalidade).
        /// </summary>
        internal string Name
        {
            get { return _name ?? (_name = ResolveName()); }
        }

        #endregion

        #region Métodos

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Procura, nas classes aninhadas do módulo, o campo público que guarda esta instância.
        /// Sem campo (alvo criado fora de um módulo), usa os números do grupo e da funcionalidade.
        /// </summary>
        private string ResolveName()
        {
            foreach (Type nested in _module.GetNestedTypes(BindingFlags.Public))
            {
                foreach (FieldInfo field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (field.FieldType == typeof(Target) && ReferenceEquals(field.GetValue(null), this))
                        return _module.Name + "." + nested.Name + "." + field.Name;
                }
            }

            return _feature == NoFeature
                ? string.Format("{0}.{1}", _module.Name, _group)
                : string.Format("{0}.{1}.{2}", _module.Name, _group, _feature);
        }

        #endregion
    }
}
