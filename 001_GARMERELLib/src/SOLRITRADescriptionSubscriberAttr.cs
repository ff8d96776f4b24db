using System;
using System.Reflection;

namespace GARMEREL.Lib
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class SOLRITRADescriptionSubscriberAttr : Attribute
    {

        private Type    _Resources    = null;
        private string  _ResourceName = string.Empty;

        /// <summary>
        /// Description Subscriber Attribute
        /// Atributo utilizado para obter uma descrição dos serviços publicados/esportados
        /// Os textos são extraidos do arquivo de resources do web service
        /// </summary>
        /// <param name="resources">tipo dos Resources</param>
        /// <param name="resourceName">nome do resource para pesquisa</param>
        public SOLRITRADescriptionSubscriberAttr(Type resources, string resourceName)
        {
            _Resources    = resources;
            _ResourceName = resourceName;
        }

        /// <summary>
        /// pesquisa o resource programaticamente
        /// </summary>
        /// <returns></returns>
        private string GetResource()
        {
            var resourceProperty = _Resources.GetProperty(_ResourceName, BindingFlags.NonPublic | BindingFlags.Static);
            if (resourceProperty != null)
                return Convert.ToString(resourceProperty.GetValue(null, null));
            return null;
        }

        public string Description
        {
            get
            {
                string result = GetResource();
                if (!String.IsNullOrEmpty(result))
                    return result;
                return string.Empty;
            }
        }
    }
}
