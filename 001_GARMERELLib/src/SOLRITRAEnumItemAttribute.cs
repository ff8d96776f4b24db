using System;

namespace GARMEREL.Lib {
	/// <summary>
	/// Um atributo de membro de uma enumeração.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
	public class SOLRITRAEnumItemAttribute : Attribute {
		private string _code;
		private string _resourcePath;

		/// <summary>
		/// Construtor básico do atributo.
		/// </summary>
		/// <param name="code">Valor do item da enumeração.</param>
		public SOLRITRAEnumItemAttribute(string code)
			: this(code, null, "") {
		}

		/// <summary>
		/// Construtor complexo do atributo.
		/// </summary>
		/// <param name="code">Valor do item da enumeração.</param>
		/// <param name="resourceType">Tipo do recurso que possui a descrição do item.</param>
		/// <param name="resourceName">Nome ou caminho do campo do recurso que possui a descrição do item.</param>
		public SOLRITRAEnumItemAttribute(string code, Type resourceType, string resourceName) {
			_code = code;
			this.ResourceType = resourceType;
			this.ResourceName = resourceName;
		}

		/// <summary>
		/// Obtêm o tipo do recurso que possui a descrição do item.
		/// </summary>
		[System.Runtime.Serialization.DataMember]
		public Type ResourceType { get; private set; }
		/// <summary>
		/// Obtêm o nome ou caminho do campo do recurso que possui a descrição do item.
		/// </summary>
		[System.Runtime.Serialization.DataMember]
		public string ResourceName { get; private set; }
		/// <summary>
		/// Obtêm o valor do item da enumeração.
		/// </summary>
		[System.Runtime.Serialization.DataMember]
		public string Code {
			get { return _code; }
			private set { _code = value; }
		}
		/// <summary>
		/// Obtêm o caminho do recurso que possui a descrição do item.
		/// </summary>
		[System.Runtime.Serialization.DataMember]
		public string ResourcePath {
			get { return _resourcePath; }
			private set { _resourcePath = value; }
		}
	}
}
