/*
 * Reads and writes the controller row in GNOTIFYSERVEREXECUTION through IDbServices, converting
 * between ControllerEntity and ControllerModel. Every method catches and logs its own exceptions,
 * so callers see a failure only as a null or false result, and Add gives no sign of it at all.
 * ServerNow exposes the database clock that both Modify and the executor's context use.
 */
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Data.ORM.Dapper.Mapper;
using GARMEREL.Lib.Data.ORM.Utils;
using GARMEREL.Lib.Monitoring.Tracklog;
using GARMEREL.Lib.Server.NotifyServer.Domain;
using System;
using System.Collections.Generic;

namespace GARMEREL.Lib.Server.NotifyServer.Infra
{
    public class ControllerRepository : IControllerRepository
    {
        private IDbServices _dbs { get; }

        public ControllerRepository(IDbServices dbs)
        {
            _dbs = dbs;
        }

        /// <summary>
        /// Reads with the dialect's no-lock hint and bound parameters for both key names. A query
        /// failure is logged and yields null, which callers cannot tell apart from a missing row.
        /// </summary>
        public ControllerEntity Get(string notifyServerName, string executorName)
        {
            try
            {
                var parms = new Dictionary<string, object>();

                string paramNotifyServerName = parms.AddNewParameterAndNameIt("NOTIFYSERVERNAME", notifyServerName, _dbs.Dialect);
                string paramExecutorName = parms.AddNewParameterAndNameIt("EXECUTORNAME", executorName, _dbs.Dialect);
                
                var sql = $@"SELECT NOTIFYSERVERNAME, EXECUTORNAME, SERVERNAME, LASTPOOLDATE FROM GNOTIFYSERVEREXECUTION {_dbs.Dialect.NoLockStatment}  
                     WHERE NOTIFYSERVERNAME = {paramNotifyServerName} 
                     AND   EXECUTORNAME = {paramExecutorName} ";

                var controllerModel = _dbs.Get<ControllerModel>(sql, parms);

                return ControllerMapper.ToEntity(controllerModel);
            }
            catch (Exception e)
            {
                SOLRITRATracklog.Error(LogOption.File, TargetLog.RmLib.NotifyServer.NotifyServerRepository, $"Erro ao buscar a execução do 'NotifyExecutor!' Info:{notifyServerName}|{executorName}", e);
            }
            return null;
        }

        /// <summary>
        /// A null entity is ignored, and insert failures are logged without reaching the caller.
        /// </summary>
        public void Add(ControllerEntity entity)
        {
            try
            {
                if (entity != null)
                {
                    var model = entity.ToModel();
                    
                    _dbs.Insert(model, ControllerClassMapper.Default);
                }
            }
            catch (Exception e)
            {
                SOLRITRATracklog.Error(LogOption.File, TargetLog.RmLib.NotifyServer.NotifyServerRepository, $"Erro ao inserir uma execução do 'NotifyExecutor!' Info:{entity.NotifyServerName}|{entity.ExecutorName}|{entity.ServerName}", e);
            }
        }

        /// <summary>
        /// Stamps LastPoolDate on the caller's own entity with the database time before saving, so
        /// that object also carries the new date. Returns the update result, or false for a null
        /// entity or an error.
        /// </summary>
        public bool Modify(ControllerEntity entity)
        {
            try
            {
                if (entity != null)
                {
                    //atualiza a data da execução para preservar o lock deste controlador
                    entity.LastPoolDate = ServerNow();

                    var model = entity.ToModel();

                    return _dbs.Update(model, true);
                }
            }
            catch (Exception e)
            {
                SOLRITRATracklog.Error(LogOption.File, TargetLog.RmLib.NotifyServer.NotifyServerRepository, $"Erro ao atualizar execução do 'NotifyExecutor!' Info:{entity.NotifyServerName}|{entity.ExecutorName}|{entity.ServerName}", e);
            }
            return false;
        }

        public DateTime ServerNow() => _dbs.ServerNow();
    }
}
