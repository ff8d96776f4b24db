/*
 * Defines a chat messaging contract. A sender can post text to one user, to several users, to one
 * profile within a system, to several profiles, or to a mix of users and profiles. A recipient
 * queries messages after a given date, then marks a message read or archives it by message code.
 * GetUsersCount reports how many users a list of profiles covers.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace GARMEREL.Lib.Interfaces.Server
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSMessageChatServer : IRMSServer, IDisposable
    {
        [OperationContract]
        void MarkMessageAsRead(string user, int codMessage);

        [OperationContract]
        void PostMessageToProfiles(string codUsuarioSender, List<SOLRITRAMessageChatProfile> perfis, string messageText);

        [OperationContract]
        void PostMessageToProfile(string codUsuarioSender, string codSistema, string codPerfil , string messageText);

        [OperationContract]
        void PostMessageToUser(string codUsuarioSender, string codUsuarioTo, string messageText);

        [OperationContract]
        void PostMessageToUsers(string codUsuarioSender, List<string> codUsuariosTo, string messageText);

        [OperationContract]
        List<SOLRITRAMessageChatEntry> QueryMessages(string codUsuarioTo, DateTime lastQueryDate);

        [OperationContract]
        void ArchiveMessage(string user, int codMessage);

        [OperationContract]
        int GetUsersCount(List<SOLRITRAMessageChatProfile> perfis);

        /// <summary>
        /// This method takes both explicit user codes and profiles, so a single post can reach both
        /// groups.
        /// </summary>
        [OperationContract]
        void PostMessage(string codUsuarioSender, List<string> codUsuariosTo, List<SOLRITRAMessageChatProfile> perfis, string messageText);
    }
}
