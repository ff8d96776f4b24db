using System;
using System.Collections.Generic;
using System.Text;
using System.Resources;
using System.Reflection;
using System.Threading;
using System.Linq;

namespace GARMEREL.Lib {

	/// <summary>
	/// Um classe facilita a administração dos diversos valores e descrições da enumeração.
	/// </summary>
	/// <typeparam name="TEnumType">Tipo da enumeração.</typeparam>
	public abstract class SOLRITRAEnum<TEnumType> : SOLRITRAEnumBase {

		#region Tipos privados de membros de um atributo
		private enum AttributeMember {
			/// <summary>
			/// Membro que representa o código do item.
			/// </summary>
			Code,
			/// <summary>
			/// Membro que representa a descrição do item.
			/// </summary>
			Description
		}
		#endregion

		#region Membros estáticos públicos
		/// <summary>
		/// Enumera os tipos.
		/// </summary>
		public static object[] Enums {
			get {
				string[] names = System.Enum.GetNames(typeof(TEnumType));
				object[] result = new object[names.Length];
				for (int e = 0; e < result.Length; e++) {
					string name = names[e];
					result[e] = System.Enum.Parse(typeof(TEnumType), name);
				}
				return result;
			}
		}

		/// <summary>
		/// Rtorna a lista de códigos.
		/// </summary>
		public static string[] Codes {
			get {
				return GetAttributeMembers(AttributeMember.Code);
			}
		}

		/// <summary>
		/// Retorna a lista de descrições.
		/// </summary>
		public static string[] Descriptions {
			get {
				return GetAttributeMembers(AttributeMember.Description);
			}
		}

		/// <summary>
		/// Retorna a descrição do item da enumeração.
		/// </summary>
		/// <param name="value">Um item da enumeração.</param>
		/// <returns>Uma string que representa a descrição do item.</returns>
		public static string Description(TEnumType value) {
			return GetAttributeMember(value, AttributeMember.Description);
		}

		/// <summary>
		/// Retorna a descrição de um item da enumeração dado o seu código.
		/// </summary>
		/// <param name="code">Código do item.</param>
		/// <returns>Uma string que representa a descrição do item.</returns>
		public static string Description(string code) {
			return SOLRITRAEnum<TEnumType>.Description(SOLRITRAEnum<TEnumType>.Enum(code));
		}

		/// <summary>
		/// Retorna o valor do item da enumeração.
		/// </summary>
		/// <param name="value">Um item da enumeração.</param>
		/// <returns>Uma string que representa o valor do item.</returns>
		public static string Code(TEnumType value) {
			return GetAttributeMember(value, AttributeMember.Code);
		}

		/// <summary>
		/// Retorna o item da enumeração dado um código.
		/// </summary>
		/// <param name="code">Uma string que representa o código do item.</param>
		/// <returns>O item da enumeração.</returns>
		public static TEnumType Enum(string code) {
			TEnumType enumType = default(TEnumType);

			if (!string.IsNullOrEmpty(code)) {
				FieldInfo[] fields = GetEnumMembers();

				foreach (FieldInfo field in fields) {
					SOLRITRAEnumItemAttribute att = SOLRITRAReflectionUtils.GetAtrribute<SOLRITRAEnumItemAttribute>(field);
					if (att != null) {
						if (string.Compare(SOLRITRAEnum<TEnumType>.GetAttribute(att, AttributeMember.Code), code) == 0) {
							enumType = (TEnumType)System.Enum.Parse(typeof(TEnumType), field.Name);
							break;
						}
					}
				}
			}

			return enumType;
		}

		/// <summary>
		/// Retorna a lista de códigos dos itens da enumeração.
		/// </summary>
		public static string CodeList {
			get {
				return (Codes == null ? "" : String.Join(";", Codes));
			}
		}

		/// <summary>
		/// Retorna a lista de descrições dos itens da enumeração.
		/// </summary>
		public static string DescriptionList {
			get {
				return (Descriptions == null ? "" : String.Join(";", Descriptions));
			}
		}
		#endregion

		#region Membros estáticos privados

		private static string GetResource(SOLRITRAEnumItemAttribute att) {
			string resourceType = string.Empty;
			String resourceName = string.Empty;

			if (att.ResourceType != null
				&& !string.IsNullOrEmpty(att.ResourceName)) {
				if (att.ResourceType == typeof(string))
					return att.ResourceName;

				resourceType = att.ResourceType.FullName;
				resourceName = att.ResourceName;
			}
			else if (!string.IsNullOrEmpty(att.ResourcePath)) {
				string ns = typeof(TEnumType).Namespace;
				int idx = att.ResourcePath.LastIndexOf('.');

				resourceType = ns + "." + att.ResourcePath.Substring(0, idx);
				resourceName = att.ResourcePath.Substring(idx + 1);
			}

			if (string.IsNullOrEmpty(resourceType)
				|| string.IsNullOrEmpty(resourceName))
				return string.Empty;

			string cacheKey = resourceType + ";"
							+ resourceName + ";"
							+ typeof(TEnumType).Assembly.FullName + ";"
							+ Thread.CurrentThread.CurrentUICulture.DisplayName;

			string value = SOLRITRAEnumBase.ResourceCache.Get<String>(cacheKey);
			if (value != null) return value;

			// A classe de recursos sabe sob que nome o .resources foi embutido (o da Lib é "RM.Lib.Properties.Resources")
			ResourceManager mgr = att.ResourceType?.GetProperty("ResourceManager", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null, null) as ResourceManager
				?? new ResourceManager(
										resourceType,
										typeof(TEnumType).Assembly
					);
			value = mgr.GetString(resourceName);
			SOLRITRAEnumBase.ResourceCache.Put<String>(cacheKey, value);

			return value;
		}

		private static string GetAttribute(SOLRITRAEnumItemAttribute att, AttributeMember attMember) {
			string value;

			switch (attMember) {
				case AttributeMember.Code:
					value = att.Code;
					break;
				case AttributeMember.Description:
					value = SOLRITRAEnum<TEnumType>.GetResource(att);
					break;
				default:
					value = string.Empty;
					break;
			}

			return value;
		}

		private static string GetAttributeMember(TEnumType value, AttributeMember attMember) {
			FieldInfo fi = value.GetType().GetField(value.ToString());

			SOLRITRAEnumItemAttribute att = SOLRITRAReflectionUtils.GetAtrribute<SOLRITRAEnumItemAttribute>(fi);
			if (att != null)
				return SOLRITRAEnum<TEnumType>.GetAttribute(att, attMember);
			else
				throw new SOLRITRAAttributeNotFoundException(
					GARMEREL.Lib.Properties.Resources.SLibValidAtributoInvalido);
		}

		private static string[] GetAttributeMembers(AttributeMember attMember) {
			List<string> list = new List<string>();

			FieldInfo[] fields = GetEnumMembers();
			foreach (FieldInfo field in fields) {
				SOLRITRAEnumItemAttribute att = SOLRITRAReflectionUtils.GetAtrribute<SOLRITRAEnumItemAttribute>(field);

				if (att != null) {
					string value = SOLRITRAEnum<TEnumType>.GetAttribute(att, attMember);
					if (!string.IsNullOrEmpty(value))
						list.Add(value);
				}
			}

			if (list.Count == 0)
				return null;
			else
				return list.ToArray();
		}

		private static FieldInfo[] GetEnumMembers() {
			string[] nomes = typeof(TEnumType).GetEnumNames();

			FieldInfo[] fields = new FieldInfo[nomes.Count()];

			int c = 0;
			foreach (string nome in nomes) {
				fields[c] = typeof(TEnumType).GetField(nome);
				c++;
			}

			return fields;
		}

		#endregion

		#region Construtores

		protected SOLRITRAEnum() {
		}

		#endregion

	}
}
