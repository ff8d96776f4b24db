/*
 * Delegate signatures for a chained asynchronous begin/end pair that takes a timeout, callback and
 * state.
 */
using System;
using System.ServiceModel.Channels;
using System.ServiceModel;

namespace GARMEREL.Lib.ChannelFactory
{
    internal delegate IAsyncResult ChainedBeginHandler(TimeSpan timeout, AsyncCallback asyncCallback, Object state);
    internal delegate void ChainedEndHandler(IAsyncResult result);
}
