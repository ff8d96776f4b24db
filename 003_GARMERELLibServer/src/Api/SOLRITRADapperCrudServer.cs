using AutoMapper;
using GARMEREL.Lib.Api;
using GARMEREL.Lib.Cache;
using GARMEREL.Lib.Data.ORM;
using GARMEREL.Lib.Data.ORM.Dapper.Mapper;
using GARMEREL.Lib.Data.ORM.Dapper.SQL;
using GARMEREL.Lib.Data.ORM.Utils;
using GARMEREL.Lib.Server.FieldLevelSecurity;
using GARMEREL.Lib.Server.Properties;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Claims = System.Security.Claims;
using GARMEREL.Lib.Data.ORM.SQL;
using GARMEREL.Lib.Interfaces;
using GARMEREL.Lib.Interfaces.ORM;
using System;

namespace GARMEREL.Lib.Server.Api
{
	/// <summary>
	/// Implementação de um servidor CRUD baseado no Dapper
	/// </summary>
	/// <typeparam name="TDto">O tipo de DTO utilizado pelo CRUD.</typeparam>
	/// <typeparam name="TEntity">O tipo da entidade.</typeparam>
	public abstract class SOLRITRADapperCrudServer<TDto, TEntity>
		: SOLRITRACrudServer<TDto>, IRMSFieldSecurityProvider, IRMSContextSecurity
		where TDto : SOLRITRABaseDTO
		where TEntity : IRMSORMDataModel
	{
		#region Atributos
		/// <summary> Cache para mapeamento da entidade. </summary>
		private static IRMSCacheService Cache = CacheService.CreateCache(typeof(SOLRITRADapperCrudServer<TDto, TEntity>), nameof(SOLRITRADapperCrudServer<TDto, TEntity>));

		/// <summary> Cache para mapeamento da entidade. </summary>
		private static readonly IRMSCacheService CacheDefaultPropertyMap = CacheService.CreateCache(typeof(IList<MVVMPropertyMap>), nameof(CacheDefaultPropertyMap));
		/// <summary> Cache para mapeamento da entidade. </summary>
		private static readonly IRMSCacheService CacheDeniedViewPropertyMap = CacheService.CreateCache(typeof(IList<MVVMPropertyMap>), nameof(CacheDeniedViewPropertyMap));
		/// <summary> Cache para mapeamento da entidade. </summary>
		private static readonly IRMSCacheService CacheDeniedViewLookupPropertyMap = CacheService.CreateCache(typeof(IList<MVVMPropertyMap>), nameof(CacheDeniedViewLookupPropertyMap));
		/// <summary> Mapeamento com os campos de view negado da requisição corrente. </summary>
		[ThreadStatic]
		private static List<MVVMPropertyMap> deniedViewPropertyMap;
		/// <summary> Mapeamento de lookup com os campos de view negado da requisição corrente. </summary>
		[ThreadStatic]
		private static List<MVVMPropertyMap> deniedViewLookupPropertyMap;

		#endregion

		#region Propriedades públicas

		/// <summary>
		/// Nome da tabela.
		/// </summary>
		public abstract string TableName
		{
			get;
		}

		/// <summary>
		/// Obtém o mapeador de entidades usado pelo CRUD.
		/// </summary>
		public abstract IDTOClassMapper<TEntity, TDto> ClassMapper { get; }

		/// <summary> Filtros que serão aplicados a todas chamadas. </summary>
		public List<ContextWhereClauseDelegate> ContextFilter { get; } = new List<ContextWhereClauseDelegate>();

		/// <summary>
		/// Algumas validações podem depender do contexto ao qual o usuario está associado. Por exemplo, o controle de acesso da
		/// empresa pode se basear nas empresas à qual o usuario tem acesso e esses predicados cuidam de fazer validações como essa.
		/// </summary>
		public List<HasContextAuthorizationDelegate> ContextAuthorizationValidators { get; } = new List<HasContextAuthorizationDelegate>();

		#endregion

		/// <summary>
		/// Construtor Default
		/// </summary>
		protected SOLRITRADapperCrudServer() { }

		#region Propriedades Internas
		private IFieldLevelSecurityChecker<TDto> fieldLevelSecurityChecker;

		private IFieldLevelSecurityChecker<TDto> FieldLevelSecurityChecker
		{
			get
			{
				var classMapper = GetCachedClassMapper();
				if (fieldLevelSecurityChecker == null)
					fieldLevelSecurityChecker = new DefaultFieldLevelSecurityChecker<TDto>(classMapper);
				return fieldLevelSecurityChecker;
			}
		}

		private IRMSFieldLevelSecurityModule _fieldLevelSecurityModule;

		private IRMSFieldLevelSecurityModule FieldLevelSecurityModule => _fieldLevelSecurityModule ?? (_fieldLevelSecurityModule = CreateModule<IRMSFieldLevelSecurityModule>("SOLRITRAFieldLevelSecurityModule"));
		#endregion

		#region Métodos protegidos
		/// <summary>
		/// Montagem do Select para ser utilizado exclusivamente pelo Servidor de API.
		/// </summary>
		/// <param name="fieldsToShow"> Campos que aparecerão no select indicado. </param>
		/// <param name="fieldsOrder"> Ordenação que serão aplicados no select. </param>
		/// <param name="filterValues"> Field values a serem filtrado na consulta. </param>
		/// <param name="queryParameters"> Dictionary com os valores para preenchimento das query parameters do select gerado. </param>
		/// <param name="filteredFlags"> Com quais flags será filtrado o Select. </param>
		/// <returns> Object T correspodente ao resultado na consulta. </returns>
		private string SqlSelect(string[] fieldsToShow, string[] fieldsOrder, System.Collections.Specialized.NameValueCollection filterValues, out IDictionary<string, object> queryParameters, FilteredFlags filteredFlags)
		{
			DBS.SqlBuilder.FieldSecurityProvider = this;
			IDTOClassMapper<TEntity, TDto> classMapper = GetCachedClassMapper();

			// O mapeador do cache é o mesmo para todas as requisições: os campos desta valem até o SQL montado.
			lock (classMapper)
			{
				if (filteredFlags == FilteredFlags.IsLookup)
				{
					classMapper.MappedProperties = deniedViewLookupPropertyMap ?? CacheDeniedViewLookupPropertyMap.Get<List<MVVMPropertyMap>>(GetClassMapperCacheKey());
				}
				else
				{
					classMapper.MappedProperties = deniedViewPropertyMap ?? CacheDeniedViewPropertyMap.Get<List<MVVMPropertyMap>>(GetClassMapperCacheKey());
				}
				// Os campos negados valem só para esta requisição: a próxima da thread não os herda.
				deniedViewPropertyMap = deniedViewLookupPropertyMap = null;

				//Executa o parse para SQL.
				SqlSelectFieldsAndOrderedArgs sqlArgs = new SqlSelectFieldsAndOrderedArgs
				{
					mapping = classMapper,
					selectedFieldNames = fieldsToShow,
					orderFields = fieldsOrder,
					selectedFilters = filterValues,
					contextWhereClauses = ContextFilter,
					filteredFlags = filteredFlags
				};
				return DBS.SqlBuilder.SqlSelectFieldsAndOrdered(sqlArgs, out queryParameters);
			}
		}

		/// <summary>
		/// Obtém do cache o mapeamento dos objetos associados para buscar as propriedades das classes a serem utilizadas na montagem do Select SQL.
		/// </summary>
		protected IDTOClassMapper<TEntity, TDto> GetCachedClassMapper()
		{
			var cacheKey = GetClassMapperCacheKey();
			IDTOClassMapper<TEntity, TDto> classMapper = Cache.Get<IDTOClassMapper<TEntity, TDto>>(cacheKey);
			if (classMapper == null)
			{
				classMapper = ClassMapper;
				Cache.Put(cacheKey, classMapper);
				CacheDefaultPropertyMap.Put(cacheKey, classMapper.MappedProperties.ToList());
				CacheDeniedViewPropertyMap.Put(cacheKey, classMapper.MappedProperties.ToList());
				CacheDeniedViewLookupPropertyMap.Put(cacheKey, classMapper.MappedProperties.ToList());
			}
			lock (classMapper)
				classMapper.MappedProperties = CacheDefaultPropertyMap.Get<List<MVVMPropertyMap>>(cacheKey);
			return classMapper;
		}
		/// <summary>
		/// Obtém a chave para o cache de mapeamento de entidades.
		/// </summary>
		protected virtual string GetClassMapperCacheKey() => typeof(TEntity).FullName + "_" + typeof(TDto).FullName;


		#region Mappers
		/// <summary>
		/// Instancia o mapeamento do dto para modelo
		/// </summary> 
		[System.Obsolete("Utilizando o AutoMapper, dê preferência para a propriedade EntityToDtoMapper. Evita-se a criação do Mapper em todas as utilizações.")]
		public virtual MapperConfiguration AutoMapperConfig { get; }

		/// <summary>
		/// Titular do mapeamento dos campos entre os respositórios.
		/// </summary>
		public virtual IMapper EntityToDtoMapper { get; }

		/// <summary>
		/// Converte Entity em Dto
		/// </summary>
		/// <param name="entity">Entity que será convertida.</param>
		/// <returns>Retorna o DTO convertido</returns>
		protected virtual TDto EntityToDto(TEntity entity)
		{
			if (AutoMapperConfig == null && EntityToDtoMapper == null)
				throw new System.NotImplementedException(Resources.NotImplementedEntityToDto);

			IMapper mapper = EntityToDtoMapper;
			if (mapper == null)
				mapper = AutoMapperConfig.CreateMapper();
			return mapper.Map<TEntity, TDto>(entity);
		}
		#endregion

		#endregion

		#region IRMSReadOnlyCrudServer implementation

		/// <summary>
		/// Implementation based on SOLRITRADapperCrudServer<TDto, TEntity>
		/// </summary>
		/// <param name="query"> Query da Api. </param>
		/// <param name="hasNext"> Verificador de próxima página. </param>
		/// <returns> Objetos resultantes da consulta. </returns>
		protected override IEnumerable<TDto> OnGetAll(SOLRITRAApiQuery query, out bool hasNext)
		{
			int start = query.GetStartRecord();
			int count = query.GetExpectedPagedSize();
			string[] fields = query.GetSelectedFieldNames();
			string[] order = query.GetOrderFields();
			System.Collections.Specialized.NameValueCollection filter = query.Filter;
			string sql = SqlSelect(fieldsToShow: fields, fieldsOrder: order, filterValues: filter, queryParameters: out IDictionary<string, object> args, FilteredFlags.Crud);
			IEnumerable<TEntity> entities = DBS.GetList<TEntity>(sql, start, count + 1, args);
			hasNext = entities.Count() > count;
			return entities.Take(count).Select(entity => EntityToDto(entity));

		}
		/// <summary>
		/// Implementation based on SOLRITRADapperCrudServer<TDto, TEntity>
		/// </summary>
		/// <param name="query"> Query da Api. </param>
		/// <param name="hasNext"> Verificador de próxima página. </param>
		/// <returns> Objetos resultantes da consulta. </returns>
		protected override IEnumerable<TDto> OnGetLookupAll(SOLRITRAApiQuery query, out bool hasNext)
		{
			int start = query.GetStartRecord();
			int count = query.GetExpectedPagedSize();
			string[] fields = query.GetSelectedFieldNames();
			string[] order = query.GetOrderFields();
			System.Collections.Specialized.NameValueCollection filter = query.Filter;
			string sql = SqlSelect(fieldsToShow: fields, fieldsOrder: order, filterValues: filter, queryParameters: out IDictionary<string, object> args, FilteredFlags.IsLookup);
			IEnumerable<TEntity> entities = DBS.GetList<TEntity>(sql, start, count + 1, args);
			hasNext = entities.Count() > count;
			return entities.Take(count).Select(entity => EntityToDto(entity));
		}

		/// <summary>
		/// Implementation based on SOLRITRADapperCrudServer<TDto, TEntity>
		/// </summary>
		/// <param name="query"> Query da Api. </param>
		/// <returns> Objetos resultantes da consulta. </returns>
		protected override int OnGetTotalRecords(SOLRITRAApiQuery query)
		{
			System.Collections.Specialized.NameValueCollection filter = query.Filter;
			string count;
			IDictionary<string, object> args;
			// Os campos padrão do mapeador do cache valem até o SQL do Count montado.
			lock (GetCachedClassMapper())
				count = DBS.SqlBuilder.Count(GetCachedClassMapper(), filter, ContextFilter, out args);
			int total = DBS.Count<TEntity>(count, args);
			return total;
		}
		#endregion

		/// <summary>
		/// O objeto tem autorização de negócio informada pelo usuario atualmente logado?
		/// </summary>
		/// <param name="obj"> Objeto Dto. </param>
		/// <param name="executeID"> Id de execução para baselines. </param>
		/// <returns> Retorna True caso tenha autorização. </returns>
		public bool CheckContextAuthorization(SOLRITRABaseDTO obj, int? executeID = null)
		{
			IDTOClassMapper<TEntity, TDto> classMapper = GetCachedClassMapper();

			return ContextAuthorizationValidators.All(ctxValidate => ctxValidate(obj, classMapper, executeID));
		}

		#region IRMSFieldSecurityProvider

		/// <summary>
		/// Obtem uma lista com as informações da Field security de acordo com o filtro informado
		/// </summary>
		/// <param name="predicate">Predicado que será utilizado na busca pelo Field security</param>
		/// <returns>lista com as informações da Field security</returns>
		public IEnumerable<FieldLevelSecurityInfo> GetFieldLevelSecurity(Func<FieldLevelSecurityInfo, bool> predicate)
		{
			var tables = GetCachedClassMapper().Properties.Select(p => p.Options.FieldLevelSecurity.SecurityTableName).Distinct();
			IEnumerable<FieldLevelSecurityInfo> fieldSecurityItems = FieldLevelSecurityModule.GetPermisUsuario(((Claims.ClaimsPrincipal)SOLRITRAContextManager.Principal).Identity.Name, fl => tables.Contains(fl.TableName));

			return fieldSecurityItems.Where(predicate);
		}

		/// <summary>
		/// Verifica se o usuario tem acesso a View/Consulta para o item informado do cadastro.
		/// </summary>
		/// <param name="tableName">Nome da tabela de bloqueio.</param>
		/// <param name="columnName">Nome da coluna de bloqueio.</param>
		public bool HasViewAccess(string tableName, string columnName)
		{
			FieldLevelSecurityInfo field = FieldLevelSecurityModule.GetPermisUsuario(((Claims.ClaimsPrincipal)SOLRITRAContextManager.Principal).Identity.Name
				, fieldsec => fieldsec.TableName.Equals(tableName, System.StringComparison.InvariantCultureIgnoreCase)
						   && fieldsec.ColumnName.Equals(columnName, System.StringComparison.InvariantCultureIgnoreCase))
				.FirstOrDefault();

			return field == null || !field.DenyView;
		}

		/// <summary>
		/// Checks for field security restrictions upon insert
		/// </summary>
		/// <param name="record">The record to be inserted</param>
		protected override sealed void CheckFieldLevelSecurityOnInsert(TDto record)
		{
			IEnumerable<FieldLevelSecurityInfo> fieldSecurityItems = GetFieldLevelSecurity(fls => fls.DenyEdit);

			if (!fieldSecurityItems.Any()) return;
			FieldLevelSecurityChecker.CheckForInsert(record, fieldSecurityItems);
		}

		/// <summary>
		/// Checks for field security restrictions upon edit
		/// </summary>
		/// <param name="id">The id of the record to be edited</param>
		/// <param name="record">The record to be edited</param>
		/// <param name="context">Verifica se a edição é feita via PUT ou PATCH</param>
		protected override sealed void CheckFieldLevelSecurityOnEdit(string id, TDto record, ApiFieldLevelSecurityEditContext context = ApiFieldLevelSecurityEditContext.Put)
		{
			IEnumerable<FieldLevelSecurityInfo> fieldSecurityItems = GetFieldLevelSecurity(fls => fls.DenyEdit);
			if (!fieldSecurityItems.Any()) return;
			// Obtém o DTO antigo para comparação.
			var recordOld = this is SOLRITRACrudScimServer<TDto, TEntity> serverScimCrud ? serverScimCrud.Get(id, new SOLRITRAApiScimQuery()) : Get(id, new SOLRITRAApiQuery());

			// Realiza a conferência de Field security.
			FieldLevelSecurityChecker.CheckForEdit(record, recordOld, fieldSecurityItems, context);
		}

		/// <summary>
		/// Checks for field security restrictions upon Filter and Order on API query
		/// </summary>
		/// <param name="query">API query string.</param>
		protected sealed override void CheckFieldLevelSecurityOnFilterAndOrder(SOLRITRAApiQuery query)
		{
			IEnumerable<string> deniedFields = GetDeniedViewItems();

			//Validação de filtro.
			IEnumerable<string> deniedFilters = query.Filter.AllKeys.Intersect(deniedFields, System.StringComparer.OrdinalIgnoreCase);
			bool hasFilter = deniedFilters.Any();

			//Validação de Ordenação.
			IEnumerable<string> deniedOrderners = query.GetOrderFields().Select(x => x.Trim().TrimStart(new char[] { '-', '+' }))
															 .Intersect(deniedFields, System.StringComparer.OrdinalIgnoreCase);
			bool hasOrder = deniedOrderners.Any();

			if (hasFilter || hasOrder)
				throw new SOLRITRAFieldsSecurityException(string.Format(Resources.SLibFieldSecurityOnApiFilterOrSort, deniedFilters.Union(deniedOrderners).Aggregate((a, b) => a + ", " + b)));
		}
		/// <summary>
		/// Checks for field security restrictions upon Filter and Order on API query Lookup
		/// </summary>
		/// <param name="query">API query string.</param>
		protected sealed override void CheckFieldLevelSecurityOnFilterAndOrderLookup(SOLRITRAApiQuery query)
		{
			IEnumerable<string> aliasPropReal = GetCachedClassMapper().SelectPropertiesNames(null, FilteredFlags.IsLookup);
			IEnumerable<string> aliasPropCrud = GetCachedClassMapper().SelectPropertiesNames(null, FilteredFlags.Crud);
			IEnumerable<string> deniedViewItemsView = GetDeniedViewItems();
			IEnumerable<string> deniedViewItems = aliasPropCrud.Except(aliasPropReal, System.StringComparer.OrdinalIgnoreCase)
				.Union(deniedViewItemsView, System.StringComparer.OrdinalIgnoreCase);
			ApplyFieldLevelSecurity(deniedViewItems);
			//Validação de filtro.
			IEnumerable<string> deniedFilters = query.Filter.AllKeys.Intersect(deniedViewItems, System.StringComparer.OrdinalIgnoreCase);
			bool hasFilter = deniedFilters.Any();

			//Validação de Ordenação.
			IEnumerable<string> deniedOrderners = query.GetOrderFields().Select(x => x.Trim().TrimStart(new char[] { '-', '+' }))
															 .Intersect(deniedViewItems, System.StringComparer.OrdinalIgnoreCase);
			bool hasOrder = deniedOrderners.Any();

			if (hasFilter || hasOrder)
				throw new SOLRITRAFieldsSecurityException(string.Format(Resources.SLibFieldSecurityOnApiFilterOrSort, deniedFilters.Union(deniedOrderners).Aggregate((a, b) => a + ", " + b)));
		}
		/// <summary>
		/// Obtem os nomes dos campos que estão com <b>view</b> negado.
		/// </summary>
		/// <returns>Nomes dos Campos</returns>
		public IEnumerable<string> GetDeniedViewItems()
		{
			IEnumerable<FieldLevelSecurityInfo> fieldSecurityItems = GetFieldLevelSecurity(fls => fls.DenyView);
			deniedViewPropertyMap = deniedViewLookupPropertyMap = null;
			if (!fieldSecurityItems.Any())
				return Enumerable.Empty<string>();
			else
			{
				ApplyFieldLevelSecurity(fieldSecurityItems);
				return FieldLevelSecurityChecker.GetDeniedViewItems(fieldSecurityItems);
			}
		}

		/// <summary>
		/// Adiciona o campo calculado com o esquema de segurança que impedirá retornar o campo ediável ao usuário.
		/// </summary>
		private void ApplyFieldLevelSecurity(IEnumerable<FieldLevelSecurityInfo> deniedViewItems)
		{
			List<MVVMPropertyMap> props = deniedViewPropertyMap = CacheDeniedViewPropertyMap.Get<List<MVVMPropertyMap>>(GetClassMapperCacheKey())?.ToList();
			if (props != null)
			{
				foreach (FieldLevelSecurityInfo item in deniedViewItems)
				{
					MVVMPropertyMap propertyMap = props.SingleOrDefault(w => string.Compare(w.ColumnName, item.ColumnName, true) == 0 && string.Compare(w.TableName, item.TableName, true) == 0);
					props.Remove(propertyMap);
				}
			}
		}
		private void ApplyFieldLevelSecurity(IEnumerable<string> deniedViewItems)
		{
			List<MVVMPropertyMap> props = deniedViewLookupPropertyMap = CacheDeniedViewLookupPropertyMap.Get<List<MVVMPropertyMap>>(GetClassMapperCacheKey())?.ToList();
			if (props != null)
			{
				foreach (string item in deniedViewItems)
				{
					MVVMPropertyMap propertyMap = props.SingleOrDefault(w => string.Compare(w.Name, item, true) == 0);
					props.Remove(propertyMap);
				}
			}
		}
		#endregion
	}
}
