/*
 * Builds one text from an exception's message followed by each nested inner exception's message,
 * outermost first, one per line with CRLF separators.
 */
using System;
using GARMEREL.Lib.Utils;
using System.Data.Common;

namespace GARMEREL.Lib.Data
{
    public class ExceptionUtils
    {
        public static String GetExceptionText(System.Exception e)
        {        
            String inner = GetInnerMessages(e);
            // With no inner exceptions only the top message is returned, so no trailing line break
            // is added.
            return inner == String.Empty ? e.Message : e.Message + "\r\n" + inner;
        }

        public static String GetInnerMessages(System.Exception e)
        {
            String result = String.Empty;
            System.Exception x = e.InnerException;
            while (x != null)
            {
                if (result == String.Empty)
                    result = x.Message;
                else
                    result += "\r\n" + x.Message;
                x = x.InnerException;
            }

            return result;
        }
    }
}
