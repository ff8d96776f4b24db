// Stand-in de Totvs.Snowden (cliente de telemetria e NPS do fabricante), pacote que nenhum registro serve.
// Só o que Nps/ e Snowden/ do GARMEREL chamam. O endpoint de telemetria nunca é chamado: as configurações de
// NPS ficam no próprio cliente: as do arquivo JSON nomeado pela chave NpsConfigurationFile do App.config (caminho relativo
// à pasta do programa; uma lista de {"ProductLine", "ProductName", "Interval", "InbetweenInterval", "CustomContent"}),
// lido ao criar o cliente, e as registradas por RegisterConfiguration; as respostas publicadas disparam OnAnswerPublished
// (o GARMEREL as grava em GNPSANSWERHISTORY pelo NpsAnswerHistoryRepository) e o status do usuário é calculado
// com as respostas publicadas neste processo. Os registros do log crítico publicados (PublishLogsAsync) ficam no
// próprio cliente (Published), como ficariam na fila do serviço do fabricante.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Totvs.Snowden.Utils
{
    /// <summary>Utilitários do Snowden (o GARMEREL só importa o namespace).</summary>
    internal static class SnowdenUtils
    {
        internal static bool SameText(string a, string b)
        {
            return string.Equals(a ?? string.Empty, b ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }
    }
}

namespace Totvs.Snowden.Dto.Nps.Resources
{
    /// <summary>Identificação de um produto para o NPS.</summary>
    public class NpsId
    {
        public string ProductLine { get; set; }
        public string ProductName { get; set; }

        public static explicit operator NpsId(string productLine)
        {
            return new NpsId { ProductLine = productLine };
        }
    }
}

namespace Totvs.Snowden.Dto.Nps
{
    /// <summary>Configuração de NPS de um produto (ou de uma linha, com ProductName vazio).</summary>
    public class NpsConfigurationResponse
    {
        public string ProductLine { get; set; }
        public string ProductName { get; set; }
        /// <summary>Dias entre duas respostas do mesmo produto.</summary>
        public int? Interval { get; set; }
        /// <summary>Dias entre duas respostas de produtos quaisquer.</summary>
        public int? InbetweenInterval { get; set; }
        public string CustomContent { get; set; }
    }

    /// <summary>Status do usuário para a pesquisa.</summary>
    public class NpsUserStatusResponse
    {
        public bool CanSendAnswer { get; set; }
        public DateTime? LastAnswerDate { get; set; }
    }

    /// <summary>Resposta publicada.</summary>
    public class NpsAnswer
    {
        public string ProductLine { get; set; }
        public string ProductName { get; set; }
        public string CustomerTotvsId { get; set; }
        public string UserId { get; set; }
        public int Score { get; set; }
        public string Comment { get; set; }
        public DateTime AnswerDate { get; set; }
    }
}

namespace Totvs.Snowden.Nps
{
    using Totvs.Snowden.Utils;

    public interface INpsId
    {
        string ProductLine { get; }
        string ProductName { get; }
        string TotvsClientId { get; }
    }

    public interface INpsUserId
    {
        string UserId { get; }
    }

    public interface INpsConfiguration
    {
        string ProductLine { get; }
        string ProductName { get; }
        int? Interval { get; }
        int? InbetweenInterval { get; }
        string CustomContent { get; }
    }

    public interface INpsAnswerHistory
    {
        string ProductLine { get; }
        string ProductName { get; }
        string TotvsClientId { get; }
        string UserId { get; }
        DateTime LastAnswerDate { get; }
    }

    public class NpsConfigurationQuery
    {
        public string ProductLineEqualsTo { get; set; }
        public bool? ProductNameIsNullOrEmpty { get; set; }
    }

    public class NpsAnswerHistoryQuery
    {
        public string ProductLineEqualsTo { get; set; }
        public string ProductNameEqualsTo { get; set; }
        public string CustomerTotvsIdEqualsTo { get; set; }
        public string UserIdEqualsTo { get; set; }
        /// <summary>Exclui os produtos destas configurações.</summary>
        public NpsConfigurationQuery ProductNameNotIn { get; set; }
    }

    public interface INpsConfigurationRepository : IDisposable
    {
        Task<INpsConfiguration> GetConfigurationAsync(string productLine);
        Task<INpsConfiguration> GetConfigurationAsync(string productLine, string productName);
        Task<IEnumerable<INpsConfiguration>> GetAllAsync(NpsConfigurationQuery query);
    }

    public interface INpsAnswerHistoryRepository : IDisposable
    {
        Task<DateTime?> GetLastAnswerDateAsync(NpsAnswerHistoryQuery query);
    }

    /// <summary>Situação do usuário diante da pesquisa de um produto.</summary>
    public class NpsAnswerStatus
    {
        public bool NpsAvailable { get; set; }
        public DateTime? LastAnswerDate { get; set; }
        public DateTime? NextAnswerDate { get; set; }
        public bool CanSendAnswer { get; set; }
    }

    /// <summary>Configuração do produto, ou da linha quando o produto não tem a sua.</summary>
    public class NpsConfigurationService
    {
        private readonly INpsConfigurationRepository _repository;

        public NpsConfigurationService(INpsConfigurationRepository repository)
        {
            _repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        public async Task<INpsConfiguration> GetConfigurationAsync(string productLine, string productName)
        {
            INpsConfiguration config = null;
            if (!string.IsNullOrEmpty(productName))
                config = await _repository.GetConfigurationAsync(productLine, productName).ConfigureAwait(false);
            return config ?? await _repository.GetConfigurationAsync(productLine).ConfigureAwait(false);
        }
    }

    /// <summary>Decide, pelo histórico de respostas, se o usuário pode responder a próxima pesquisa.</summary>
    public class NpsAnswerStatusService
    {
        private readonly INpsAnswerHistoryRepository _history;
        private readonly NpsConfigurationService _configuration;

        public NpsAnswerStatusService(INpsAnswerHistoryRepository history, NpsConfigurationService configuration)
        {
            _history = history ?? throw new ArgumentNullException(nameof(history));
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        public async Task<bool> CanSendAnswerAsync<T>(T id, DateTime userCreateDate) where T : INpsId, INpsUserId
        {
            return (await GetStatusAsycn(id, userCreateDate).ConfigureAwait(false)).CanSendAnswer;
        }

        public Task<DateTime?> GetLastAnswerDateAsync<T>(T id) where T : INpsId, INpsUserId
        {
            return _history.GetLastAnswerDateAsync(new NpsAnswerHistoryQuery
            {
                ProductLineEqualsTo = id.ProductLine,
                ProductNameEqualsTo = id.ProductName,
                CustomerTotvsIdEqualsTo = id.TotvsClientId,
                UserIdEqualsTo = id.UserId
            });
        }

        public async Task<NpsAnswerStatus> GetStatusAsycn<T>(T id, DateTime userCreateDate) where T : INpsId, INpsUserId
        {
            var status = new NpsAnswerStatus();
            INpsConfiguration config = await _configuration.GetConfigurationAsync(id.ProductLine, id.ProductName).ConfigureAwait(false);
            if (config == null)
                return status;

            status.NpsAvailable = true;
            status.LastAnswerDate = await GetLastAnswerDateAsync(id).ConfigureAwait(false);

            // Próxima resposta do produto: intervalo desde a última resposta (ou desde a criação do usuário)
            DateTime next = (status.LastAnswerDate ?? userCreateDate).AddDays(config.Interval ?? 0);

            // Intervalo entre respostas de produtos quaisquer da linha
            if (config.InbetweenInterval.HasValue)
            {
                DateTime? lastAny = await _history.GetLastAnswerDateAsync(new NpsAnswerHistoryQuery
                {
                    ProductLineEqualsTo = id.ProductLine,
                    CustomerTotvsIdEqualsTo = id.TotvsClientId,
                    UserIdEqualsTo = id.UserId
                }).ConfigureAwait(false);
                if (lastAny.HasValue && lastAny.Value.AddDays(config.InbetweenInterval.Value) > next)
                    next = lastAny.Value.AddDays(config.InbetweenInterval.Value);
            }

            status.NextAnswerDate = next;
            status.CanSendAnswer = next <= DateTime.Now;
            return status;
        }
    }
}

namespace Totvs.Snowden.Dto.Logs
{
    /// <summary>Registro de log crítico enviado ao fabricante.</summary>
    public class LogEntry
    {
        public string Id { get; set; }
        public DateTime Date { get; set; }
        public string HostName { get; set; }
        public string ApplicationName { get; set; }
        public string UserName { get; set; }
        public string Message { get; set; }
        public string StackTrace { get; set; }
        public string Data { get; set; }
        public string LogType { get; set; }
    }
}

namespace Totvs.Snowden.ClientApi
{
    using Totvs.Snowden.Dto.Logs;
    using Totvs.Snowden.Dto.Nps;
    using Totvs.Snowden.Dto.Nps.Resources;
    using Totvs.Snowden.Utils;

    /// <summary>Parte NPS do cliente.</summary>
    public interface INpsClientApi
    {
        event EventHandler<NpsAnswer> OnAnswerPublished;
        Task<NpsConfigurationResponse> GetNpsConfiguration(NpsId id);
        Task<List<NpsConfigurationResponse>> GetNpsConfigurationsAsync(string productLine);
        Task<NpsUserStatusResponse> GetUserStatusAsync(NpsId id, string customerTotvsId, string userId, DateTime userCreateDate);
        Task PublishAnswerAsync(NpsAnswer answer);
    }

    /// <summary>Parte de log crítico do cliente.</summary>
    public interface ILogClientApi
    {
        Task PublishLogsAsync(IEnumerable<LogEntry> logs);
    }

    public interface ISnowdenClientApi
    {
        INpsClientApi Nps { get; }
        ILogClientApi Logs { get; }
    }

    /// <summary>Cliente local: nada sai desta máquina.</summary>
    public class SnowdenClientApi : ISnowdenClientApi
    {
        public SnowdenClientApi()
        {
            Nps = new LocalNpsClientApi();
            Logs = new LocalLogClientApi();
        }

        public INpsClientApi Nps { get; private set; }

        public ILogClientApi Logs { get; private set; }
    }

    /// <summary>Log crítico mantido em memória: os registros publicados.</summary>
    public class LocalLogClientApi : ILogClientApi
    {
        public ConcurrentQueue<LogEntry> Published { get; } = new ConcurrentQueue<LogEntry>();

        public Task PublishLogsAsync(IEnumerable<LogEntry> logs)
        {
            if (logs == null)
                throw new ArgumentNullException(nameof(logs));
            foreach (LogEntry log in logs)
                Published.Enqueue(log);
            return Task.CompletedTask;
        }
    }

    /// <summary>NPS mantido em memória: configurações registradas e respostas publicadas.</summary>
    public class LocalNpsClientApi : INpsClientApi
    {
        private readonly ConcurrentDictionary<string, NpsConfigurationResponse> _configurations =
            new ConcurrentDictionary<string, NpsConfigurationResponse>(StringComparer.OrdinalIgnoreCase);
        private readonly ConcurrentBag<NpsAnswer> _answers = new ConcurrentBag<NpsAnswer>();

        public event EventHandler<NpsAnswer> OnAnswerPublished;

        public LocalNpsClientApi()
        {
            string file = System.Configuration.ConfigurationManager.AppSettings["NpsConfigurationFile"];
            if (string.IsNullOrWhiteSpace(file))
                return;
            file = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
            foreach (NpsConfigurationResponse configuration in Newtonsoft.Json.JsonConvert.DeserializeObject<List<NpsConfigurationResponse>>(System.IO.File.ReadAllText(file)))
                RegisterConfiguration(configuration);
        }

        private static string Key(string productLine, string productName)
        {
            return (productLine ?? string.Empty) + "|" + (productName ?? string.Empty);
        }

        /// <summary>Registra (ou troca) a configuração de NPS de um produto ou de uma linha.</summary>
        public void RegisterConfiguration(NpsConfigurationResponse configuration)
        {
            _configurations[Key(configuration.ProductLine, configuration.ProductName)] = configuration;
        }

        public Task<NpsConfigurationResponse> GetNpsConfiguration(NpsId id)
        {
            NpsConfigurationResponse config;
            _configurations.TryGetValue(Key(id.ProductLine, id.ProductName), out config);
            return Task.FromResult(config);
        }

        public Task<List<NpsConfigurationResponse>> GetNpsConfigurationsAsync(string productLine)
        {
            return Task.FromResult(_configurations.Values
                .Where(c => string.IsNullOrEmpty(productLine) || SnowdenUtils.SameText(c.ProductLine, productLine))
                .ToList());
        }

        public async Task<NpsUserStatusResponse> GetUserStatusAsync(NpsId id, string customerTotvsId, string userId, DateTime userCreateDate)
        {
            NpsConfigurationResponse config = await GetNpsConfiguration(id).ConfigureAwait(false)
                ?? await GetNpsConfiguration(new NpsId { ProductLine = id.ProductLine }).ConfigureAwait(false);
            var status = new NpsUserStatusResponse();
            if (config == null)
                return status;

            status.LastAnswerDate = _answers
                .Where(a => SnowdenUtils.SameText(a.ProductLine, id.ProductLine) && SnowdenUtils.SameText(a.ProductName, id.ProductName)
                            && SnowdenUtils.SameText(a.CustomerTotvsId, customerTotvsId) && SnowdenUtils.SameText(a.UserId, userId))
                .Select(a => (DateTime?)a.AnswerDate)
                .Max();
            status.CanSendAnswer = (status.LastAnswerDate ?? userCreateDate).AddDays(config.Interval ?? 0) <= DateTime.Now;
            return status;
        }

        public Task PublishAnswerAsync(NpsAnswer answer)
        {
            if (answer == null)
                throw new ArgumentNullException(nameof(answer));
            if (answer.Score < 0 || answer.Score > 10)
                throw new ArgumentOutOfRangeException(nameof(answer), answer.Score, "A nota do NPS vai de 0 a 10.");
            if (answer.AnswerDate == default(DateTime))
                answer.AnswerDate = DateTime.Now;
            _answers.Add(answer);
            OnAnswerPublished?.Invoke(this, answer);
            return Task.CompletedTask;
        }
    }
}

namespace Totvs.Snowden.Utils.Cache
{
    /// <summary>Valor em cache com validade em segundos.</summary>
    [Serializable]
    public class CacheItem<T>
    {
        public CacheItem(T value, int ttl)
        {
            Value = value;
            ExpiresAt = DateTime.UtcNow.AddSeconds(ttl);
        }

        public T Value { get; private set; }
        public DateTime ExpiresAt { get; private set; }

        public bool IsExpired()
        {
            return DateTime.UtcNow >= ExpiresAt;
        }
    }

    public interface ISnowdenCacheStorage
    {
        CacheItem<TValue> Get<TKey, TValue>(TKey key);
        void Set<TKey, TValue>(TKey key, CacheItem<TValue> item);
        void Remove<TKey, TValue>(TKey key);
        void Clear<TKey, TValue>();
    }
}

namespace Totvs.Snowden.Utils.Requests
{
    /// <summary>Requisição à API (chave do cache de respostas).</summary>
    [Serializable]
    public class RequestMessage : IEquatable<RequestMessage>
    {
        public string Method { get; set; }
        public string Uri { get; set; }
        public string Content { get; set; }

        public bool Equals(RequestMessage other)
        {
            return other != null && string.Equals(Method, other.Method, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(Uri, other.Uri, StringComparison.Ordinal) && string.Equals(Content, other.Content, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as RequestMessage);
        }

        public override int GetHashCode()
        {
            return ((Method ?? string.Empty).ToUpperInvariant() + "\n" + Uri + "\n" + Content).GetHashCode();
        }
    }

    /// <summary>Resposta da API.</summary>
    [Serializable]
    public class ResponseMessage
    {
        public int StatusCode { get; set; }
        public string Content { get; set; }
    }

    public interface IRequestsCache : IEnumerable<ResponseMessage>
    {
        ResponseMessage this[RequestMessage key] { get; }
        IEnumerable<ResponseMessage> Items { get; }
        ResponseMessage Get(RequestMessage key);
        void Set(RequestMessage key, ResponseMessage value, int ttl);
        void Remove(RequestMessage key);
        void Clear();
    }
}
