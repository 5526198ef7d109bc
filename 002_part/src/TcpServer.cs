using System.Net;
using System.Net.Sockets;

// This is the simplest version of the server.
// The Start() method listens for incoming connections and creates a new thread
// for each connection.
public class TcpServer {
	
	// The underlying TCP listener.
	private TcpListener listener;
	
	// Constructor: Creates a new listener on the given port.
	public TcpServer(int port) {
		listener = new TcpListener(IPAddress.Any, port);
	}
	
	// Turn on the listener. Wait for client connections and create a new thread
	// to handle each one. Then loop.
	public void Start() {
		listener.Start();
		// Blocks forever, accepting one connection at a time and handing each to its own handler.
		while (true) {
			TcpClient client = listener.AcceptTcpClient();
			// Plain TCP needs no handshake, so the start delegate is empty and the raw network
			// stream is passed straight through.
			var handler = new ClientHandler(client.GetStream(), delegate() {
			});
			handler.Start();
		}
	}
}
