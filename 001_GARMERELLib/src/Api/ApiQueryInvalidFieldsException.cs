/*
 * Exception raised when an API query names invalid fields. The parameterless form takes its
 * message from the project's resource strings.
 */
using System;

namespace GARMEREL.Lib.Api
{
    public class ApiQueryInvalidFieldsException : SystemException
    {
        public ApiQueryInvalidFieldsException() : base(GARMEREL.Lib.Properties.Resources.SApiQueryInvalidFieldsException) { }
        public ApiQueryInvalidFieldsException(string message) : base(message) { }
    }
}
