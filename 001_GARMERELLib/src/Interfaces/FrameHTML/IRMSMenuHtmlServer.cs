/*
 * Defines a server-side menu contract. It returns the menu as a typed list, or as a raw DataSet
 * filtered by values the caller supplies, optionally with policies.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;

namespace GARMEREL.Lib.Interfaces.FrameHTML
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSMenuHtmlServer : IRMSServer, IDisposable
    {
        [OperationContract]
        List<MenuOptionsFrameHtml> GetMenuHtml();

        [OperationContract(Name="GetMenuHtmlData")]
        DataSet GetMenuHtmlData(object[] filter, bool blnGetPolicies);
    }
}
