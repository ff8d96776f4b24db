/*
 * Forwards an old-job insert to a remote server object from the broker and returns that server's
 * Int32 result.
 */
using System;
using System.Collections.Concurrent;

using GARMEREL.Lib.Client;

namespace GARMEREL.Lib
{
	public static class SOLRITRAOldJobClient
	{
		public static Int32 Insert(SOLRITRAContext context, Int32 jobId, String Params, Int32 action, Int32 replaceId, DateTime scheduleTime)
		{
			// Each call creates its own proxy, and the using block disposes it once Insert returns
			// or throws.
			using (IRMSOldJobServer jobServer = SOLRITRABroker.CreateRemoteObject<IRMSOldJobServer>("SOLRITRAOldJobServer"))
			{
				return jobServer.Insert(context, jobId, Params, action, replaceId, scheduleTime);
			}
		}
	}
}
