/*
 * Talks to the master server over one TCP stream with a blocking request–reply protocol. Each
 * public method sets default results, calls Request with a delegate that overwrites them from the
 * reply, then always invokes its callback on the same thread. When a request fails, the callback
 * still runs with those defaults. The caller must not let replies interleave, since every reply is
 * read right after its command is sent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

/// <summary>
/// The connection to the master server. Each call sends its request, reads the reply and then
/// calls the callback on the caller's thread. A broken connection answers with failure, is dropped
/// from GameState and shown by the scene's MasterServerErrorPanel.
/// </summary>
public class MasterServerConnection
{
	public enum NameStatusResult { Invalid, Taken, Valid }

	public class ServerData
	{
		public string host;
		public int port;
		public string map;
	}

	private TcpClient client;
	private BinaryReader reader;
	private BinaryWriter writer;
	/// <summary>
	/// Set by the constructor and cleared by Close. Once it is false, every Request goes straight
	/// to the failure path.
	/// </summary>
	private bool connected;

	public MasterServerConnection(string host, int port)
	{
		client = new TcpClient(host, port);
		reader = new BinaryReader(client.GetStream(), Encoding.UTF8);
		writer = new BinaryWriter(client.GetStream(), Encoding.UTF8);
		connected = true;
	}

	public bool IsConnected()
	{
		return connected;
	}

	public void Close()
	{
		connected = false;
		client.Close();
	}

	// Sends one request (the command and its arguments) and reads its reply; false when the
	// connection is broken.
	private bool Request(Action<BinaryReader> readReply, string command, params object[] args)
	{
		if (connected)
		{
			try
			{
				writer.Write(command);
				foreach (object arg in args)
				{
					// Ints go out as four-byte Int32. Everything else is cast to string and
					// written length-prefixed in UTF-8.
					if (arg is int) writer.Write((int)arg);
					else writer.Write((string)arg);
				}
				writer.Flush();
				// The reply is read inside the try, so a failed read counts as a broken connection
				// just like a failed write.
				readReply(reader);
				return true;
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}
		Close();
		// The scene's error panel (inactive until now) drops the connection and shows the loss.
		UnityEngine.Object[] panels = UnityEngine.Resources.FindObjectsOfTypeAll(typeof(MasterServerErrorPanel));
		// FindObjectsOfTypeAll also finds inactive panels. With no panel at all, GameState drops
		// the connection here instead.
		if (panels.Length > 0)
		{
			((MasterServerErrorPanel)panels[0]).Show();
		}
		else
		{
			GameState.DisconnectFromMasterServer();
		}
		return false;
	}

	public void GetCharacterNameStatus(string name, Action<NameStatusResult> callback)
	{
		// -1 is no NameStatusResult member, so a failed request reaches the callback as an
		// out-of-range value.
		NameStatusResult result = (NameStatusResult)(-1);
		Request(delegate(BinaryReader r) { result = (NameStatusResult)r.ReadInt32(); }, "CharacterNameStatus", name);
		callback(result);
	}

	public void IsRegistrationAllowed(Action<bool> callback)
	{
		bool allowed = false;
		Request(delegate(BinaryReader r) { allowed = r.ReadBoolean(); }, "RegistrationAllowed");
		callback(allowed);
	}

	public void GetLoggedInCharacterCount(Action<int> callback)
	{
		int count = 0;
		Request(delegate(BinaryReader r) { count = r.ReadInt32(); }, "LoggedInCharacterCount");
		callback(count);
	}

	public void Register(string user, string team, string password, Action<bool, int, string> callback)
	{
		bool ok = false;
		int id = 0;
		string teamHash = null;
		Request(delegate(BinaryReader r) {
			ok = r.ReadBoolean();
			// The id and team hash follow only on success. Otherwise the callback gets false, 0
			// and null.
			if (ok)
			{
				id = r.ReadInt32();
				teamHash = r.ReadString();
			}
		}, "Register", user, team, password);
		callback(ok, id, teamHash);
	}

	public void RegisterProductKey(ProductKeyVerifier.ProductType type, string key, Action<bool> callback)
	{
		bool ok = false;
		Request(delegate(BinaryReader r) { ok = r.ReadBoolean(); }, "RegisterProductKey", (int)type, key);
		callback(ok);
	}

	public void SubmitFlag(string name, string answer, Action<bool, string> callback)
	{
		bool ok = false;
		// A failed request passes false with this text.
		string message = "Lost connection to the master server.";
		Request(delegate(BinaryReader r) {
			ok = r.ReadBoolean();
			message = r.ReadString();
		}, "SubmitFlag", name, answer);
		callback(ok, message);
	}

	public void HasSolved(string name, Action<bool> callback)
	{
		bool solved = false;
		Request(delegate(BinaryReader r) { solved = r.ReadBoolean(); }, "HasSolved", name);
		callback(solved);
	}

	public void GetActiveServerList(Action<List<ServerData>> callback)
	{
		var list = new List<ServerData>();
		Request(delegate(BinaryReader r) {
			// Reads a count, then that many host, port and map triples; a count of 2 reads six
			// fields. If reading breaks partway, the callback gets the entries read so far.
			for (int i = r.ReadInt32(); i > 0; i--)
			{
				list.Add(new ServerData { host = r.ReadString(), port = r.ReadInt32(), map = r.ReadString() });
			}
		}, "ActiveServerList");
		callback(list);
	}
}
