using System;
using System.Threading;

namespace GARMEREL.Lib.Schedule
{
    /// <summary>
    /// Tarefa periódica: dispara o evento <see cref="Exec"/> a cada <see cref="Interval"/> milissegundos enquanto habilitada.
    /// </summary>
    public class SOLRITRATask : IDisposable
    {
        #region Campos
        private readonly object _lock = new object();
        private Timer _timer;
        private int _interval = 60000;
        private bool _enabled;
        private CorporePrincipal _principal;
        #endregion

        #region Eventos
        /// <summary>
        /// Disparado a cada intervalo.
        /// </summary>
        public event Action Exec;
        #endregion

        #region Propriedades
        /// <summary>
        /// Intervalo em milissegundos.
        /// </summary>
        public int Interval
        {
            get { return _interval; }
            set
            {
                lock (_lock)
                {
                    _interval = value;
                    if (_timer != null)
                        _timer.Change(_interval, _interval);
                }
            }
        }

        /// <summary>
        /// Indica se a tarefa está ativa. Atribuir inicia ou para a tarefa.
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (value)
                    Start();
                else
                    Stop();
            }
        }
        #endregion

        #region Métodos
        public void Start()
        {
            lock (_lock)
            {
                _principal = SOLRITRAContextManager.GetContextData(); // o login de quem iniciou vale em cada disparo (o Mono não leva o contexto à thread do timer)
                if (_timer == null)
                    _timer = new Timer(OnTimer, null, _interval, _interval);
                _enabled = true;
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
                _enabled = false;
            }
        }

        private void OnTimer(object state)
        {
            Action handler = Exec;
            if (_enabled && handler != null)
            {
                SOLRITRAContextManager.SetContextData(_principal);
                handler();
            }
        }

        public void Dispose()
        {
            Stop();
        }
        #endregion
    }
}
