/*
 * Exposes one process-wide IEvneNorBridge, created when this type initializes; the private
 * constructor stops anyone making instances of it.
 */
using EvneNor.Bridge.Generic;


namespace EvneNor.Bridge
{
	public class EvneNorBridge
	{
		private EvneNorBridge () {}

		public static IEvneNorBridge Instance { get { return m_Instance; } }

		private static IEvneNorBridge m_Instance = new EvneNor.Bridge.Generic.EvneNorBridge();
	}
}
