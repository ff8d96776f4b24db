/*
 * Serializable holder for an access token and a refresh token, set together through the
 * constructor and exposed as data members and to COM.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Interfaces
{
    /// <summary>
    /// Because IsReference is true, DataContractSerializer writes object-reference ids, so one
    /// instance reached twice in a graph is serialized once.
    /// </summary>
    [DataContract(
        Namespace = SOLRITRAConsts.VALRELINNamespace,
        IsReference = true
        )]
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class TokenJwt
    {
        private string access_token;
        [DataMember]
        public string Access_token
        {

            get => access_token;
            set => access_token = value;
        }

        private string refresh_token;
        [DataMember]
        public string Refresh_token
        {

            get => refresh_token;
            set => refresh_token = value;
        }

        public TokenJwt(
            string access_token,
            string refresh_token
            )
        {
            Access_token = access_token;
            Refresh_token = refresh_token;
        }
    }
}
