/*
 * Carries a CEP search and its result: CEPInfoRequest gathers search fields and turns the filled
 * ones into a Hashtable keyed by CEPData, and CEPInfoResponse holds a found record plus a resource
 * text for its TipoLocalidade code.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

#pragma warning disable 1591

namespace GARMEREL.Lib
{
	/// <summary>
	/// Keys for CEPInfoRequest.Request; that getter uses six of them and never CodLocalidade,
	/// CodMunicipio, ETAG or Complemento.
	/// </summary>
	public enum CEPData
	{
		UF,
		Localidade,
		CodLocalidade,
		CodMunicipio,
		Bairro,
		TipoLogradouro,
		Logradouro,
		CEP,
		ETAG,
		Complemento
	}

	[DataContract(Namespace = "http://www.valrelin.com/")]
	[Serializable]
	public struct CEPInfoRequest
	{
		[DataMember()]
		public string         CEP;
		[DataMember()]
		public string         UF;
		[DataMember()]
		public string         Localidade;
		[DataMember()]
		public string         Bairro;
		[DataMember()]
		public string         Logradouro;
		[DataMember()]
		public string         TipoLogradouro;

		[DataMember()]
		public Hashtable Request 
		{
			get
			{
				// A new table is built on every read, holding only fields that are neither null
				// nor empty: CEP set and UF empty gives one entry keyed by CEPData.CEP.
				Hashtable Hash = new Hashtable();

				if (!string.IsNullOrEmpty(CEP))
					Hash.Add(CEPData.CEP, CEP);

				if (!string.IsNullOrEmpty(UF))
					Hash.Add(CEPData.UF, UF);

				if (!string.IsNullOrEmpty(Localidade))
					Hash.Add(CEPData.Localidade, Localidade);

				if (!string.IsNullOrEmpty(Bairro))
					Hash.Add(CEPData.Bairro, Bairro);

				if (!string.IsNullOrEmpty(Logradouro))
					Hash.Add(CEPData.Logradouro, Logradouro);

				if (!string.IsNullOrEmpty(TipoLogradouro))
					Hash.Add(CEPData.TipoLogradouro, TipoLogradouro);

				return Hash;
			}

			// The empty setter keeps Request writable for serialization while discarding any
			// incoming value.
			private set { }
		}
 
	}

	[DataContract(Namespace = "http://www.valrelin.com/")]
	[Serializable]
	public struct CEPInfoResponse
	{
		[DataMember()]
		public bool         AchouRegistro;
		[DataMember()]
		public int          RegCount;
		[DataMember()]
		public string       CEP;
		[DataMember()]
		public string       UF;
		[DataMember()]
		public string       Nome;
		[DataMember()]
		public string       TipoLocalidade;
		[DataMember()]
		public string       CodLocalidade;
		[DataMember()]
		public string       CodMunicipio;
		[DataMember()]
		public string       Bairro;
		[DataMember()]
		public string       TipoLogradouro;
		[DataMember()]
		public string       NomeLogradouro;
		[DataMember()]
		public string       ComplLogradouro;

		[DataMember()]
		public string DescTipoLocalidade 
		{
			get
			{
				if (!string.IsNullOrEmpty(this.TipoLocalidade))
				{
					// D, M, P and R map to resource texts; null, empty or any other code yields an
					// empty string, and the empty setter below drops values assigned in.
					switch (this.TipoLocalidade)
					{
						case "D":
							return GARMEREL.Lib.Properties.Resources.SLibInfoDistrito;
						case "M":
							return GARMEREL.Lib.Properties.Resources.SLibInfoMunicipio;
						case "P":
							return GARMEREL.Lib.Properties.Resources.SLibInfoPovoado;
						case "R":
							return GARMEREL.Lib.Properties.Resources.SLibInfoRegAdminitrativa;
					}
				}
				return "";
			}

			set {}
		}
	}
}
