/*
 * Bridge contract: a settable Control object, the IClient, and Dispose.
 */
using System;
using EvneNor.Bridge.API.Internal;

namespace EvneNor.Bridge
{
	public interface IEvneNorBridge : IDisposable
	{
		object Control { get; set; }
		IClient Client { get; }
	}
}
