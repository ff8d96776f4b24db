/*
 * Runs a periodic executor that picks one server as the controller for a notify-server and
 * executor pair, and runs the subclass's work only on the server that holds or takes over that
 * role. Each Execute call registers services, reads parameters, checks preconditions and applies
 * the polling interval before it loads the controller record. With no record, this server claims
 * the role. If it is already the controller, it refreshes its survival and processes. Otherwise it
 * processes only after the other holder is found inactive and takeover succeeds. Processing starts
 * background tasks, one per worker or one with no worker, and each task wraps DoProcessController
 * in a NotifySemaphore red/green switch guarded by one static lock.
 */
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Server.NotifyServer.Domain.Services;
using GARMEREL.Lib.Monitoring.Tracklog;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System;
using GARMEREL.Lib.Server.NotifyServer.Infra;
using System.Linq;
using DevExpress.Utils.Extensions;

namespace GARMEREL.Lib.Server.NotifyServer.Domain
{
    public abstract class SOLRITRANotifyServerExecutorController : SOLRITRANotifyServerExecutor
    {
        #region Fields

        /// <summary>
        /// These are filled by DoLoadServices from the services added in DoAddServices, and Execute
        /// uses them only after InitController returns true.
        /// </summary>
        private IControllerRepository _controllerRepository;
        private IControllerChecker _verifyServerIsController;
        private IControllerSurvivalUpdater _refreshController;
        private IControllerActivityChecker _verifyLiveController;
        private IControllerTakeOver _controllerTakeOver;

        /// <summary>
        /// Read again on every Execute; a null result stops the executor before any of these
        /// services is used.
        /// </summary>
        private SOLRITRANotifyServerExecutorControllerParameters _parms;

        /// <summary>
        /// Because the field is static, every instance of every subclass in the process shares one
        /// lock, so the green check and the switch to red happen as one step.
        /// </summary>
        private static readonly object _semaphoreLock = new object();

        #endregion

        #region Constructors

        /// <summary>
        /// The first constructor passes 0 as the start delay; the second passes the caller's
        /// optional delay through to the base.
        /// </summary>
        public SOLRITRANotifyServerExecutorController(string aliasName, double interval) : base(aliasName, 0, interval, 0, false)
        {
        }

        public SOLRITRANotifyServerExecutorController(string aliasName, double interval, int? delayBeforeStart) : base(aliasName, 0, interval, delayBeforeStart, false)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// These hooks have defaults: a false from DoCanExecute or DoPrepare skips work, and the
        /// empty worker list makes ProcessController start a single task with no worker.
        /// </summary>
        protected virtual bool DoCanExecute() => true;

        protected virtual bool DoPrepare() => true;

        protected virtual IEnumerable<INotifyServerWorker> DoGetWorkers() => Enumerable.Empty<INotifyServerWorker>();

        /// <summary>
        /// Called once per task while its semaphore key is red; it receives null when DoGetWorkers
        /// returned no workers.
        /// </summary>
        protected abstract void DoProcessController(INotifyServerWorker worker);

        /// <summary>
        /// Logs in finally when DoCanExecute returns false or throws; there is no catch, so an
        /// exception still reaches Execute.
        /// </summary>
        private bool CanExecute()
        {
            bool retorno = false;
            try
            {
                retorno = DoCanExecute();
            }
            finally
            {
                if (!retorno)
                {
                    SOLRITRATracklog.Debug(LogOption.File, TargetLog.RmLib.NotifyServer.NotifyServerAffinityController, "{ServerName} - O Executor: {GetTypeName}, não pode ser executado pois não atendeu os pré-requisitos de configuração. O mesmo não irá executar novamente!", ServerName, this.GetType().Name);
                }
            }
            
            return retorno;
        }

        /// <inheritdoc/>
        public override void Execute(object item)
        {
            // Services are registered again on every call, and if that returns false this cycle
            // ends here.
            if (!InitController()) return;

            _parms = DoGetParameters();
            if (_parms == null)
            {
                //possui erro na configuração, o executor é parado!
                StopExecutor();
                return;
            }

            // ApplyPollingInterval runs between the check and the early return, so it is applied
            // whether or not the preconditions passed.
            bool canExecute = CanExecute();

            ApplyPollingInterval();

            if (!canExecute) return;
            
            // A null result means no server holds the controller record for this notify-server and
            // executor pair yet.
            var notifyEntity = _controllerRepository.Get(_parms.NotifyServerName, _parms.ExecutorName);

            // CurrentDate comes from the repository's ServerNow, not from the local clock.
            var context = new ExecutionContext()
            {
                DatabaseId = Dbs.DatabaseId,
                ExecutorName = _parms.ExecutorName,
                ExpiredInterval = _parms.ExpiredInterval,
                ServerName = ServerName,
                NotifyServerName = _parms.NotifyServerName,
                Entity = notifyEntity,
                CurrentDate = _controllerRepository.ServerNow()
            };

            if (notifyEntity == null)
            {
                // After claiming the role this cycle returns without processing; work starts on a
                // later call once the record is found.
                TakesUp(context);
                return;
            }

            if (_verifyServerIsController.IsController(context))
            {
                // Survive is called before processing on every cycle in which this server is the
                // controller.
                _refreshController.Survive(context);

                ProcessController(context);
            }
            else
            {
                // Another server holds the role, so this one processes only if that server is not
                // active and TakesOn returns true.
                if (_verifyLiveController.IsActive(context)) return;
                if (!_controllerTakeOver.TakesOn(context)) return;

                ProcessController(context);
            }
        }

        private void TakesUp(ExecutionContext context)
        {
            // The new record names this server, and its LastPoolDate is the repository time taken
            // for this cycle.
            context.Entity = new ControllerEntity()
            {
                ExecutorName = context.ExecutorName,
                ServerName = context.ServerName,
                NotifyServerName = context.NotifyServerName,
                LastPoolDate = context.CurrentDate
            };
            SOLRITRATracklog.Debug(LogOption.File, TargetLog.RmLib.NotifyServer.NotifyServerAffinityController, $"Não foi encontrado dados da tabela de controlador para o Serviço '{_parms.NotifyServerName}|{_parms.ExecutorName}'!");
            _controllerTakeOver.TakesUp(context);
        }

        private bool InitController()
        {
            // Dbs must be set up first, because DoAddServices registers that same instance as the
            // IDbServices singleton.
            InitializeDbs();
            return RegisterServices();
        }

        protected override void DoAddServices(IRMSServicesBuilder serviceBuilder)
        {
            // The repository, checkers and takeover are registered as transient, while the
            // database services are one shared instance.
            serviceBuilder.AddSingleton<IDbServices>(Dbs)
                .AddTransient<IControllerRepository, ControllerRepository>()
                .AddTransient<IControllerChecker, ControllerChecker>()
                .AddTransient<IControllerSurvivalUpdater, ControllerSurvivalUpdater>()
                .AddTransient<IControllerActivityChecker, ControllerActivityChecker>()
                .AddTransient<IControllerTakeOver, ControllerTakeOver>();
        }

        protected override void DoLoadServices()
        {
            _controllerRepository = this.GetService<IControllerRepository>();
            _verifyServerIsController = this.GetService<IControllerChecker>();
            _refreshController = this.GetService<IControllerSurvivalUpdater>();
            _verifyLiveController = this.GetService<IControllerActivityChecker>();
            _controllerTakeOver = this.GetService<IControllerTakeOver>();
        }
        /// <summary>
        /// Returning null marks a configuration error and makes Execute stop the executor.
        /// </summary>
        protected abstract SOLRITRANotifyServerExecutorControllerParameters DoGetParameters();

        private void ProcessController(ExecutionContext context)
        {
            try
            {
                // DoPrepare runs on the calling thread before any task starts, and false skips
                // processing for this cycle.
                if (!DoPrepare())
                    return;

                IEnumerable<INotifyServerWorker> workers = DoGetWorkers();

                // The tasks are not awaited, so this catch covers only DoPrepare, DoGetWorkers and
                // starting the tasks; errors from DoProcessController are caught inside each task.
                if (!workers.Any())
                {
                    Task.Run(() => ProcessControllerAsync(context, null));
                    return;
                }

                workers.ForEach(w =>
                {
                    _ = Task.Run(() =>
                    {
                        // Each worker gets a new CancellationTokenSource on every cycle, set
                        // inside its task before the semaphore check.
                        w.CancelationToken = new CancellationTokenSource();

                        SOLRITRATracklog.Debug(LogOption.File, TargetLog.RmLib.NotifyServer.NotifyServerAffinityController,
                            $"Worker encontrado {context.NotifyServerName}, executor: {context.ExecutorName}, worker {w.WorkerName}, serverName:{context.ServerName}!");

                        ProcessControllerAsyncMultiThread(context, w);
                    });
                }
                );
            }
            catch (Exception e)
            {
                SOLRITRATracklog.Error(LogOption.File, TargetLog.RmLib.NotifyServer.NotifyServerAffinityController, $"Erro ao processar controlador [{context.NotifyServerName} - {context.ExecutorName}]!", e);
            }
        }

        /// <summary>
        /// The semaphore key includes the worker name, so different workers of one executor can run
        /// at once. A second task for the same worker, for example from the next cycle while the
        /// previous run is still busy, sees red and only logs.
        /// </summary>
        private void ProcessControllerAsyncMultiThread(ExecutionContext context, INotifyServerWorker worker)
        {
            if (worker == null)
                return;

            bool isGreen;
            bool isRed = false;
            // Only one task in this process can move a given key from green to red, because the
            // check and the switch share the lock.
            lock (_semaphoreLock)
            {
                isGreen = NotifySemaphore.IsGreen(context.DatabaseId, context.NotifyServerName, context.ExecutorName, worker.WorkerName);
                if (isGreen)
                    isRed = NotifySemaphore.Red(context.DatabaseId, context.NotifyServerName, context.ExecutorName, worker.WorkerName);
            }

            if (isGreen)
            {
                SOLRITRATracklog.Debug(LogOption.File, TargetLog.RmLib.NotifyServer.NotifyServerAffinityController,
                    $"Semáfaro verde - NotifyServerName: {context.NotifyServerName}, executor: {context.ExecutorName}, worker {worker.WorkerName}, serverName:{context.ServerName}!");
                // This task does the work only when Red returns true; if it returns false, nothing
                // runs and the key is not reset to green here.
                if (isRed)
                {
                    SOLRITRATracklog.Debug(LogOption.File, TargetLog.RmLib.NotifyServer.NotifyServerAffinityController,
                        $"Semáfaro alterado para vermelho - NotifyServerName {context.NotifyServerName}, executor: {context.ExecutorName} , worker {worker.WorkerName}, serverName:{context.ServerName}!");
                    try
                    {
                        try
                        {
                            DoProcessController(worker);
                        }
                        catch (Exception e)
                        {
                            SOLRITRATracklog.Error(LogOption.File, TargetLog.RmLib.NotifyServer.NotifyServerAffinityController, $"Erro ao processar controlador [{context.NotifyServerName} - {context.ExecutorName} - {worker.WorkerName}]!", e);
                        }
                    }
                    finally
                    {
                        // Green runs in finally, so the key is reset even if logging or processing
                        // throws, and the next cycle can run this worker again.
                        NotifySemaphore.Green(context.DatabaseId, context.NotifyServerName, context.ExecutorName, worker.WorkerName);
                        SOLRITRATracklog.Debug(LogOption.File, TargetLog.RmLib.NotifyServer.NotifyServerAffinityController,
                            $"Semáfaro alterado para verde - {context.NotifyServerName}, executor: {context.ExecutorName}, worker {worker.WorkerName} ,serverName:{context.ServerName}!");
                    }
                }
            }
            else
            {
                SOLRITRATracklog.Debug(LogOption.File, TargetLog.RmLib.NotifyServer.NotifyServerAffinityController,
                    $"Semáfaro vermelho - NotifyServerName: {context.NotifyServerName}, executor: {context.ExecutorName}, serverName:{context.ServerName}, worker {worker.WorkerName}!");
            }
        }

        /// <summary>
        /// Only called with a null worker. IsGreen checks the key without a worker name, and Red
        /// and Green receive worker?.WorkerName, which is null here.
        /// </summary>
        private void ProcessControllerAsync(ExecutionContext context, INotifyServerWorker worker)
        {
            bool isGreen;
            bool isRed = false;
            lock (_semaphoreLock)
            {
                isGreen = NotifySemaphore.IsGreen(context.DatabaseId, context.NotifyServerName, context.ExecutorName);
                if (isGreen)
                    isRed = NotifySemaphore.Red(context.DatabaseId, context.NotifyServerName, context.ExecutorName, worker?.WorkerName);
            }

            if (isGreen)
            {
                SOLRITRATracklog.Debug(LogOption.File, TargetLog.RmLib.NotifyServer.NotifyServerAffinityController,
                    $"Semáfaro verde - NotifyServerName: {context.NotifyServerName}, executor: {context.ExecutorName}, , worker: {worker?.WorkerName}, serverName:{context.ServerName}!");
                if (isRed)
                {
                    SOLRITRATracklog.Debug(LogOption.File, TargetLog.RmLib.NotifyServer.NotifyServerAffinityController,
                        $"Semáfaro alterado para vermelho - NotifyServerName {context.NotifyServerName}, executor: {context.ExecutorName}, worker: {worker?.WorkerName},  serverName:{context.ServerName}!");
                    try
                    {
                        try
                        {
                            // Passes null directly, so the subclass always gets no worker on this
                            // path.
                            DoProcessController(null);
                        }
                        catch (Exception e)
                        {
                            SOLRITRATracklog.Error(LogOption.File, TargetLog.RmLib.NotifyServer.NotifyServerAffinityController, $"Erro ao processar controlador [{context.NotifyServerName} - {context.ExecutorName}]!", e);
                        }
                    }
                    finally
                    {
                        NotifySemaphore.Green(context.DatabaseId, context.NotifyServerName, context.ExecutorName, worker?.WorkerName);
                        SOLRITRATracklog.Debug(LogOption.File, TargetLog.RmLib.NotifyServer.NotifyServerAffinityController,
                            $"Semáfaro alterado para verde - {context.NotifyServerName}, executor: {context.ExecutorName}, worker: {worker?.WorkerName}, serverName:{context.ServerName}!");
                    }
                }
            }
            else
            {
                SOLRITRATracklog.Debug(LogOption.File, TargetLog.RmLib.NotifyServer.NotifyServerAffinityController,
                    $"Semáfaro vermelho - NotifyServerName: {context.NotifyServerName}, executor: {context.ExecutorName}, worker: {worker?.WorkerName}, serverName:{context.ServerName}!");
            }
        }

        #endregion
    }
}
