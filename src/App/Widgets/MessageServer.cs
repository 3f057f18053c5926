/*
 * Runs a TCP server that accepts clients on one port and, whenever it is polled, reads the bytes
 * that have arrived, turns them into messages for a handler, and writes any reply back on the same
 * stream. The framing is chosen in the constructor. In raw mode, the first byte is a message id
 * and a read ending in a zero byte ends the message. In container mode, each message starts with
 * an eight-byte header that gives its type, its id and a big-endian four-byte size. Each
 * ClientConnection keeps the part of a message received so far, so a message split across polls is
 * picked up again on the next call. Callers start the listener, then call Poll to accept clients
 * and learn whether data is waiting, then call ProcessClients to consume that data.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using App.Core;
using Utilities;

namespace App.Widgets
{
	/// <summary>
	/// Holds the listener and the list of live clients. Neither the listener nor the client list is
	/// locked, so all calls are expected to come from one thread.
	/// </summary>
	public class MessageServer
	{
		/// <summary>
		/// Receive state for one client. In container mode, a null MessageType2 means the header is
		/// not parsed yet, and MessageData then holds up to seven carried-over header bytes. Once
		/// the header is parsed, MessageData is sized to the body and BytesReceived counts how much
		/// of it is filled.
		/// </summary>
		internal class ClientConnection
		{
			public TcpClient Client;
			/// <summary>
			/// Set on accept and after each read; RemoveStaleClients compares it against the
			/// timeout.
			/// </summary>
			public DateTime LastActivity;
			public ContainerMessageType? MessageType2;
			public byte MessageId2;
			public byte[] MessageData;
			public int BytesReceived;

			/// <summary>
			/// Clears only the message state, so the socket and LastActivity survive and the next
			/// bytes start a new message.
			/// </summary>
			public void Reset()
			{
				MessageType2 = null;
				MessageId2 = 0;
				MessageData = null;
				BytesReceived = 0;
			}

			public void ClearState()
			{
				Reset();
			}

			/// <summary>
			/// Gives the number of body bytes still expected; for example, a 100-byte body with 60
			/// bytes received gives 40.
			/// </summary>
			public int RemainingBytes()
			{
				return ArrayUtil.SafeLength<byte>(MessageData, false) - BytesReceived;
			}

			/// <summary>
			/// Switches to kilobytes above 20000 bytes, using integer division. For example, a
			/// 30720-byte body with 10240 bytes received prints "R: 10 KB, S: 30 KB".
			/// </summary>
			public override string ToString()
			{
				var num = ArrayUtil.SafeLength<byte>(MessageData, false);
				if (BytesReceived != num)
				{
					if (num > 20000)
					{
						return string.Format("M: {0}, R: {1} KB, S: {2} KB", new object[]
						{
							MessageId2,
							BytesReceived / 1024,
							num / 1024
						});
					}
					return string.Format("M: {0}, R: {1}b, S: {2}b", new object[]
					{
						MessageId2,
						BytesReceived,
						num
					});

				}

				if (num > 20000)
				{
					return string.Format("M: {0}, S: {1} KB", new object[]
					{
						MessageId2,
						num / 1024
					});
				}
				return string.Format("M: {0}, S: {1}b", new object[]
				{
					MessageId2,
					num
				});
			}
		}

		/// <summary>
		/// Carries a raw-mode message both ways: the handler receives one built from the incoming
		/// id and decoded payload, and it returns one as the reply.
		/// </summary>
		public class Response
		{
			public byte ResponseId;

			public byte[] Payload;

			public Response(byte responseId)
			{
				this.ResponseId = responseId;
			}

			public Response(byte responseId, byte[] payload)
			{
				this.ResponseId = responseId;
				this.Payload = payload;
			}
		}

		/// <summary>
		/// The decoded form of the eight-byte container header; DataSize is the length of the body
		/// as sent on the wire, not the decoded length.
		/// </summary>
		[Obfuscation(Exclude = false, Feature = "properties")]
		public class Container
		{
			public MessageServer.ContainerMessageType MessageType;

			public byte MessageId;

			public uint DataSize;

			public override string ToString()
			{
				return string.Format("M: {0}, S: {1}b ({2})", this.MessageId, this.DataSize, this.MessageType);
			}
		}

		/// <summary>
		/// What a DataHandler returns to be sent back. BuildMessage encodes Data according to
		/// Container.MessageType and recomputes the size itself.
		/// </summary>
		[Obfuscation(Exclude = false, Feature = "properties")]
		public class ContainerWithData
		{
			public MessageServer.Container Container;

			public byte[] Data;
		}

		/// <summary>
		/// Bundles what container decoding needs: the key for the codec, the callback, and the size
		/// limit passed to ParseContainer.
		/// </summary>
		public class ReceiveOptions
		{
			public string Key;
			public MessageServer.DataHandler Callback;
			public int? MaxSize;
			public ReceiveOptions()
			{
			}
			public ReceiveOptions(string key, MessageServer.DataHandler callback, int? maxSize)
			{
				Key = key;
				Callback = callback;
				MaxSize = maxSize;
			}
		}

		/// <summary>
		/// Raw-mode callback. It returns a reply or null, and setting the out flag to true asks for
		/// the connection to be closed after this message.
		/// </summary>
		public delegate MessageServer.Response MessageHandler(MessageServer.Response p0, out bool p1);

		/// <summary>
		/// Container-mode callback. It receives the message id and the decoded body (an empty array
		/// when there is none); the out flag asks for a disconnect.
		/// </summary>
		public delegate MessageServer.ContainerWithData DataHandler(byte p0, byte[] p1, out bool p2);


		/// <summary>
		/// The values are the first header byte on the wire; Encrypted and EncryptedAndCompressed
		/// take 201 and 202 by implicit numbering, which ParseContainer matches as literals.
		/// </summary>
		[Obfuscation(Exclude = false, Feature = "properties")]
		public enum ContainerMessageType : byte
		{
			Plain = 200,
			Encrypted,
			EncryptedAndCompressed,
			Disconnect = 210
		}

		private bool useContainers;
		private string key;
		private ushort port;
		private MessageServer.MessageHandler messageHandler;
		private MessageServer.DataHandler dataHandler;
		private double? timeoutSeconds;
		private int maxDataSize;
		private TcpListener listener;
		private List<MessageServer.ClientConnection> clients;
		/// <summary>
		/// Starts at DateTime.MinValue, so the first idle Poll runs a cleanup pass.
		/// </summary>
		private DateTime nextCleanup;
		private byte[] readBuffer;
		/// <summary>
		/// Same value that ReadMessage treats as a disconnect marker in raw mode.
		/// </summary>
		public const byte TerminatorByte = 255;

		public const int Zero = 0;

		public const int One = 1;

		public const int Two = 2;

		public const int Three = 3;

		public const int Four = 4;

		public const int Five = 5;

		public const int Six = 6;

		public const int Seven = 7;

		public const int Eight = 8;

		/// <summary>
		/// Only container mode uses maxDataSize (1 MiB by default), and only raw mode gets the
		/// 2048-byte readBuffer, so a single raw read pulls at most 2048 bytes.
		/// </summary>
		public MessageServer(bool useContainers, string key, ushort port, MessageServer.MessageHandler messageHandler, MessageServer.DataHandler dataHandler, double? timeoutSeconds = null, int maxDataSize = 1024 * 1024)
		{
			this.useContainers = useContainers;
			this.key = key;
			this.port = port;
			this.messageHandler = messageHandler;
			this.dataHandler = dataHandler;
			this.timeoutSeconds = timeoutSeconds;
			clients = new List<MessageServer.ClientConnection>();
			if (useContainers)
			{
				this.maxDataSize = maxDataSize;
				return;
			}
			readBuffer = new byte[2048];
		}

		/// <summary>
		/// Binds to every local interface. On failure the listener stays null, so Poll and
		/// ProcessClients return false.
		/// </summary>
		public bool StartListening()
		{
			var localEP = new IPEndPoint(IPAddress.Any, port);
			try
			{
				listener = new TcpListener(localEP);
				listener.Start();
				return true;
			}
			catch (Exception ex)
			{
				Log2.LogException(ex, null);
				listener = null;
				return false;
			}
		}

		/// <summary>
		/// Accepts every pending connection, then returns true as soon as any client has bytes
		/// available, which skips the cleanup pass. Cleanup runs only when nothing is waiting, at
		/// most once every five seconds.
		/// </summary>
		public bool Poll()
		{
			if (listener == null)
			{
				Log2.LogNoteR(null);
				return false;
			}

			while (listener.Pending())
			{
				TcpClient tcpClient;
				try
				{
					tcpClient = listener.AcceptTcpClient();
				}
				catch (Exception ex)
				{
					Log2.LogException(ex, "AcceptTcpClient");
					// A failed accept stops this poll; connections that are still pending are
					// tried again on the next call.
					return false;
				}

				clients.Add(new MessageServer.ClientConnection
				{
					Client = tcpClient,
					LastActivity = DateTime.UtcNow
				});
			}

			foreach (var current in clients)
			{
				if (current.Client.Available > 0)
				{
					return true;
				}
			}

			if (DateTime.UtcNow > nextCleanup)
			{
				this.RemoveStaleClients();
				nextCleanup = DateTime.UtcNow.AddSeconds(5.0);
			}
			return false;
		}

		/// <summary>
		/// Reads each client that has bytes using the reader for the chosen mode. A failed read
		/// sets the result to false, but the loop goes on to the next client, and decode failures
		/// from all clients are merged into one flag.
		/// </summary>
		public bool ProcessClients(out bool decodeFailed)
		{
			decodeFailed = false;
			if (listener == null)
			{
				Log2.LogNoteR(null);
				return false;
			}
			decodeFailed = false;
			bool result = true;
			foreach (var current in clients)
			{
				if (current.Client.Available > 0)
				{
					bool flag;
					bool flag2;
					if (useContainers)
					{
						if (!MessageServer.ReadChunk(current, current.Client.Available, out flag, out flag2, new MessageServer.ReceiveOptions(key, dataHandler, maxDataSize)))
						{
							result = false;
						}
					}
					else if (!this.ReadMessage(current, out flag, out flag2))
					{
						result = false;
					}
					if (flag)
					{
						decodeFailed = true;
					}
					// Removing an item ends the foreach at once, because the list may not change
					// while it is being enumerated; clients after this one are served on the next
					// call.
					if (flag2)
					{
						current.Client.Close();
						clients.Remove(current);
						return result;
					}

				}
			}
			return result;
		}
		public static MessageServer.Response CreateResponse<T>(byte messageId, T data)
		where T : new()
		{
			byte[] array = DataHelpers.SerializeProto<T>(data, true);
			if (array == null)
			{
				return null;
			}
			return new MessageServer.Response(messageId, array);
		}
		/// <summary>
		/// Converts the object to JSON and then to UTF-8 bytes, returning null if either step
		/// yields nothing.
		/// </summary>
		public static MessageServer.Response CreateSerializedResponse<T>(byte messageId, object data, bool option = true)
		{
			string text = DataHelpers.ToJson<object>(data);
			if (text == null)
			{
				return null;
			}
			byte[] array = DataHelpers.StringToUtf8Bytes(text, option);
			if (array == null)
			{
				return null;
			}
			return new MessageServer.Response(messageId, array);
		}
		public static T Deserialize<T>(byte[] data, out bool success)
		where T : new()
		{
			return DataHelpers.TryDeserializeProto<T>(data, out success, true);
		}
		/// <summary>
		/// Reverses the steps of CreateSerializedResponse: it turns the bytes back into text and
		/// then parses the JSON. If the text is null, success is false and the default value is
		/// returned.
		/// </summary>
		public static T DeserializeCompressed<T>(byte[] data, out bool success)
		{
			string text = DataHelpers.Utf8BytesToString(data, true);
			if (text == null)
			{
				success = false;
				return default(T);
			}
			return DataHelpers.TryFromJson<T>(text, out success, false, false);
		}
		/// <summary>
		/// Removes at most one client per pass and then recurses from the start, so list indices
		/// never shift under the loop. The index in the log message is a position in the list, not
		/// a stable id.
		/// </summary>
		private void RemoveStaleClients()
		{
			if (clients.Count == 0)
			{
				return;
			}
			for (int i = 0; i < clients.Count; i++)
			{
				MessageServer.ClientConnection connection = clients[i];
				if (!connection.Client.Connected)
				{
					Log2.LogInfo("Client " + i.ToString() + " has disconnected.");
					clients.RemoveAt(i);
					this.RemoveStaleClients();
					return;
				}

				// The timeout applies only when timeoutSeconds is set. For example, with 30
				// seconds and a last activity 31 seconds ago, the stream and socket are closed;
				// errors while closing are ignored so the removal still happens.
				if (this.timeoutSeconds.HasValue && (DateTime.UtcNow - connection.LastActivity).TotalSeconds >= this.timeoutSeconds.Value)
				{
					try
					{
						var stream = connection.Client.GetStream();
						if (stream != null)
						{
							stream.Close();
						}
					}
					catch
					{
					}
					try
					{
						connection.Client.Close();
					}
					catch
					{
					}
					this.clients.RemoveAt(i);
					this.RemoveStaleClients();
					return;
				}
			}
		}
		/// <summary>
		/// Stops only the listener; sockets already in the client list stay open.
		/// </summary>
		public void Stop()
		{
			if (listener != null)
			{
				try
				{
					listener.Stop();
				}
				catch (Exception)
				{
				}
				listener = null;
			}
		}

		/// <summary>
		/// Reads a raw-mode message. The first byte is the id, and later bytes are appended to the
		/// payload until a read ends in 0, which finishes the message and is dropped, or in 255,
		/// which also requests a disconnect. Only the last byte of each read is checked. For
		/// example, reading [7, a, b, 0] gives id 7 and a two-byte payload a, b.
		/// </summary>
		private bool ReadMessage(MessageServer.ClientConnection client, out bool decodeFailed, out bool disconnect)
		{
			decodeFailed = false;
			disconnect = false;
			if (client == null)
			{
				Log2.LogNoteH(null);
				return false;
			}
			NetworkStream networkStream = null;
			byte[] array = null;
			int num;
			bool flag = false;
			byte? messageId;
			messageId = null;
			try
			{
				networkStream = client.Client.GetStream();
				// A message whose end had not come at the last poll goes on from what came then.
				if (client.MessageData != null)
				{
					messageId = client.MessageId2;
					// An empty saved payload goes back to null, so the next chunk is copied fresh
					// rather than appended.
					array = client.MessageData.Length > 0 ? client.MessageData : null;
					client.Reset();
				}
				bool flag2 = false;
				while (!flag2 && !disconnect)
				{
					// Only what has come is read, so an unfinished message holds up no other client;
					// its rest is read at a later poll.
					if (messageId.HasValue && client.Client.Available == 0)
					{
						client.MessageId2 = messageId.Value;
						client.MessageData = array ?? new byte[0];
						client.LastActivity = DateTime.UtcNow;
						return true;
					}
					// A read of zero means the peer closed the stream, and the loop keeps whatever
					// it has collected.
					if ((num = networkStream.Read(readBuffer, 0, readBuffer.Length)) <= 0)
					{
						break;
					}
					int num2;
					if (!messageId.HasValue)
					{
						// A lone 255 at the start of a message is a disconnect with no id.
						if (num == 1 && readBuffer[0] == 255)
						{
							disconnect = true;
							num2 = 1;
						}
						else
						{
							messageId = new byte?(readBuffer[0]);
							num2 = 1;
						}
					}
					else
					{
						num2 = 0;
					}
					if (num > num2 && readBuffer[num - 1] == 0)
					{
						if (num > num2 + 1)
						{
							if (array == null)
							{
								array = ArrayHelper.CopyRange<byte>(readBuffer, num2, num - 1 - num2, true, 0);
							}
							else
							{
								ArrayHelper.AppendRange<byte>(ref array, readBuffer, num2, num - 1 - num2);
							}
						}
						flag2 = true;
					}
					else if (num > num2 && readBuffer[num - 1] == 255)
					{
						if (num > num2 + 1)
						{
							if (array == null)
							{
								array = ArrayHelper.CopyRange<byte>(readBuffer, num2, num - 1 - num2, true, 0);
							}
							else
							{
								ArrayHelper.AppendRange<byte>(ref array, readBuffer, num2, num - 1 - num2);
							}
						}
						disconnect = true;
					}
					else if (num > num2)
					{
						if (array == null)
						{
							array = ArrayHelper.CopyRange<byte>(readBuffer, num2, num - num2, true, 0);
						}
						else
						{
							ArrayHelper.AppendRange<byte>(ref array, readBuffer, num2, num - num2);
						}
					}
				}
				// The stream ended before any byte arrived, which counts as a failure.
				if (!messageId.HasValue && !disconnect)
				{
					Log2.LogStep("No message id.");
					flag = true;
				}
				client.LastActivity = DateTime.UtcNow;
			}
			catch (Exception ex)
			{
				Log2.LogException(ex, "Getting Data");
				flag = true;
			}
			// Only a non-empty payload is dispatched; a message made of just an id and its
			// terminator reaches no handler.
			if (!flag && array != null && messageHandler != null)
			{
				byte[] array2 = PayloadCodec.DecryptAndInflate(key, array);
				if (array2 != null)
				{
					bool flag3 = false;
					// When a disconnect was requested, the payload is still decoded, but the
					// handler is not called and no reply is sent.
					if (!disconnect)
					{
						MessageServer.Response response = messageHandler(new MessageServer.Response(messageId.Value, array2), out flag3);
						if (response != null)
						{
							try
							{
								if (ArrayUtil.HasItems<byte>(response.Payload, false))
								{
									byte[] array3 = PayloadCodec.EncryptAndDeflate(key, response.Payload, false);
									if (array3 != null)
									{
										// The reply is laid out as its id, the encoded payload and
										// the four zero bytes of EmptyBuffer; for example, a
										// 10-byte encoded payload becomes a 15-byte write, and an
										// empty one becomes a 5-byte write.
										byte[] array4 = new byte[1 + array3.Length + EmptyBuffer.Length];
										array4[0] = response.ResponseId;
										Buffer.BlockCopy(array3, 0, array4, 1, array3.Length);
										Buffer.BlockCopy(EmptyBuffer, 0, array4, 1 + array3.Length, EmptyBuffer.Length);
										networkStream.Write(array4, 0, array4.Length);
									}
									else
									{
										flag = true;
									}
								}
								else
								{
									byte[] array5 = new byte[1 + EmptyBuffer.Length];
									array5[0] = response.ResponseId;
									Buffer.BlockCopy(EmptyBuffer, 0, array5, 1, EmptyBuffer.Length);
									networkStream.Write(array5, 0, array5.Length);
								}
							}
							catch (Exception ex)
							{
								Log2.LogException(ex, "Sending Result");
								flag = true;
							}
						}
					}
					if (flag3)
					{
						disconnect = true;
					}
				}
				else
				{
					Log2.LogStep("Could not decode data.");
					decodeFailed = true;
					flag = true;
				}
			}
			return !flag;
		}
		/// <summary>
		/// Reads exactly the number of bytes reported as available into a new array; a short read
		/// counts as failure.
		/// </summary>
		internal static bool ReadChunk(MessageServer.ClientConnection client, int available, out bool decodeFailed, out bool disconnect, MessageServer.ReceiveOptions options)
		{
			decodeFailed = false;
			disconnect = false;
			if (client == null)
			{
				Log2.LogNoteH(null);
				return false;
			}
			NetworkStream networkStream;
			byte[] array;
			int num;
			try
			{
				networkStream = client.Client.GetStream();
				array = new byte[available];
				num = networkStream.Read(array, 0, available);
				if (num != available)
				{
					Log2.LogStep(string.Format("Only got {0} not {1} bytes.", num, available));
					return false;
				}
			}
			catch (OutOfMemoryException)
			{
				Log2.LogStep("No memory for read buffer: " + available.ToString());
				client.ClearState();
				return false;
			}
			catch (Exception ex)
			{
				Log2.LogException(ex, "Getting Data");
				client.ClearState();
				return false;
			}
			// After any failure the client state is cleared, so the next bytes are treated as the
			// start of a new header.
			if (!MessageServer.ProcessChunk(client, networkStream, array, 0, num, ref decodeFailed, ref disconnect, options))
			{
				client.ClearState();
				return false;
			}
			return true;
		}
		/// <summary>
		/// The container state machine works in two stages. While no header is known, it joins any
		/// carried-over bytes with the new ones, waits for at least eight, parses them, sizes the
		/// body, and recurses on the rest. It then fills the body, completes the message when the
		/// body is full, and hands any extra bytes back to itself as the next message.
		/// </summary>
		private static bool ProcessChunk(MessageServer.ClientConnection client, NetworkStream stream, byte[] buffer, int offset, int count, ref bool decodeFailed, ref bool disconnect, MessageServer.ReceiveOptions options)
		{
			if (!client.MessageType2.HasValue)
			{
				if (client.MessageData != null)
				{
					byte[] joined = new byte[client.MessageData.Length + count];
					Buffer.BlockCopy(client.MessageData, 0, joined, 0, client.MessageData.Length);
					Buffer.BlockCopy(buffer, offset, joined, client.MessageData.Length, count);
					buffer = joined;
					offset = 0;
					count = joined.Length;
					client.MessageData = null;
				}
				// Fewer than eight bytes cannot hold a header, so they are kept until the next
				// chunk arrives.
				if (count < 8)
				{
					client.MessageData = new byte[count];
					Buffer.BlockCopy(buffer, offset, client.MessageData, 0, count);
					return true;
				}
				var data = buffer;
				var start = offset;
				var length = count;
				bool flag;
				int? val;
				if (options == null)
				{
					val = new int?();
				}
				else
				{
					val = options.MaxSize;
				}
				// An oversized header and a malformed one both return null here, and both are
				// reported as decode failures.
				var container = ParseContainer(data, start, length, out flag, val);
				if (container == null)
				{
					decodeFailed = true;
					return false;
				}
				// A Disconnect container is still read in full; CompleteMessage then sees the flag
				// and skips the callback.
				if (container.MessageType == ContainerMessageType.Disconnect)
				{
					disconnect = true;
				}
				client.MessageType2 = new ContainerMessageType?(container.MessageType);
				client.MessageId2 = container.MessageId;
				client.MessageData = null;
				client.BytesReceived = 0;
				// A size of 0 leaves MessageData null, so RemainingBytes is 0 and the message
				// completes at once.
				if (container.DataSize > 0u)
				{
					try
					{
						client.MessageData = new byte[container.DataSize];
					}
					catch (OutOfMemoryException)
					{
						Log2.LogStep("No memory for data: " + container.DataSize.ToString());
						client.ClearState();
						return false;
					}
					catch (Exception ex)
					{
						Log2.LogException(ex, null);
						client.ClearState();
						return false;
					}
				}
				// Bytes 6 and 7 of the header are skipped; ParseContainer reads only the first
				// six.
				offset += 8;
				count -= 8;
				if (count > 0)
				{
					return ProcessChunk(client, stream, buffer, offset, count, ref decodeFailed, ref disconnect, options);
				}
			}
			if (count < 0)
			{
				Log2.LogStep("Bad length: " + count.ToString());
				decodeFailed = true;
				return false;
			}
			client.LastActivity = DateTime.UtcNow;
			// Zero bytes left with part of the body still missing simply waits for the next read.
			if (count == 0)
			{
				if (client.RemainingBytes() == 0)
				{
					CompleteMessage(client, stream, ref decodeFailed, ref disconnect, options);
					return true;
				}
				Log2.LogCritical("End of data.");
				return true;
			}
			// The body is already full, as with a zero-size body followed by more bytes, so the
			// message is completed first and the remaining bytes start the next one.
			int num2 = client.RemainingBytes();
			if (num2 == 0)
			{
				Log2.LogCritical("No more data to read for current message.");
				if (!CompleteMessage(client, stream, ref decodeFailed, ref disconnect, options))
				{
					return false;
				}
				return ProcessChunk(client, stream, buffer, offset, count, ref decodeFailed, ref disconnect, options);
			}
			if (count == num2)
			{
				if (!ArrayHelper.CopyInto<byte>(ref client.MessageData, client.BytesReceived, buffer, offset, count))
				{
					return false;
				}
				client.BytesReceived += count;
				return CompleteMessage(client, stream, ref decodeFailed, ref disconnect, options);
			}
			else
			{
				if (count <= num2)
				{
					if (!ArrayHelper.CopyInto<byte>(ref client.MessageData, client.BytesReceived, buffer, offset, count))
					{
						return false;
					}
					client.BytesReceived += count;
					return true;
				}
				// Example: with 5 body bytes missing and 8 bytes in hand, 5 bytes complete this
				// message and the other 3 are passed back in as the start of the next header.
				if (!ArrayHelper.CopyInto<byte>(ref client.MessageData, client.BytesReceived, buffer, offset, num2))
				{
					return false;
				}
				client.BytesReceived += num2;
				CompleteMessage(client, stream, ref decodeFailed, ref disconnect, options);
				offset += num2;
				count -= num2;
				return ProcessChunk(client, stream, buffer, offset, count, ref decodeFailed, ref disconnect, options);
			}
		}

		/// <summary>
		/// Runs once the body is full. A pending disconnect skips the callback. Otherwise the body
		/// is decoded according to its container type, the callback is called, and any reply is
		/// encoded with the same key and written back. Every exit path either resets or clears the
		/// state.
		/// </summary>
		private static bool CompleteMessage(MessageServer.ClientConnection client, NetworkStream stream, ref bool decodeFailed, ref bool disconnect, MessageServer.ReceiveOptions options)
		{
			if (client.BytesReceived != ArrayUtil.SafeLength<byte>(client.MessageData, false))
			{
				Log2.LogStep(string.Format("Did not get all data ({0} != {1}).", client.BytesReceived, ArrayUtil.SafeLength<byte>(client.MessageData, false)));
				return false;
			}
			if (disconnect)
			{
				client.Reset();
				return true;
			}
			if (options == null || options.Callback == null)
			{
				Log2.LogNoteR(null);
				client.Reset();
				return true;
			}
			byte[] array = null;
			if (ArrayUtil.HasItems<byte>(client.MessageData, false))
			{
				if (client.MessageType2 == ContainerMessageType.EncryptedAndCompressed)
				{
					array = PayloadCodec.DecryptAndInflate(options.Key, client.MessageData);
				}
				else if (client.MessageType2 == ContainerMessageType.Encrypted)
				{
					array = PayloadCodec.DecryptBytes(options.Key, client.MessageData);
				}
				else if (client.MessageType2 == ContainerMessageType.Plain)
				{
					array = client.MessageData;
				}
				else
				{
					Log2.LogStep("Unsupported container type: " + client.MessageType2);
					client.ClearState();
					return false;
				}
				if (array == null)
				{
					Log2.LogStep("Could not decode data.");
					client.ClearState();
					decodeFailed = true;
					return false;
				}
			}
			bool flag;
			var containerWithData = options.Callback(client.MessageId2, array ?? new byte[0], out flag);
			if (containerWithData != null && containerWithData.Container != null)
			{
				try
				{
					// If the reply cannot be built, it is dropped and the message still counts as
					// handled, and this early return does not apply the callback's disconnect
					// request.
					byte[] bytes = BuildMessage(options.Key, containerWithData.Container.MessageType, containerWithData.Container.MessageId, containerWithData.Data);
					if (bytes == null)
					{
						client.Reset();
						return true;
					}
					stream.Write(bytes, 0, bytes.Length);
				}
				catch (Exception ex)
				{
					Log2.LogException(ex, "Sending Result");
					client.ClearState();
					return false;
				}
			}
			if (flag)
			{
				disconnect = true;
			}
			client.Reset();
			return true;
		}
		/// <summary>
		/// The header layout is: byte 0 is the type, byte 1 is the id, and bytes 2 to 5 are the
		/// size, most significant byte first. The limit applies only when maxSize is positive; for
		/// example, a limit of 1048576 and a size of 2000000 sets tooBig and returns null.
		/// </summary>
		public static MessageServer.Container ParseContainer(byte[] buffer, int offset, int count, out bool tooBig, int? maxSize = null)
		{
			tooBig = false;
			if (count < 8)
			{
				Log2.LogStep(string.Format("Not enough bytes ({0} < {1}).", count, 8));
				return null;
			}
			var container = new MessageServer.Container();
			byte num = buffer[offset];
			if (num != 200)
			{
				if (num != 201)
				{
					if (num != 202)
					{
						if (num != 210)
						{
							Log2.LogStep("Bad container message id: " + buffer[offset].ToString());
							return null;
						}
						container.MessageType = MessageServer.ContainerMessageType.Disconnect;
					}
					else
					{
						container.MessageType = MessageServer.ContainerMessageType.EncryptedAndCompressed;
					}
				}
				else
				{
					container.MessageType = MessageServer.ContainerMessageType.Encrypted;
				}
			}
			else
			{
				container.MessageType = MessageServer.ContainerMessageType.Plain;
			}
			container.MessageId = buffer[offset + 1];
			// For example, the size bytes 00 00 01 2C decode to 256 + 44 = 300.
			uint dataSize = (uint)(((long)buffer[offset + 2] << 24) + ((long)buffer[offset + 3] << 16) + ((long)buffer[offset + 4] << 8) + (long)((ulong)buffer[offset + 5]));
			int? num2 = maxSize;
			int zero = 0;
			if (num2.GetValueOrDefault() > zero & num2.HasValue)
			{
				ulong num3 = (ulong)dataSize;
				num2 = maxSize;
				long? num4;
				if (!num2.HasValue)
				{
					num4 = null;
				}
				else
				{
					num4 = new long?((long)num2.GetValueOrDefault());
				}
				long? num5 = num4;
				if ((long)num3 > num5.GetValueOrDefault() & num5.HasValue)
				{
					Log2.LogStep(string.Format("Data size is too big ({0} > {1}).", dataSize, maxSize));
					tooBig = true;
					return null;
				}
			}
			container.DataSize = dataSize;
			return container;
		}

		/// <summary>
		/// Returns only an eight-byte header; bytes 6 and 7 are left as zero.
		/// </summary>
		public static byte[] SerializeContainer(MessageServer.Container container)
		{
			if (container == null)
			{
				Log2.LogNoteD(null);
				return null;
			}
			byte[] array = new byte[8];
			MessageServer.WriteHeader(array, container);
			return array;
		}
		/// <summary>
		/// Writes the size big-endian, subtracting each written byte's share so the lower bits
		/// remain. For example, a size of 300 becomes the bytes 0, 0, 1, 44.
		/// </summary>
		private static void WriteHeader(byte[] buffer, MessageServer.Container container)
		{
			buffer[0] = (byte)container.MessageType;
			buffer[1] = container.MessageId;
			uint dataSize = container.DataSize;
			buffer[2] = (byte)(dataSize >> 24);
			dataSize -= (uint)((uint)buffer[2] << 24);
			buffer[3] = (byte)(dataSize >> 16);
			dataSize -= (uint)((uint)buffer[3] << 16);
			buffer[4] = (byte)(dataSize >> 8);
			dataSize -= (uint)((uint)buffer[4] << 8);
			buffer[5] = (byte)dataSize;
		}


		/// <summary>
		/// Builds a header-only message with id 0 and size 0; a receiver in container mode sets its
		/// disconnect flag when it parses it.
		/// </summary>
		public static byte[] CreateDisconnectMessage()
		{
			return MessageServer.SerializeContainer(new MessageServer.Container
			{
				MessageType = MessageServer.ContainerMessageType.Disconnect
			});
		}
		/// <summary>
		/// Four zero bytes appended to raw-mode replies. The readonly modifier fixes only the
		/// reference, so the shared contents must not be written to.
		/// </summary>
		public static readonly byte[] EmptyBuffer = new byte[4];

		/// <summary>
		/// The header's size is the length after encoding, not before. For example, a 100-byte
		/// Plain payload yields a 108-byte message, and null or empty data yields a bare header
		/// with size 0. A Disconnect type with data returns null, because only the three payload
		/// types are encoded.
		/// </summary>
		public static byte[] BuildMessage(string key, MessageServer.ContainerMessageType messageType, byte messageId, byte[] data)
		{
			uint num = (uint)ArrayUtil.SafeLength<byte>(data, false);
			var container = new MessageServer.Container
			{
				MessageType = messageType,
				MessageId = messageId,
				DataSize = num
			};
			byte[] array = null;
			if (num > 0u)
			{
				if (messageType == MessageServer.ContainerMessageType.EncryptedAndCompressed)
				{
					array = PayloadCodec.EncryptAndDeflate(key, data, true);
				}
				else if (messageType == MessageServer.ContainerMessageType.Encrypted)
				{
					array = PayloadCodec.EncryptBytes(key, data, 0);
				}
				else
				{
					if (messageType != MessageServer.ContainerMessageType.Plain)
					{
						Log2.LogStep("Unsupported container type: " + messageType.ToString());
						return null;
					}
					array = data;
				}
				if (array == null)
				{
					Log2.LogStep("Could not encode data.");
					return null;
				}
				container.DataSize = (uint)array.Length;
			}
			var array2 = new byte[8 + ArrayUtil.SafeLength<byte>(array, false)];
			MessageServer.WriteHeader(array2, container);
			if (ArrayUtil.SafeLength<byte>(array, false) > 0 && !ArrayHelper.CopyInto<byte>(ref array2, 8, array, 0, array.Length))
			{
				return null;
			}
			return array2;
		}
		/// <summary>
		/// Serializes as JSON or with SerializeProto and records the raw length in DataSize;
		/// BuildMessage later replaces that length with the encoded one. Null data leaves Data null
		/// and the size at 0.
		/// </summary>
		public static MessageServer.ContainerWithData CreateContainer<T>(byte messageId, T data, bool encrypted = true, bool compressed = false, bool unsupportedMode = false, bool asJson = false)
			where T : new()
		{
			ContainerMessageType? containerMessageType = GetContainerType(encrypted, compressed, unsupportedMode);
			if (!containerMessageType.HasValue)
			{
				return null;
			}
			var result = new MessageServer.ContainerWithData
			{
				Container = new MessageServer.Container
				{
					MessageId = messageId,
					MessageType = containerMessageType.Value,
					DataSize = 0u
				}
			};
			if (data != null)
			{
				if (asJson)
				{
					result.Data = DataHelpers.ToJsonBytes<T>(data);
				}
				else
				{
					result.Data = DataHelpers.SerializeProto<T>(data, true);
				}
				if (result.Data == null)
				{
					return null;
				}
				result.Container.DataSize = (uint)result.Data.Length;
			}
			return result;
		}
		/// <summary>
		/// Compression takes priority over encryption and always implies it, so compressed with
		/// encrypted set to false still gives EncryptedAndCompressed; unsupportedMode gives null.
		/// </summary>
		internal static ContainerMessageType? GetContainerType(bool encrypted, bool compressed, bool unsupportedMode)
		{
			if (unsupportedMode)
			{
				Log2.LogNoteN(null);
				return null;
			}
			if (compressed)
			{
				return new ContainerMessageType?(ContainerMessageType.EncryptedAndCompressed);
			}
			if (encrypted)
			{
				return new ContainerMessageType?(ContainerMessageType.Encrypted);
			}
			return new ContainerMessageType?(ContainerMessageType.Plain);
		}
	}
}
