/*
 * Builds RSS 2.0 XML for a database-defined channel. A request checks the user's permission and
 * loads the channel, its sources and their typed parameters through the feeder module. It then
 * runs each source's SQL query and turns every result row into an alert item whose title,
 * description and link come from format strings filled with bound values. Results gather in a data
 * set with fixed CANAL and ALERTA schemas before being written by hand. A missing channel, denied
 * access or any exception yields a one-message feed instead.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;
using GARMEREL.Lib.Server.Properties;
using GARMEREL.Lib.Utils;

namespace GARMEREL.Lib.Server
{
	[SOLRITRAServerInfo( "", "" )]
	public class RMSRSSFeederServer : SOLRITRAServer, IRMSRSSFeederServer
	{
		/// <summary>
		/// Loads the image and returns its bytes through the out parameter alongside the XML.
		/// </summary>
		public string GetRSSXML( int CodColigada, int IdCanal, string CodUsuario, string URLBase, out byte[] channelImageData )
		{
			return GetRSSXML( CodColigada, IdCanal, CodUsuario, URLBase, out channelImageData, true );
		}

		/// <summary>
		/// Skips loading image bytes, but the feed still carries the image URL.
		/// </summary>
		public string GetRSSXML( int CodColigada, int IdCanal, string CodUsuario, string URLBase )
		{
			byte[] channelImage;
			return GetRSSXML( CodColigada, IdCanal, CodUsuario, URLBase, out channelImage, false );
		}

		/// <summary>
		/// On denied access it returns the empty schema-only data set rather than null, so callers
		/// always get the CANAL and ALERTA tables.
		/// </summary>
		public DataSet GetData( int CodColigada, int IdCanal, string CodUsuario, string URLBase )
		{
			InitServer();

			if( !CheckPermission( CodColigada, IdCanal, CodUsuario ) )
				return CreateDataDs();

			return GetData( CodColigada, IdCanal, CodUsuario, URLBase, true );
		}

		/// <summary>
		/// A channel counts as anonymous when it has no permission row for the given company or for
		/// company 0.
		/// </summary>
		public bool IsAnonymousAuthentication( int CodColigada, int IdCanal )
		{
			InitServer();

			return !DBS.QueryFind( @"
        SELECT 1 
        FROM GCANALRSSPERFILPERMIS (NOLOCK)
        WHERE (GCANALRSSPERFILPERMIS.CODCOLIGADA = :CODCOLIGADA OR GCANALRSSPERFILPERMIS.CODCOLIGADA = 0)
	        AND GCANALRSSPERFILPERMIS.IDCANAL = :IDCANAL", CodColigada, IdCanal );
		}

		/// <summary>
		/// Data is loaded before the permission check, so a missing channel reports not-found even
		/// to a user without access.
		/// </summary>
		private string GetRSSXML( int CodColigada, int IdCanal, string CodUsuario, string URLBase, out byte[] channelImageData, bool loadImageData )
		{
			channelImageData = null;

			InitServer();

			try
			{
				DataSet rssData = GetData( CodColigada, IdCanal, CodUsuario, URLBase, loadImageData );
				// Tables[0] is CANAL because CreateDataDs adds it first, and a row there means the
				// channel was found.
				if( rssData.Tables.Count > 0 && rssData.Tables[0].Rows.Count > 0 )
				{
					if( CheckPermission( CodColigada, IdCanal, CodUsuario ) )
					{
						channelImageData = rssData.Tables["CANAL"].Rows[0]["IMAGEM"] as byte[];
						// Overwrites the placeholder written by FillChannelData while the token
						// itself stays literal. For example, URLBase "B/", company 1 and channel
						// 23 give "B/SharedServices/RSS/Images/$RSS_CHANNEL_IMAGE_URL$123.jpg".
						rssData.Tables["CANAL"].Rows[0]["URLIMAGEM"] = URLBase + "SharedServices/RSS/Images/" + "$RSS_CHANNEL_IMAGE_URL$" + CodColigada + IdCanal + ".jpg";

						return GetXml( rssData );
					}
					else
						return GetSimpleMessageFeed( Resources.RSSUnAllowed, URLBase );
				}
				else
					return GetSimpleMessageFeed( Resources.RSSNotFound, URLBase );
			}
			catch
			{
				// Any exception from loading, querying or writing becomes a reading-error feed
				// instead of propagating.
				return GetSimpleMessageFeed( Resources.RSSReadingError, URLBase );
			}
		}

		private DataSet GetData( int CodColigada, int IdCanal, string CodUsuario, string URLBase, bool LoadImageData )
		{
			InitServer();

			DataSet RssData = CreateDataDs();

			DataSet loadData = new DataSet();
			// Captured once so every item in this request binds the same reading date.
			DateTime now = DateTime.Now;
			// The user's last company, not the requested one, feeds the $RSS_USER_LAST_COL$ token.
			int lastColigada = GetUserLastCol( CodUsuario );

			RMSRSSFeederModule svc = CreateModule<RMSRSSFeederModule>();

			svc.FillChannelDataSet( loadData, new object[]{ CodColigada, IdCanal }, false, LoadImageData );

			DataTable dtCanal = loadData.Tables["GCanalRss"];
			DataTable dtFonte = loadData.Tables["GFonteRss"];
			DataTable dtParams = loadData.Tables["GFonteRssParams"];

			if( dtCanal.Rows.Count > 0 )
			{
				FillChannelData( RssData.Tables["CANAL"], dtCanal.Rows[0] );

				DataTable dtAlerta = RssData.Tables["ALERTA"];

				foreach( DataRow drFonte in dtFonte.Rows )
				{
					FillSourceData( dtAlerta, drFonte, dtParams, CodUsuario, lastColigada, now, URLBase );
				}
			}

			return RssData;
		}

		private int GetUserLastCol( string CodUsuario )
		{
			SOLRITRAContextServer svc = new SOLRITRAContextServer();
			return svc.GetLastColigada( CodUsuario );
		}

		/// <summary>
		/// Each parameter type is selected for this source and ordered by ID, so the n-th row fills
		/// placeholder {n} of its format string. PK-type values, bound without an alert row, are
		/// the arguments of the source's query, and each result row becomes one ALERTA row. The
		/// link is the query-runner URL when URLLEITURA is empty, otherwise URLLEITURA is formatted
		/// with URL-type values. Publish-date-type parameters build the FeedId suffix, and the
		/// publication date is always the current UTC time.
		/// </summary>
		private void FillSourceData( DataTable dtAlerta, DataRow drSource, DataTable dtParams, string CodUsuario, int CodColigada, DateTime DateNow, string URLBase )
		{
			// Linhas que contem as definições dos parâmetros da fonte
			DataRow[] drsFonteParamsUniqueId = dtParams.Select( string.Format( "IDFONTE = {0} AND TIPO = {1}", drSource["ID"], ( int ) SOLRITRAFeedValueType.PK ), "ID" );
			DataRow[] drsFonteParamsTitle = dtParams.Select( string.Format( "IDFONTE = {0} AND TIPO = {1}", drSource["ID"], ( int ) SOLRITRAFeedValueType.Title ), "ID" );
			DataRow[] drsFonteParamsDescription = dtParams.Select( string.Format( "IDFONTE = {0} AND TIPO = {1}", drSource["ID"], ( int ) SOLRITRAFeedValueType.Description ), "ID" );
			DataRow[] drsFonteParamsUrl = dtParams.Select( string.Format( "IDFONTE = {0} AND TIPO = {1}", drSource["ID"], ( int ) SOLRITRAFeedValueType.Url ), "ID" );
			DataRow[] drsFonteParamsDtPublish = dtParams.Select( string.Format( "IDFONTE = {0} AND TIPO = {1}", drSource["ID"], ( int ) SOLRITRAFeedValueType.PublishDate ), "ID" );

			// DataTable resultante da execução do parâmetro
			DataTable dtConsSQLData = GetConsSQLData( Convert.ToInt32( drSource["CODCOLCONSALERTA"] ), Convert.ToString( drSource["CODAPLICCONSALERTA"] ), Convert.ToString( drSource["CODCONSALERTA"] ), CodUsuario,
				GetParamsArray( drsFonteParamsUniqueId, CodUsuario, CodColigada, DateNow, null ) );

			string sourceTitle = Convert.ToString( drSource["TITULO"] );
			string sourceDesc = Convert.ToString( drSource["DESCRICAO"] );
			int leituraCodCol = SOLRITRAConvert.ToInt32( drSource["CODCOLCONSLEITURA"], -1 );
			string leituraCodAplic = Convert.ToString( drSource["CODAPLICCONSLEITURA"] );
			string leituraCodCons = Convert.ToString( drSource["CODCONSLEITURA"] );
			string leituraUrl = Convert.ToString( drSource["URLLEITURA"] );

			bool useConsSql = string.IsNullOrEmpty( leituraUrl );

			foreach( DataRow dr in dtConsSQLData.Rows )
			{
				// Value order must match the ALERTA columns: TITULO, DESCRICAO, URL,
				// DATAPUBLICACAO.
				dtAlerta.Rows.Add(
					string.Format( sourceTitle, GetParamsArray( drsFonteParamsTitle, CodUsuario, CodColigada, DateNow, dr ) ),
					string.Format( sourceDesc, GetParamsArray( drsFonteParamsDescription, CodUsuario, CodColigada, DateNow, dr ) ),
					useConsSql
						? AddDummyQsParam(
							GetConsSQLExecURL( leituraCodCol, leituraCodAplic, leituraCodCons, URLBase, GetParamsStrArray( drsFonteParamsUrl, CodUsuario, CodColigada, DateNow, dr ) ), drsFonteParamsDtPublish, dr )
						: AddDummyQsParam(
							string.Format( leituraUrl, GetParamsArray( drsFonteParamsUrl, CodUsuario, CodColigada, DateNow, dr ) ), drsFonteParamsDtPublish, dr ),
					DateTime.UtcNow );
			}
		}

		/// <summary>
		/// With no parameters the URL is returned unchanged. Otherwise it appends "FeedId=" after
		/// '?' or '&amp;', then each parameter's UTF-8 value in Base64 with no separator, using the
		/// alert cell named by NOME or else the name itself. For example, "a?x=1" with one
		/// parameter naming a column that holds 5 gives "a?x=1&amp;FeedId=NQ==".
		/// </summary>
		private string AddDummyQsParam( string url, DataRow[] uniqueIdParams, DataRow drAlert )
		{
			if( uniqueIdParams.Length > 0 )
				url += ( url.IndexOf( '?' ) >= 0 ? '&' : '?' ) + "FeedId=";
			foreach( DataRow drParam in uniqueIdParams )
			{
				string paramName = Convert.ToString( drParam["NOME"] );
				string paramValue;
				if( drAlert.Table.Columns.Contains( paramName ) )
					paramValue = Convert.ToString( drAlert[paramName] );
				else
					paramValue = paramName;
				url += Convert.ToBase64String( System.Text.Encoding.UTF8.GetBytes( paramValue ) );
			}

			return url;
		}

		/// <summary>
		/// For example, URLBase "B", company 1, application "G", query "Q1" and params ["a","b"]
		/// give "B/Main.aspx?...KeyValues=1;G;Q1&amp;SelectedMenuIDKey=ConsultaSQL&amp;Params=a;b".
		/// </summary>
		private string GetConsSQLExecURL( int CodColigada, string CodAplicacao, string CodSentenca, string URLBase, string[] consParams )
		{
			return string.Format( "{0}/Main.aspx?ShowMode=0&ActionID=GlbConsSqlActionWeb&KeyValues={1};{2};{3}&SelectedMenuIDKey=ConsultaSQL&Params={4}", URLBase, CodColigada, CodAplicacao, CodSentenca, string.Join( ";", consParams ) );
		}

		private string[] GetParamsStrArray( DataRow[] paramsRows, string CodUsuario, int CodColigada, DateTime DateNow, DataRow alertRow )
		{
			string[] args = new string[paramsRows.Length];
			for( int i = 0; i < args.Length; i++ )
			{
				args[i] = Convert.ToString( GetBindedValue( Convert.ToString( paramsRows[i]["VALOR"] ), CodUsuario, CodColigada, DateNow, alertRow ) );
			}

			return args;
		}

		/// <summary>
		/// Keeps the bound values as objects, so string.Format and query execution receive their
		/// original types, such as the DateTime reading date.
		/// </summary>
		private object[] GetParamsArray( DataRow[] paramsRows, string CodUsuario, int CodColigada, DateTime DateNow, DataRow alertRow )
		{
			object[] args = new object[paramsRows.Length];
			for( int i = 0; i < args.Length; i++ )
			{
				args[i] = GetBindedValue( Convert.ToString( paramsRows[i]["VALOR"] ), CodUsuario, CodColigada, DateNow, alertRow );
			}

			return args;
		}

		/// <summary>
		/// Three fixed tokens map to the user, the last company and the reading date.
		/// "$RSS_Field$NAME" returns the alert row's NAME cell when a row exists and has that
		/// column. Anything else, including a field token with no row, comes back as literal text.
		/// </summary>
		private object GetBindedValue( string ParamValue, string CodUsuario, int CodColigada, DateTime DateNow, DataRow alertRow )
		{
			switch( ParamValue )
			{
				case "$RSS_USER$":
					return CodUsuario;
				case "$RSS_USER_LAST_COL$":
					return CodColigada;
				case "$RSS_READING_DATE$":
					return DateNow;
				default:
					{
						if( alertRow != null && ParamValue.StartsWith( "$RSS_Field$" ) )
						{
							string fieldName = ParamValue.Replace( "$RSS_Field$", string.Empty );
							if( alertRow.Table.Columns.Contains( fieldName ) )
							{
								return alertRow[fieldName];
							}
						}
						return ParamValue;
					}
			}
		}

		private DataTable GetConsSQLData( int CodColConsSQL, string CodAplicConsSQL, string CodConsSQL, string codUsuario, object[] alertParams )
		{
			SOLRITRAConsSQLExecServer svc = new SOLRITRAConsSQLExecServer();

			return svc.ExecSQL( CodColConsSQL, CodAplicConsSQL, CodConsSQL, codUsuario, alertParams );
		}

		/// <summary>
		/// Positional values follow CANAL's column order; URLIMAGEM gets the placeholder token, and
		/// the hint and link reuse the channel title and URL.
		/// </summary>
		private void FillChannelData( DataTable channelResultTable, DataRow channelRow )
		{
			channelResultTable.Rows.Add( channelRow["TITULO"], channelRow["URL"],
				channelRow["DESCRICAO"], channelRow["IMAGEM"], "$RSS_CHANNEL_IMAGE_URL$",
				channelRow["TITULO"], channelRow["URL"]
				);
		}

		/// <summary>
		/// The positional Rows.Add calls depend on this column order.
		/// </summary>
		private DataSet CreateDataDs()
		{
			DataSet ds = new DataSet();

			DataTable dtCanal = ds.Tables.Add( "CANAL" );
			DataTable dtItemAlerta = ds.Tables.Add( "ALERTA" );

			dtCanal.Columns.Add( "TITULO", typeof( string ) );
			dtCanal.Columns.Add( "URL", typeof( string ) );
			dtCanal.Columns.Add( "DESCRICAO", typeof( string ) );
			dtCanal.Columns.Add( "IMAGEM", typeof( byte[] ) );
			dtCanal.Columns.Add( "URLIMAGEM", typeof( string ) );
			dtCanal.Columns.Add( "HINTIMAGEM", typeof( string ) );
			dtCanal.Columns.Add( "LINKIMAGEM", typeof( string ) );

			dtItemAlerta.Columns.Add( "TITULO", typeof( string ) );
			dtItemAlerta.Columns.Add( "DESCRICAO", typeof( string ) );
			dtItemAlerta.Columns.Add( "URL", typeof( string ) );
			dtItemAlerta.Columns.Add( "DATAPUBLICACAO", typeof( DateTime ) );

			return ds;
		}

		/// <summary>
		/// Needs at least one CANAL row. WriteChannelXML leaves rss and channel open, the items go
		/// inside channel, and the two closing calls end channel and then rss.
		/// </summary>
		private string GetXml( DataSet rssData )
		{
			DataTable dtCanal = rssData.Tables["CANAL"];
			DataTable dtAlerta = rssData.Tables["ALERTA"];

			StringWriter writer = new StringWriter();
			XmlTextWriter xmlWriter = new XmlTextWriter( writer );

			xmlWriter.Formatting = Formatting.Indented;

			WriteChannelXML( dtCanal.Rows[0], xmlWriter );

			foreach( DataRow dr in dtAlerta.Rows )
			{
				WriteAlertXML( dr, xmlWriter );
			}

			//channel
			xmlWriter.WriteFullEndElement();
			//rss
			xmlWriter.WriteFullEndElement();

			return writer.ToString();
		}

		private void WriteAlertXML( DataRow alertRow, XmlTextWriter xmlWriter )
		{
			//Inicio do item
			xmlWriter.WriteStartElement( "item" );

			//Titulo
			xmlWriter.WriteElementString( "title", Convert.ToString( alertRow["TITULO"] ) );

			//Descricao
			xmlWriter.WriteElementString( "description", Convert.ToString( alertRow["DESCRICAO"] ) );

			xmlWriter.WriteElementString( "link", Convert.ToString( alertRow["URL"] ) );

			// The link doubles as the guid, so items with equal URLs get equal guids.
			xmlWriter.WriteElementString( "guid", Convert.ToString( alertRow["URL"] ) );

			// "r" gives the RFC 1123 pattern with a GMT suffix and no time-zone conversion; the
			// stored value is already UTC.
			xmlWriter.WriteElementString( "pubDate", Convert.ToDateTime( alertRow["DATAPUBLICACAO"] ).ToString( "r" ) );
			//Fim do item
			xmlWriter.WriteFullEndElement();
		}

		private void WriteChannelXML( DataRow drCanal, XmlTextWriter xmlWriter )
		{
			WriteChannelXML(
				Convert.ToString( drCanal["TITULO"] ),
				Convert.ToString( drCanal["URL"] ),
				Convert.ToString( drCanal["DESCRICAO"] ),
				Convert.ToString( drCanal["URLIMAGEM"] ),
				Convert.ToString( drCanal["HINTIMAGEM"] ),
				Convert.ToString( drCanal["LINKIMAGEM"] ),
				xmlWriter
			);
		}

		/// <summary>
		/// Opens rss and channel and closes only image, so the caller must write any items and end
		/// both open elements.
		/// </summary>
		private void WriteChannelXML( string Titulo, string Url, string Descricao, string UrlImagem, string HintImagem, string LinnkImagem, XmlTextWriter xmlWriter )
		{
			//rss
			xmlWriter.WriteStartElement( "rss" );
			xmlWriter.WriteAttributeString( "version", "2.0" );
			//channel
			xmlWriter.WriteStartElement( "channel" );
			//title
			xmlWriter.WriteElementString( "title", Titulo );
			//link
			xmlWriter.WriteElementString( "link", Url );
			//description
			xmlWriter.WriteElementString( "description", Descricao );

			//image
			xmlWriter.WriteStartElement( "image" );
			//url da image
			xmlWriter.WriteElementString( "url", UrlImagem );
			//hint da imagem
			xmlWriter.WriteElementString( "title", HintImagem );
			//link imagem
			xmlWriter.WriteElementString( "link", LinnkImagem );

			//Fim image
			xmlWriter.WriteFullEndElement();
		}

		/// <summary>
		/// Access is granted when the channel is anonymous or one of the user's profiles is linked
		/// to it. A permission row's company must equal both the profile's company and the
		/// requested one, unless it is 0, which matches any company.
		/// </summary>
		private bool CheckPermission( int CodColigada, int IdCanal, string CodUsuario )
		{
			return IsAnonymousAuthentication( CodColigada, IdCanal ) || DBS.QueryFind( @"
        SELECT 1 
        FROM GCANALRSSPERFILPERMIS (NOLOCK), GUSRPERFIL (NOLOCK)
        WHERE GCANALRSSPERFILPERMIS.CODSISTEMAPERFIL = GUSRPERFIL.CODSISTEMA AND
	        GCANALRSSPERFILPERMIS.CODPERFIL = GUSRPERFIL.CODPERFIL AND
	    	  ((GCANALRSSPERFILPERMIS.CODCOLIGADA = GUSRPERFIL.CODCOLIGADA AND
          GCANALRSSPERFILPERMIS.CODCOLIGADA = :CODCOLIGADA) OR GCANALRSSPERFILPERMIS.CODCOLIGADA = 0) AND
	        GCANALRSSPERFILPERMIS.IDCANAL = :IDCANAL AND
	        GUSRPERFIL.CODUSUARIO = :CODUSUARIO", CodColigada, IdCanal, CodUsuario );
		}

		/// <summary>
		/// Produces a feed with no items, the message as title, URLBase as link and empty image
		/// fields.
		/// </summary>
		private string GetSimpleMessageFeed( string Message, string URLBase )
		{
			StringWriter writer = new StringWriter();
			XmlTextWriter xmlWriter = new XmlTextWriter( writer );

			xmlWriter.Formatting = Formatting.Indented;

			WriteChannelXML( Message, URLBase, string.Empty, string.Empty, string.Empty, string.Empty, xmlWriter );

			//channel
			xmlWriter.WriteFullEndElement();
			//rss
			xmlWriter.WriteFullEndElement();

			return writer.ToString();
		}
	}
}
