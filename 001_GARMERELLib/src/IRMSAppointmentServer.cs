/*
 * Service contract for polling a user's new appointments and tasks and recording execution
 * details. It also creates appointments, either from loose fields or from an appointment details
 * object.
 */
using System;
using System.Data;
using System.ServiceModel;


namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
    public interface IRMSAppointmentServer : IRMSServer
    {
        [OperationContract]
        DataTable CheckForNewAppointments(string CodUsuario, DateTime HoraInicial);

        //informa dados de inicio, término, comentário, descrição...
        [OperationContract]
        void UpdateAppointmentExecution(object[] parameters);

        //includes an appointment
        [OperationContract]
        void IncludeAppointment(string CodUsuario, string Descricao, string Detalhe, DateTime DataInicial, string Action, string PrimaryKey, string reminder);

        /// <summary>
        /// Published as InsertAppointment so it does not clash with the field-based overload;
        /// unlike that overload, it also takes a recurrence argument.
        /// </summary>
        [OperationContract(Name="InsertAppointment")]
        void IncludeAppointment(Lib.Appointments.SOLRITRAAppointmentDetails appointment, string CodUsuario, string Action, string PrimaryKey, string reminder, string recurrence);

        [OperationContract]
        DataTable CheckForNewTaks(object[] parameters);
    }
}
