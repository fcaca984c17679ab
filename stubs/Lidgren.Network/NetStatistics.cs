// Replacement of the Lidgren.Network (gen2) statistics of a NetServer or NetClient, handing on to
// LiteNetLib: byte counts over all of its connections since Start.
namespace Lidgren.Network
{
	public sealed class NetStatistics
	{
		private readonly LiteNetLib.LiteNetManager m_manager;

		internal NetStatistics( LiteNetLib.LiteNetManager manager )
		{
			m_manager = manager;
		}

		public long BytesSent
		{
			get { return m_manager.Statistics.BytesSent; }
		}

		public long BytesReceived
		{
			get { return m_manager.Statistics.BytesReceived; }
		}
	}
}
