using System;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;

// This is the SSL version set up. See TcpServer.cs for a simpler version.

// This implements a multi-threaded server.
// The Start() method listens for incoming connections and creates a new thread
// for each connection.

// NOTE: This server uses the same ClientHandler class used by the non-SSL
// version. In other words, you do not need to change anything else in order to
// get an SSL connection.
public class SslServer {
	
	// The underlying TCP listener.
	private TcpListener listener;
	
	// The server certificate.
	private X509Certificate serverCert;
	
	// Constructor: Saves the certificate, creates a new listener on the given port.
	public SslServer(int port, X509Certificate cert) {
		serverCert = cert;
		listener = new TcpListener(IPAddress.Any, port);
	}
	
	// Turn on the listener. Wait for client connections and create a new thread
	// to handle each one. Then loop.
	public void Start() {
		listener.Start();
		// This loop never exits; Start blocks the calling thread for the life of the server.
		while (true) {
			TcpClient client = listener.AcceptTcpClient();
			
			// Convert a raw TCP stream into an SSL stream.
			var ssl = new SslStream(client.GetStream());
			
			// The handshake is not done here but handed to ClientHandler as a delegate, so the
			// accept loop never blocks on a slow or failing TLS negotiation. Client certificates
			// are not requested and revocation is not checked.
			var handler = new ClientHandler(ssl, delegate() {
				// This method is called by ClientHandler to authorize the
				// connection as SSL and start it going.
				ssl.AuthenticateAsServer(serverCert,false,SslProtocols.Tls12 | SslProtocols.Tls11,false);
			}
			);
			
			handler.Start();
		}
	}
}
