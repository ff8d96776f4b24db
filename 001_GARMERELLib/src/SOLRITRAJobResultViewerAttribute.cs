/*
 * Attribute that can be placed several times on a class to name a viewer type by assembly and full
 * class name. ViewerType resolves that type on first read through SOLRITRABroker.CreateClientType,
 * caches it, and throws SOLRITRAApplicationException with both names when the lookup gives null; a
 * type set directly skips the lookup.
 */
using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
	[System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	[DataContract(Namespace = "http://www.valrelin.com/")]
	[Serializable]
	public class SOLRITRAJobResultViewerAttribute : Attribute
	{
		[DataMember()]
		private readonly string AssemblyName;
		[DataMember()]
		private readonly string FullClassName;

		private Type _viewerType = null;

		public SOLRITRAJobResultViewerAttribute(string assemblyName, string fullClassName)
		{
			this.AssemblyName = assemblyName;
			this.FullClassName = fullClassName;
		}

		[DataMember()]
		public Type ViewerType
		{
			get
			{
				if (_viewerType == null)
				{

					_viewerType = SOLRITRABroker.CreateClientType(this.FullClassName, this.AssemblyName);

					if (_viewerType == null)
						throw new SOLRITRAApplicationException(String.Format(GARMEREL.Lib.Properties.Resources.SLibOTipo0NaoFoiEncontradoNaDLL1, FullClassName, AssemblyName));

				}

				return _viewerType;
			}

			set { _viewerType = value; }
		}
	}
}
