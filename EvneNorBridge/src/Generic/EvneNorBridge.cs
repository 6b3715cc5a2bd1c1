/*
 * Default IEvneNorBridge: the constructor builds the wrapper Client, and Dispose releases it once
 * and nulls the field, so a second Dispose does nothing and later Client reads return null.
 */
using EvneNor.Bridge.API.Internal;
using EvneNor.Bridge.Wrapper;


namespace EvneNor.Bridge.Generic
{
	internal class EvneNorBridge : IEvneNorBridge
	{
		public object Control { get; set; }
		public IClient Client { get { return m_Client; } }

		private IClient m_Client;


		public EvneNorBridge () 
		{
			m_Client = new Client();
		}

		public void Dispose ()
		{
			if (m_Client != null) {
				m_Client.Dispose();
				m_Client = null;
			}
		}
	}
}
