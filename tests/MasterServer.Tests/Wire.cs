/*
 * Connects to a master server over loopback TCP and exchanges ints and length-prefixed UTF-8
 * strings through BinaryReader and BinaryWriter. Static helpers create temporary SQLite database
 * paths, run SQL against them, and launch Program.Main on a free port. Tests call Start first,
 * then open Wire connections to the port it returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Data.Sqlite;

// Test helper: starts the master server as Program.Main does and speaks its wire format.
public class Wire : IDisposable {
	public BinaryReader r;
	BinaryWriter w;
	Stream s;

	/// <summary>
	/// wrap can layer another stream over the socket, and the reader and writer are then built on
	/// that wrapped stream.
	/// </summary>
	public Wire(int port, Func<Stream, Stream> wrap = null) {
		s = new TcpClient("127.0.0.1", port).GetStream();
		if (wrap != null) s = wrap(s);
		r = new BinaryReader(s, Encoding.UTF8);
		w = new BinaryWriter(s, Encoding.UTF8);
	}

	public Wire Send(params object[] args) {
		foreach (object a in args) {
			// Any argument that is not an int is cast to string, and the string is written with a
			// 7-bit length prefix.
			if (a is int) w.Write((int)a); else w.Write((string)a);
		}
		w.Flush();
		return this;
	}
	public bool B { get { return r.ReadBoolean(); } }
	public int I { get { return r.ReadInt32(); } }
	public string S { get { return r.ReadString(); } }
	// Reads and drops reply fields: b bool, i int, s string.
	public Wire Skip(string kinds) {
		foreach (char k in kinds) {
			// Any character other than b or i reads a string.
			if (k == 'b') r.ReadBoolean(); else if (k == 'i') r.ReadInt32(); else r.ReadString();
		}
		return this;
	}
	public void Dispose() { s.Close(); }

	public static string NewDb() { return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db"); }

	public static void Sql(string db, string sql) {
		using (var c = new SqliteConnection("Data Source=" + db)) {
			c.Open();
			var cmd = c.CreateCommand();
			cmd.CommandText = sql;
			cmd.ExecuteNonQuery();
		}
	}

	// Runs Program.Main on a free loopback port and waits until it answers.
	public static int Start(string db, params string[] extra) {
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		// Binding port 0 makes the OS choose a free port, and the listener is stopped so the
		// server can bind it.
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		string[] args = new[] { "--port", port.ToString(), "--database", db }.Concat(extra).ToArray();
		new Thread(() => Program.Main(args)) { IsBackground = true }.Start();
		// The server is polled up to 100 times, 50 ms apart, which is about five seconds before
		// giving up.
		for (int i = 0; i < 100; i++) {
			try { new TcpClient("127.0.0.1", port).Close(); return port; } catch (SocketException) { Thread.Sleep(50); }
		}
		throw new Exception("server did not start");
	}
}
