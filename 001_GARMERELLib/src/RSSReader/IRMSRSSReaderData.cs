/*
 * Declares the WCF data service behind the RSS reader, covering per-user channels, feed items with
 * a status, reader settings and outgoing mail. Most parameters are typed Object, so the contract
 * does not fix their actual types; the caller and the server implementation must agree on them.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Data;

namespace GARMEREL.Lib.RSSReader
{
    [ServiceContract( Namespace = "http://www.valrelin.com/" )]
    public interface IRMSRSSReaderData : IRMSServer
    {
        /// <summary>
        /// Returns an int, as does InsertGRSSCanalUsuario, while the Set methods return nothing.
        /// </summary>
        [OperationContract]
        int InsertGRSSItemUsuario(Object codUsuario, Object status, Object idCanal, Object url, Object title, Object description, Object pubDate);

        [OperationContract]
        void SetStatus(Object codUsuario, Object idItem, Object newStatus);

        [OperationContract]
        DataTable GetSignedChannels(Object codUsuario, bool onlySendMail);

        [OperationContract]
        bool CheckRegisteredChannel(Object codUsuario, Object urlCanal);

        [OperationContract]
        void DeleteChannel(Object codUsuario, Object idCanal);

        /// <summary>
        /// Insert and Set take the same channel fields, but Set also takes idCanal to pick the
        /// existing channel.
        /// </summary>
        [OperationContract]
        int InsertGRSSCanalUsuario(Object codUsuario, Object urlCanal, Object login, Object senha, Object enviarEmail, Object tituloCanal, Object sincronizarCanal, Object favorito);

        [OperationContract]
        void SetGRSSCanalUsuario(Object codUsuario, Object idCanal, Object urlCanal, Object login, Object senha, Object enviarEmail, Object tituloCanal, Object sincronizarCanal, Object favorito);

        [OperationContract]
        DataTable GetItemUsuario(Object codUsuario);

        [OperationContract]
        string GetEmailUsuario(Object codUsuario);
        /// <summary>
        /// Combines configuration and mail address in one dictionary whose keys the contract does
        /// not fix.
        /// </summary>
        [OperationContract]
        Dictionary<string, object> GetConfigAndUserMail(Object userId);

        [OperationContract]
        DataTable GetConfigUsuario(Object codUsuario);

        [OperationContract]
        void InsertGRSSConfigUsuario(Object codUsuario, Object refreshTime, Object popupTime, Object proxyAddress, Object proxyPort, Object iniciarAoLogar);

        [OperationContract]
        void SetConfigUsuario(Object codUsuario, Object refreshTime, Object popupTime, Object proxyAddress, Object proxyPort, Object iniciarAoLogar);

        /// <summary>
        /// Unlike the other operations, this one takes typed parameters, including codColigada as
        /// an int.
        /// </summary>
        [OperationContract]
        void SendMail(int codColigada, string codUsuario, string sender, string to, string subject, string Body);
    }
}
