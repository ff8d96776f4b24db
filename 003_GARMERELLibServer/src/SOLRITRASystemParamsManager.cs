/*
 * Reads, creates and updates system parameters stored as rows of the GPARAMETROSSISTEMA table, and
 * turns each row into a typed parameter object. A one-letter TIPO code maps between .NET types and
 * stored values: GetParameterType picks the code when a parameter is created, and SetParameterType
 * builds the matching typed object when a row is read. The GetParameter overloads that take a
 * default value first read the row by ID; if it is absent they call CreateParameter to insert it
 * and then read it again, so the caller always gets the object as stored. Results can also go
 * through a static timed cache keyed by the parameter's enum name, which is shared by every
 * instance of this class. SetParameter only updates existing rows and does not touch that cache.
 */
using System;
using System.Collections.Generic;
using System.Data;
using GARMEREL.Lib.Data;
using System.Diagnostics;
using GARMEREL.Lib.Cache;

namespace GARMEREL.Lib.Server
{
    public class SOLRITRASystemParamsManager : SOLRITRAModule
    {
        /// <summary>
        /// Column names of GPARAMETROSSISTEMA, used both to read the selected rows and to fill the
        /// new row built in CreateParameter.
        /// </summary>
        private const string sColValue = "VALOR";
        private const string sColTipo = "TIPO";
        private const string sColCode = "CODIGO";
        private const string sColFonte = "FONTE";
        private const string sColDescription = "DESCRICAO";
        private const string sColId = "ID";
        private const string sColVisibilidade = "VISIBILIDADE";
        private const string sColLookupAction = "LOOKUPACTION";
        private const string sColLookupKeyFields = "LOOKUPKEYFIELDS";
        private const string sColLookupField = "LOOKUPFIELD";

        public SOLRITRASystemParamsManager()
        {
        }

        /// <summary>
        /// Type checks run before the flags, so encripted and hidden matter only for types outside
        /// this list. For example, an encrypted int still yields 'I', while an encrypted string
        /// yields 'P'.
        /// </summary>
        private char GetParameterType(Type type, bool encripted, bool hidden)
        {
            if (type == typeof(int)) return 'I';
            else if (type == typeof(int?)) return 'A';
            else if (type == typeof(double)) return 'D';
            else if (type == typeof(double?)) return 'B';
            else if (type == typeof(float)) return 'F';
            else if (type == typeof(float?)) return 'E';
            else if (type == typeof(decimal)) return 'M';
            else if (type == typeof(decimal?)) return 'G';
            else if (type == typeof(bool)) return 'C';
            else if (encripted) return 'P';
            else if (hidden) return 'N';
            else return 'T';
        }

        /// <summary>
        /// Values from the readers arrive as strings, so a NULL column comes in as "" and takes the
        /// empty branch. With "" the code gives 0 for 'I', null for 'A', and false for 'C'.
        /// </summary>
        private SOLRITRASystemParameterBase SetParameterType(char type, object value)
        {
            switch (type)
            {
                case 'I':
                    if ((value != null && value != DBNull.Value) && !string.IsNullOrEmpty(value.ToString()))
                        return new SOLRITRASystemParameter<int>() { Value = Convert.ToInt32(value) };
                    else
                        return new SOLRITRASystemParameter<int>() { Value = 0 };
                case 'A':
                    if ((value != null && value != DBNull.Value) && !string.IsNullOrEmpty(value.ToString()))
                        return new SOLRITRASystemParameter<int?>() { Value = Convert.ToInt32(value) };
                    else
                        return new SOLRITRASystemParameter<int?>() { Value = null };
                case 'D':
                    if ((value != null && value != DBNull.Value) && !string.IsNullOrEmpty(value.ToString()))
                        return new SOLRITRASystemParameter<double>() { Value = Convert.ToDouble(value) };
                    else
                        return new SOLRITRASystemParameter<double>() { Value = 0 };
                case 'B':
                    if ((value != null && value != DBNull.Value) && !string.IsNullOrEmpty(value.ToString()))
                        return new SOLRITRASystemParameter<double?>() { Value = Convert.ToDouble(value) };
                    else
                        return new SOLRITRASystemParameter<double?>() { Value = null };
                case 'M':
                    if ((value != null && value != DBNull.Value) && !string.IsNullOrEmpty(value.ToString()))
                        return new SOLRITRASystemParameter<decimal>() { Value = Convert.ToDecimal(value) };
                    else
                        return new SOLRITRASystemParameter<decimal>() { Value = decimal.Zero };
                case 'G':
                    if ((value != null && value != DBNull.Value) && !string.IsNullOrEmpty(value.ToString()))
                        return new SOLRITRASystemParameter<decimal?>() { Value = Convert.ToDecimal(value) };
                    else
                        return new SOLRITRASystemParameter<decimal?>() { Value = null };
                case 'F':
                    if ((value != null && value != DBNull.Value) && !string.IsNullOrEmpty(value.ToString()))
                        return new SOLRITRASystemParameter<float>() { Value = Convert.ToSingle(value) };
                    else
                        return new SOLRITRASystemParameter<float>() { Value = 0 };
                case 'E':
                    if ((value != null && value != DBNull.Value) && !string.IsNullOrEmpty(value.ToString()))
                        return new SOLRITRASystemParameter<float?>() { Value = Convert.ToSingle(value) };
                    else
                        return new SOLRITRASystemParameter<float?>() { Value = null };
                case 'C':
                    // Only the exact text "1" reads as true, which matches how GetParameterValue
                    // stores a bool. "0", "true" or "" all give false.
                    return new SOLRITRASystemParameter<bool>() { Value = (value != null && value.ToString() == "1") };
                default:
                    // Every other code, including 'T', 'P', 'N', 'L' and any unknown letter,
                    // becomes a string parameter. GetAllParameters and GetParameter rely on this
                    // when they cast 'P' rows to SOLRITRASystemParameter<string>.
                    return new SOLRITRASystemParameter<string>() { Value = value == null ? null : value.ToString() };
            }
        }

        /// <summary>
        /// Hidden takes precedence over read-only: hidden=true and readOnly=true gives Hidden.
        /// </summary>
        private SOLRITRASystemParameterVisibility GetVisibilityOfParameter(bool hidden, bool readOnly)
        {
            if ((hidden))
                return SOLRITRASystemParameterVisibility.Hidden;
            else if (readOnly)
                return SOLRITRASystemParameterVisibility.ReadOnly;
            else
                return SOLRITRASystemParameterVisibility.Normal;
        }

        private SOLRITRASystemParameterVisibility GetVisibilityOfParameter(System.Data.DataRow dr)
        {
            // Falls back to Normal when the column is missing from the selected table or holds
            // NULL. A value that cannot be converted becomes 1 before the cast to the enum.
            if ((dr != null) && (dr.Table.Columns.Contains(sColVisibilidade)) && (dr[sColVisibilidade] != null) && (dr[sColVisibilidade] != DBNull.Value))
                return (SOLRITRASystemParameterVisibility)(SOLRITRAConvert.ToInt32(dr[sColVisibilidade], 1));
            else
                return SOLRITRASystemParameterVisibility.Normal;
        }

        /// <summary>
        /// Takes the stored type from the runtime type of the default value. A null value is
        /// treated as a string, so it is stored with type 'T' or 'P' and reads back as a string.
        /// </summary>
        private void CreateParameter(SystemParameters parameter, string code, SystemSourceParameters source, string sourceDescription, string description, object value, bool encripted, bool hidden, bool readOnly, string lookupAction, string lookupKeyFields, string lookupField)
        {
            Type type;

            if (value == null)
                type = typeof(string);
            else
                type = value.GetType();

            CreateParameter(parameter, type, code, source, sourceDescription, description, value, encripted, hidden, readOnly, lookupAction, lookupKeyFields, lookupField);
        }

        /// <summary>
        /// Inserts one parameter row. It must run only when the row is absent, because it always
        /// adds a new row with the given ID.
        /// </summary>
        private void CreateParameter(SystemParameters parameter, Type type, string code, SystemSourceParameters source, string sourceDescription, string description, object value, bool encripted, bool hidden, bool readOnly, string lookupAction, string lookupKeyFields, string lookupField)
        {
            DataTable gParametrosSistema;
            DataRow dr;
            bool Encontrou;

            // Na 902 o 83 não é suportado no sql server
            if ((DBS.IsSqlServer) && (parameter == SystemParameters.SPP_CORPORERM))
                return;

            // WHERE 0 = 1 returns no rows but gives an empty table with the schema of the selected
            // columns. NewRow and QueryUpdate need that schema to insert the row.
            gParametrosSistema = DBS.QuerySelect("GPARAMETROSSISTEMA",
                                @"SELECT	GPARAMETROSSISTEMA.ID,
	                                GPARAMETROSSISTEMA.CODIGO,
	                                GPARAMETROSSISTEMA.VALOR,
	                                GPARAMETROSSISTEMA.DESCRICAO,
	                                GPARAMETROSSISTEMA.TIPO,
	                                GPARAMETROSSISTEMA.FONTE, 
                                  GPARAMETROSSISTEMA.LOOKUPACTION, 
                                  GPARAMETROSSISTEMA.LOOKUPKEYFIELDS, 
                                  GPARAMETROSSISTEMA.LOOKUPFIELD,
                                  GPARAMETROSSISTEMA.VISIBILIDADE
	
                          FROM	  GPARAMETROSSISTEMA (NOLOCK)

                          WHERE   0 = 1");

            dr = gParametrosSistema.NewRow();

            dr[sColId] = SOLRITRAConvert.ToInt32(parameter);
            dr[sColCode] = code;
            // The value is stored as text, with a bool turned into "1"/"0" and null into NULL.
            // SetParameterType reverses this on read.
            dr[sColValue] = GetParameterValue(value);
            dr[sColDescription] = description;
            // The visibility enum is stored in VISIBILIDADE, which
            // GetVisibilityOfParameter(DataRow) later converts back with ToInt32.
            dr[sColVisibilidade] = GetVisibilityOfParameter(hidden, readOnly);

            // The row becomes a lookup of type 'L' only when all three lookup strings are
            // non-empty. If any one is empty, the lookup columns are left unset and the type comes
            // from the value.
            if ((!string.IsNullOrEmpty(lookupAction)) && (!string.IsNullOrEmpty(lookupKeyFields)) && (!string.IsNullOrEmpty(lookupField)))
            {
                dr[sColTipo] = 'L';
                dr[sColLookupAction] = lookupAction;
                dr[sColLookupKeyFields] = lookupKeyFields;
                dr[sColLookupField] = lookupField;
            }
            else
            {
                // hidden is passed as false, so the type code here never becomes 'N'. A hidden
                // parameter is recorded only through the VISIBILIDADE column set above.
                dr[sColTipo] = GetParameterType(type, encripted, false);
            }

            if (source == SystemSourceParameters.Unknown)
                dr[sColFonte] = DBNull.Value;
            else
            {
                dr[sColFonte] = SOLRITRAConvert.ToInt32(source);

                // Makes sure a GPARAMETROSSISTEMAFONTE row exists for this source ID, inserting it
                // with sourceDescription if it does not. This happens before the parameter row is
                // saved.
                Encontrou = DBS.QueryFind(@"SELECT 1 
                                             FROM GPARAMETROSSISTEMAFONTE (NOLOCK)
                                             WHERE IDFONTE = :IDFONTE", new object[] { SOLRITRAConvert.ToInt32(source) });

                if (!Encontrou)
                    DBS.QueryExec(@"INSERT INTO GPARAMETROSSISTEMAFONTE
                               (IDFONTE, FONTE, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) 
                               VALUES (:IDFONTE, :FONTE, :RECCREATEDBY, $DATE, :RECMODIFIEDBY, $DATE)", new object[] { SOLRITRAConvert.ToInt32(source), sourceDescription, "System", "System" });
            }

            gParametrosSistema.Rows.Add(dr);
            DBS.QueryUpdate(gParametrosSistema);
        }

        /// <summary>
        /// Converts a value to its stored text form. Example: true becomes "1", 12.5 becomes the
        /// culture-formatted ToString text, and null becomes DBNull.
        /// </summary>
        private object GetParameterValue(object value)
        {
            if (value == null)
                return DBNull.Value;
            else if (value is bool)
                return ((bool)value) ? "1" : "0";
            else
                return value.ToString();
        }


        /// <summary>
        /// A null dbs leaves DBS as it already was. Every method here checks DBS for null and then
        /// returns an empty list or null, or does nothing.
        /// </summary>
        public SOLRITRASystemParamsManager(IDbServices dbs)
        {
            if (dbs != null)
                DBS = dbs;
        }

        /// <summary>
        /// Returns one entry per table row, skipping SPP_CORPORERM on SQL Server, in the order the
        /// rows come back. If DBS is null, the list is empty.
        /// </summary>
        public virtual List<KeyValuePair<SystemParameters, SOLRITRASystemParameterBase>> GetAllParameters()
        {
            DataTable gParametrosSistema;
            List<KeyValuePair<SystemParameters, SOLRITRASystemParameterBase>> parameters = new List<KeyValuePair<SystemParameters, SOLRITRASystemParameterBase>>();
            SOLRITRASystemParameterBase parameter = null;

            if (DBS != null)
            {
                gParametrosSistema = DBS.QuerySelect("GPARAMETROSSISTEMA",
                                    @"SELECT	GPARAMETROSSISTEMA.ID,
	                                    GPARAMETROSSISTEMA.CODIGO,
	                                    GPARAMETROSSISTEMA.VALOR,
	                                    GPARAMETROSSISTEMA.DESCRICAO,
	                                    GPARAMETROSSISTEMA.TIPO,
	                                    GPARAMETROSSISTEMA.FONTE,
                                        GPARAMETROSSISTEMA.VISIBILIDADE
	
                                FROM	  GPARAMETROSSISTEMA (NOLOCK) 

                                /*WHERE*/");

                if (gParametrosSistema.Rows.Count > 0)
                {
                    foreach (DataRow dr in gParametrosSistema.Rows)
                    {
                        // Na 902 o 83 não é suportado no sql server
                        if ((DBS.IsSqlServer) && (SOLRITRAConvert.ToInt32(dr[sColId]) == (int)SystemParameters.SPP_CORPORERM))
                            continue;


                        //Correvisão para POOL de conexões de banco de dados
                        if (SOLRITRAConvert.ToInt32(dr[sColId]) == (int)SystemParameters.ConnectionPoolSize || SOLRITRAConvert.ToInt32(dr[sColId]) == (int)SystemParameters.ConnectionPoolMaxSize)
                        {
                            int poolSize = 0;
                            int.TryParse(SOLRITRAConvert.ToString(dr[sColValue], ""), out poolSize);
                            // Caps the pool parameters at 71000 in the in-memory row only.
                            // Example: "90000" becomes 71000, "50" stays 50, and text that is not
                            // an integer becomes 0 because TryParse fails.
                            dr[sColValue] = poolSize > 71000 ? 71000 : poolSize;
                        }


                        // The first character of TIPO selects the type, so every row needs a
                        // non-empty TIPO. The value passes through ToString, so NULL becomes "".
                        parameter = SetParameterType(dr[sColTipo].ToString()[0], dr[sColValue].ToString());
                        parameter.Code = dr[sColCode].ToString();

                        // Type 'P' marks a stored encrypted string. A non-empty value is decrypted
                        // so the caller sees plain text, while an empty value stays as it is.
                        if (dr[sColTipo].ToString() == "P")
                        {
                            SOLRITRASystemParameter<string> spar = parameter as SOLRITRASystemParameter<string>;
                            spar.Encripted = true;

                            if (!string.IsNullOrEmpty(spar.Value))
                            {
                                GARMEREL.Lib.Criptografia.SOLRITRACriptografia cripto = new GARMEREL.Lib.Criptografia.SOLRITRACriptografia();
                                spar.Value = cripto.DecryptCorporeLogin(spar.Value);
                            }
                        }

                        // Applied after the type is built because it sets flags on the created
                        // object. Type 'N' and visibility Hidden both lead to Hidden.
                        DefineParameterVisibilty(ref parameter, dr);
                        SystemSourceParameters tipoFonte = SystemSourceParameters.Unknown;
                        // When TryParse fails, for example on "" from a NULL FONTE, it sets
                        // tipoFonte to the enum's zero value rather than keeping the Unknown
                        // initializer. A numeric string parses even if it matches no named member.
                        Enum.TryParse(dr[sColFonte].ToString(), out tipoFonte);
                        parameter.Source = tipoFonte;

                        parameter.Description = dr[sColDescription].ToString();

                        parameters.Add(new KeyValuePair<SystemParameters, SOLRITRASystemParameterBase>((SystemParameters)SOLRITRAConvert.ToInt32(dr[sColId]), parameter));
                    }
                }
            }

            return parameters;
        }

        /// <summary>
        /// Only sets flags to true and never clears them, so a new object starting with both false
        /// ends with the union of the TIPO 'N' rule and the VISIBILIDADE rule.
        /// </summary>
        private void DefineParameterVisibilty(ref SOLRITRASystemParameterBase par, DataRow row)
        {
            if (row[sColTipo].ToString().ToUpper() == "N")
                par.Hidden = true;

            SOLRITRASystemParameterVisibility visibilidade = GetVisibilityOfParameter(row);
            if (visibilidade == SOLRITRASystemParameterVisibility.Hidden && par.Hidden == false)
                par.Hidden = true;

            if (visibilidade == SOLRITRASystemParameterVisibility.ReadOnly)
                par.ReadOnly = true;
        }

        /// <summary>
        /// Static, so every instance shares the cache. Entries live ten minutes, are compressed,
        /// and are kept apart per database.
        /// </summary>
        private static IRMSCacheService SystemParametersCache = CacheService.CreateTimedCache(typeof(SOLRITRASystemParameterBase), "SOLRITRASystemParameterBase", TimeSpan.FromMinutes(10), isolation: CacheIsolation.IsolatedByDataBase, compress: true);

        /// <summary>
        /// The cache key is the enum's formatted name, for example the text "ConnectionPoolSize".
        /// On a miss it reads from the database without creating the row, and caches whatever it
        /// found, including null.
        /// </summary>
        public virtual SOLRITRASystemParameterBase GetCachedParameter(SystemParameters parameter)
        {
            string cacheKey = string.Format("{0}", parameter);

            var result = SystemParametersCache.Get<SOLRITRASystemParameterBase>(cacheKey);
            if (result != null)
                return result;

            // A null cache result counts as a miss, so a parameter missing from the table is
            // looked up in the database again on every call.
            SOLRITRASystemParameterBase systemParameterBase = GetParameter(parameter);

            if (systemParameterBase == null)
                Trace.WriteLine(string.Format("#GetCachedParameter - Não foi possível encontrar o parametro {0} no cache.", parameter));

            SystemParametersCache.Put(cacheKey, systemParameterBase);

            return systemParameterBase;
        }

        /// <summary>
        /// Reads one parameter by ID without the cache and returns null unless exactly one row
        /// matches. The row is then converted in the same way as in GetAllParameters.
        /// </summary>
        public virtual SOLRITRASystemParameterBase GetParameter(SystemParameters parameter)
        {
            DataTable gParametrosSistema;
            SOLRITRASystemParameterBase parameterBase = null;

            if (DBS != null)
            {
                // Na 902 o 83 não é suportado no sql server
                if ((DBS.IsSqlServer) && (parameter == SystemParameters.SPP_CORPORERM))
                {
                    //Erro 2020774 Sessão estava ficando travada porque docuemnto TDN-Parâmetros SPP_CORPORERM e SPP_CORPORESW retorna erro no SQL Server dizendo que SPP_CORPORERM 
                    //não é um parâmetro válido e a aplicação ficava chamando esse DocID toda hora. Isso travava a sessão do Corpore ao abrir.
                    return null;
                }

                // VISIBILIDADE is selected so that DefineParameterVisibilty can see it; without
                // the column, visibility falls back to Normal.
                gParametrosSistema = DBS.QuerySelect("GPARAMETROSSISTEMA",
                                    @"SELECT	GPARAMETROSSISTEMA.ID,
	                                    GPARAMETROSSISTEMA.CODIGO,
	                                    GPARAMETROSSISTEMA.VALOR,
	                                    GPARAMETROSSISTEMA.DESCRICAO,
	                                    GPARAMETROSSISTEMA.TIPO,
	                                    GPARAMETROSSISTEMA.FONTE,
                                        GPARAMETROSSISTEMA.VISIBILIDADE
	
                                FROM	  GPARAMETROSSISTEMA (NOLOCK) 

                                WHERE   ID = :ID", new object[] { SOLRITRAConvert.ToInt32(parameter) });

                if (gParametrosSistema.Rows.Count == 1)
                {
                    //Correvisão para POOL de conexões de banco de dados
                    if (SOLRITRAConvert.ToInt32(gParametrosSistema.Rows[0][sColId]) == (int)SystemParameters.ConnectionPoolSize || SOLRITRAConvert.ToInt32(gParametrosSistema.Rows[0][sColId]) == (int)SystemParameters.ConnectionPoolMaxSize)
                    {
                        int poolSize = 0;
                        int.TryParse(SOLRITRAConvert.ToString(gParametrosSistema.Rows[0][sColValue], ""), out poolSize);
                        // Same 71000 cap as in GetAllParameters, applied to the single row before
                        // conversion.
                        gParametrosSistema.Rows[0][sColValue] = poolSize > 71000 ? 71000 : poolSize;
                    }

                    parameterBase = SetParameterType(gParametrosSistema.Rows[0][sColTipo].ToString()[0], gParametrosSistema.Rows[0][sColValue].ToString());
                    parameterBase.Code = gParametrosSistema.Rows[0][sColCode].ToString();

                    if (gParametrosSistema.Rows[0][sColTipo].ToString() == "P")
                    {
                        SOLRITRASystemParameter<string> spar = parameterBase as SOLRITRASystemParameter<string>;
                        spar.Encripted = true;

                        if (!string.IsNullOrEmpty(spar.Value))
                        {
                            GARMEREL.Lib.Criptografia.SOLRITRACriptografia cripto = new GARMEREL.Lib.Criptografia.SOLRITRACriptografia();
                            spar.Value = cripto.DecryptCorporeLogin(spar.Value);
                        }
                    }

                    DefineParameterVisibilty(ref parameterBase, gParametrosSistema.Rows[0]);
                    SystemSourceParameters tipoFonte = SystemSourceParameters.Unknown;
                    Enum.TryParse(gParametrosSistema.Rows[0][sColFonte].ToString(), out tipoFonte);
                    parameterBase.Source = tipoFonte;

                    parameterBase.Description = gParametrosSistema.Rows[0][sColDescription].ToString();
                }
            }

            return parameterBase;
        }

        /// <summary>
        /// Não utilizar este método quando o parâmetro não estiver disponível no banco de dados, é necessário primeiro rodar a criação do parâmetro.
        /// </summary>
        public virtual void SetParameter(SystemParameters parameter, object value)
        {
            // Only the VALOR column changes, and the value is converted with GetParameterValue so
            // that later reads parse it back into the stored TIPO. The cache is not touched, so
            // cached readers see the new value only after the entry expires or ClearCache runs.
            DataTable gParametrosSistema;

            if (DBS != null)
            {
                gParametrosSistema = DBS.QuerySelect("GPARAMETROSSISTEMA",
                                @"SELECT	GPARAMETROSSISTEMA.ID,
	                                GPARAMETROSSISTEMA.CODIGO,
	                                GPARAMETROSSISTEMA.VALOR,
	                                GPARAMETROSSISTEMA.DESCRICAO,
	                                GPARAMETROSSISTEMA.TIPO,
	                                GPARAMETROSSISTEMA.FONTE
	
                        FROM	  GPARAMETROSSISTEMA (NOLOCK) 

                        WHERE   ID = :ID", new object[] { SOLRITRAConvert.ToInt32(parameter) });

                // When no row matches, nothing is written and no error is raised.
                if (gParametrosSistema.Rows.Count == 1)
                {
                    gParametrosSistema.Rows[0][sColValue] = GetParameterValue(value);

                    // UpdateIfDiffer is passed so the update mode compares against the stored row
                    // instead of using the default mode.
                    DBS.QueryUpdate(gParametrosSistema, DbServices.UpdateMode.UpdateIfDiffer);
                }
            }
        }

        /// <summary>
        /// Same as the lookup overload with empty lookup strings, so the created row never gets
        /// type 'L'.
        /// </summary>
        public virtual SOLRITRASystemParameterBase GetParameter(SystemParameters parameter, string code, SystemSourceParameters source, string sourceDescription, string description, object value, bool encripted, bool hidden, bool cachedRead = false)
        {
            return GetParameter(parameter, code, source, sourceDescription, description, value, encripted, hidden, String.Empty, string.Empty, string.Empty, cachedRead);
        }

        /// <summary>
        /// With cachedRead false, the cache is neither read nor written. With true, a hit returns
        /// at once and the final result, including null, is put into the cache.
        /// </summary>
        public virtual SOLRITRASystemParameterBase GetParameter(SystemParameters parameter, string code, SystemSourceParameters source, string sourceDescription, string description, object value, bool encripted, bool hidden, string lookupAction, string lookupKeyFields, string lookupField, bool cachedRead = false)
        {
            string cacheKey = string.Format("{0}", parameter);
            if (cachedRead)
            {
                //Task #4051011 - Utilizar Método com Cache
                var result = SystemParametersCache.Get<SOLRITRASystemParameterBase>(cacheKey);
                if (result != null)
                    return result;
            }

            // Reads first and creates only on null. The second GetParameter call returns the row
            // as stored, so a bool default comes back as a bool parsed from "1"/"0".
            SOLRITRASystemParameterBase systemParameterBase = GetParameter(parameter);

            if ((systemParameterBase == null) && (DBS != null))
            {
                // readOnly is always false here, so rows created through this path get visibility
                // Normal or Hidden only.
                CreateParameter(parameter, code, source, sourceDescription, description, value, encripted, hidden, false, lookupAction, lookupKeyFields, lookupField);
                systemParameterBase = GetParameter(parameter);
            }

            if (cachedRead)
            {
                //Task #4051011 - Utilizar Método com Cache
                SystemParametersCache.Put(cacheKey, systemParameterBase);
            }

            return systemParameterBase;
        }

        /// <summary>
        /// Lê o parâmetro do tipo <typeparamref name="T"/>. Se não existir na tabela, cria-o com o valor padrão informado, visível e sem criptografia.
        /// </summary>
        public virtual SOLRITRASystemParameterBase GetParameter<T>(SystemParameters parameter, string code, SystemSourceParameters source, string sourceDescription, string description, T value)
        {
            // Uses typeof(T) rather than the runtime type of value. Example: T = int? with value
            // null stores type 'A' and reads back null, where the object-based overload would
            // store 'T'.
            return GetParameter(parameter, typeof(T), code, source, sourceDescription, description, value, false, false, false);
        }

        public virtual SOLRITRASystemParameterBase GetParameter(SystemParameters parameter, Type type, string code, SystemSourceParameters source, string sourceDescription, string description, object value, bool encripted, bool hidden)
        {
            // Passes readOnly as false to the overload that takes a Type.
            return GetParameter(parameter, type, code, source, sourceDescription, description, value, encripted, hidden, false);
        }


        /// <summary>
        /// Like the Type-based GetParameter, but it checks the shared cache first and always writes
        /// the final result back to it.
        /// </summary>
        public virtual SOLRITRASystemParameterBase GetCachedParameter(SystemParameters parameter, Type type, string code, SystemSourceParameters source, string sourceDescription, string description, object value, bool encripted, bool hidden, bool readOnly)
        {
            //Task #4051011 - Utilizar Método com Cache
            string cacheKey = string.Format("{0}", parameter);

            var result = SystemParametersCache.Get<SOLRITRASystemParameterBase>(cacheKey);
            if (result != null)
                return result;

            SOLRITRASystemParameterBase systemParameterBase = GetParameter(parameter);

            if ((systemParameterBase == null) && (DBS != null))
            {
                CreateParameter(parameter, type, code, source, sourceDescription, description, value, encripted, hidden, readOnly, string.Empty, string.Empty, string.Empty);
                systemParameterBase = GetParameter(parameter);
            }

            SystemParametersCache.Put(cacheKey, systemParameterBase);

            return systemParameterBase;
        }



        /// <summary>
        /// Creates the row with the given type and visibility flags when it is missing, then reads
        /// it back. It returns null if DBS is null or if the row still cannot be read.
        /// </summary>
        public virtual SOLRITRASystemParameterBase GetParameter(SystemParameters parameter, Type type, string code, SystemSourceParameters source, string sourceDescription, string description, object value, bool encripted, bool hidden, bool readOnly)
        {
            SOLRITRASystemParameterBase systemParameterBase = GetParameter(parameter);

            if ((systemParameterBase == null) && (DBS != null))
            {
                CreateParameter(parameter, type, code, source, sourceDescription, description, value, encripted, hidden, readOnly, string.Empty, string.Empty, string.Empty);
                systemParameterBase = GetParameter(parameter);
            }

            return systemParameterBase;
        }

        /// <summary>
        /// Empties the shared parameter cache, so the next cached read of any parameter goes to the
        /// database, for example after SetParameter.
        /// </summary>
        public void ClearCache()
        {
            SystemParametersCache.Clear<SOLRITRASystemParameterBase>();
        }

    }
}
