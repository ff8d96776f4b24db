using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
	/// <summary>
	/// Collection que guarda como chave um array de objetos (parâmetros).
	/// </summary>
	[Serializable()]
	public class SOLRITRAApplicationParamsCollection<TKey, TValue> : 
				Dictionary<TKey, TValue>
			where TValue : SOLRITRAApplicationParamsBase, new()
	{
		private SOLRITRAApplicationParamsBase _parent;

        /// <summary>
        /// Pai da classe (que pode ser um nó ou sub-nó de subparâmetros de coligada ou global).
        /// </summary>
		protected SOLRITRAApplicationParamsBase parent
		{
			get { return _parent; }
			set { _parent = value; }
		}

        /// <summary>
        /// Inicia uma nova instância da classe <see cref="SOLRITRAApplicationParamsCollection{TKey, TValue}"/>.
        /// </summary>
        /// <param name="parent">Parent.</param>
		public SOLRITRAApplicationParamsCollection(SOLRITRAApplicationParamsBase parent)
			: base()
		{
			this.parent = parent;
		}

        /// <summary>
        /// Inicia uma nova instância da classe <see cref="SOLRITRAApplicationParamsCollection{TKey, TValue}"/>.
        /// </summary>
		public SOLRITRAApplicationParamsCollection()
			: base()
		{ }

		/// <summary>
		/// Inicializes a new instance of the <see cref="SOLRITRAApplicationParamsCollection{TKey, TValue}" /> class.
		/// </summary>
		/// <param name="info">The information.</param>
		/// <param name="context">The context.</param>
		public SOLRITRAApplicationParamsCollection(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }

		/// <summary>
		/// Obtém um array de tipos mais os tipos dos parents.
		/// </summary>
		/// <param name="types">Primeiro tipo do array.</param>
		/// <returns>Array final concatenado.</returns>
		private Type[] GetTypesParent(params Type[] types)
		{
			Type[] parentTypes = new Type[parent.ReadParameters.Length + types.Length];

			for (int i = 0; i < parent.ReadParameters.Length; i++)
				parentTypes[i] = parent.ReadParameters[i].GetType();

			Array.Copy(types, 0, parentTypes, parent.ReadParameters.Length, types.Length);

			return parentTypes;
		}

		/// <summary>
		/// Obtém uma array de objetos (valores) mais os dos parents.
		/// </summary>
		/// <param name="objects">Valores.</param>
		/// <returns>Array final concatenado.</returns>
		private object[] GetValuesParent(params object[] objects)
		{
			object[] values = new object[parent.ReadParameters.Length + objects.Length];

			Array.Copy(parent.DefaultValues, values, parent.ReadParameters.Length);
			Array.Copy(objects, 0, values, parent.ReadParameters.Length, objects.Length);

			return values;
		}
		
		/// <summary>
		/// Método genérico de instanciação de classes de parâmetros, oriundo da
		/// classe SOLRITRAApplciationParams. Este método ficou genérico para que cada sistema
		/// especializado consiga utilizar suas próprias classes de parâmetros.
		/// </summary>
		/// <param name="typeClassParam"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		protected virtual SOLRITRAApplicationParamsBase NewClassParam(Type typeClassParam, TKey key)
		{
			MethodInfo methodInfo = typeClassParam.GetMethod(
				"Read", BindingFlags.Static | BindingFlags.Public, null,
				GetTypesParent(key.GetType(), typeof(System.Boolean)), null);

			if (methodInfo != null && methodInfo.ReturnType.IsSubclassOf(typeof(SOLRITRAApplicationParamsBase)))
				return (SOLRITRAApplicationParamsBase)methodInfo.Invoke(null, GetValuesParent(key, false));
			else
			{
				methodInfo = typeClassParam.GetMethod(
				"Read", BindingFlags.Static | BindingFlags.Public, null,
				GetTypesParent(key.GetType()), null);

				if (methodInfo != null && methodInfo.ReturnType.IsSubclassOf(typeof(SOLRITRAApplicationParamsBase)))
					return (SOLRITRAApplicationParamsBase)methodInfo.Invoke(null, GetValuesParent(key));
				else
					throw new SOLRITRAValidateException(
						String.Format(
							Properties.Resources.SLibValidAppParamsCollection,
							typeof(TValue).Name));
			}
		}
		
		/// <summary>
		/// Indexador <see cref="SOLRITRAApplicationParamsBase"/>.
		/// </summary>
		/// <value></value>
		public new TValue this[TKey key]
		{
			get
			{
				TValue valueFound;

				if (base.TryGetValue(key, out valueFound))
					return valueFound;
				else
				{
					valueFound = (TValue)NewClassParam(typeof(TValue), key);
					base.Add(key, valueFound);
					return base[key];
				}
			}
			set{ }
		}
	}
}
