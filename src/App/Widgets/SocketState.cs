using System.Net.Sockets;

namespace App.Widgets
{
	public static class SocketState
	{
		/// <summary>
		/// Probes the client's socket: connected unless a poll says it is readable with nothing
		/// to read (closed by the peer) or it reports an error.
		/// </summary>
		public static bool IsConnected (
			TcpClient client)
		{
			if (client == null || client.Client == null || client.Connected == false)
			{
				return false;
			}
			try
			{
				Socket socket = client.Client;
				if (socket.Poll (0, SelectMode.SelectError))
				{
					return false;
				}
				return !(socket.Poll (0, SelectMode.SelectRead) && socket.Available == 0);
			}
			catch (SocketException)
			{
				return false;
			}
		}
	}
}
