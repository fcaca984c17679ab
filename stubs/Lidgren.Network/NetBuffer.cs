// Replacement of the Lidgren.Network (gen2) NetBuffer, handing on to LiteNetLib: the bytes of one
// message. Values are read back in the order they were written; ReadMessage refills a buffer with the
// message it hands out and rewinds it. A string is its UTF-8 byte count (7 bits a byte, low bits
// first) followed by those bytes.
using System;
using System.Net;
using System.Text;

namespace Lidgren.Network
{
	public sealed class NetBuffer
	{
		private byte[] m_data;

		private int m_length;

		private int m_readPosition;

		public NetBuffer()
		{
			m_data = new byte[32];
		}

		public void Write( byte source )
		{
			EnsureCapacity( m_length + 1 );
			m_data[m_length++] = source;
		}

		public void Write( string source )
		{
			byte[] bytes = Encoding.UTF8.GetBytes( source );
			uint count = (uint)bytes.Length;
			while ( count >= 0x80 )
			{
				Write( (byte)( count | 0x80 ) );
				count >>= 7;
			}
			Write( (byte)count );
			WriteBytes( bytes );
		}

		public byte ReadByte()
		{
			if ( m_readPosition >= m_length )
				throw new NetException( "Trying to read past the end of the buffer" );
			return m_data[m_readPosition++];
		}

		public string ReadString()
		{
			int count = 0;
			int shift = 0;
			byte part;
			do
			{
				part = ReadByte();
				count |= ( part & 0x7F ) << shift;
				shift += 7;
			} while ( ( part & 0x80 ) != 0 );
			if ( count < 0 || count > m_length - m_readPosition )
				throw new NetException( "Trying to read past the end of the buffer" );
			string result = Encoding.UTF8.GetString( m_data, m_readPosition, count );
			m_readPosition += count;
			return result;
		}

		/// <summary>
		/// An address is its byte count, its bytes, then the port (2 bytes, low byte first).
		/// </summary>
		public IPEndPoint ReadIPEndPoint()
		{
			int count = ReadByte();
			if ( count > m_length - m_readPosition )
				throw new NetException( "Trying to read past the end of the buffer" );
			byte[] address = new byte[count];
			Array.Copy( m_data, m_readPosition, address, 0, count );
			m_readPosition += count;
			int port = ReadByte();
			port |= ReadByte() << 8;
			return new IPEndPoint( new IPAddress( address ), port );
		}

		internal void Write( IPEndPoint source )
		{
			byte[] address = source.Address.GetAddressBytes();
			Write( (byte)address.Length );
			WriteBytes( address );
			Write( (byte)( source.Port & 0xFF ) );
			Write( (byte)( source.Port >> 8 ) );
		}

		/// <summary>
		/// The bytes written so far.
		/// </summary>
		internal byte[] ToArray()
		{
			byte[] result = new byte[m_length];
			Array.Copy( m_data, result, m_length );
			return result;
		}

		/// <summary>
		/// Replaces the contents with a received message and rewinds reading to its start.
		/// </summary>
		internal void SetContents( byte[] data )
		{
			m_length = 0;
			m_readPosition = 0;
			WriteBytes( data );
		}

		internal static byte[] FromString( string source )
		{
			NetBuffer buffer = new NetBuffer();
			buffer.Write( source );
			return buffer.ToArray();
		}

		private void WriteBytes( byte[] source )
		{
			EnsureCapacity( m_length + source.Length );
			Array.Copy( source, 0, m_data, m_length, source.Length );
			m_length += source.Length;
		}

		private void EnsureCapacity( int needed )
		{
			if ( needed <= m_data.Length )
				return;
			byte[] larger = new byte[Math.Max( needed, m_data.Length * 2 )];
			Array.Copy( m_data, larger, m_length );
			m_data = larger;
		}
	}
}
