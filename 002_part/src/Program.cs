/*
 * Reads flag and value pairs from the command line, opens the database into Database.Instance,
 * then starts a plain TCP listener or, when a certificate is given, a TLS listener on the chosen
 * port.
 */
using System;
using System.Security.Cryptography.X509Certificates;

// Starts the master server:
//   dotnet run --project 002_part -- [--port 13372] [--database master.db]
//       [--certificate server.pfx --password secret] [--registration open|closed]
public class Program {
	
	public static bool registrationAllowed = true;
	
	public static void Main(string[] args) {
		int port = 13372;
		string database = "master.db";
		string certificate = null;
		string password = string.Empty;
		registrationAllowed = true;
		// Arguments are read in pairs, so a trailing flag with no value is ignored. An unknown
		// flag prints a message and exits before the database is opened.
		for (int i = 0; i + 1 < args.Length; i += 2) {
			switch (args[i]) {
			case "--port": port = int.Parse(args[i + 1]); break;
			case "--database": database = args[i + 1]; break;
			case "--certificate": certificate = args[i + 1]; break;
			case "--password": password = args[i + 1]; break;
			// Any value except "closed" leaves registration open.
			case "--registration": registrationAllowed = args[i + 1] != "closed"; break;
			default: Console.WriteLine("Unknown setting " + args[i]); return;
			}
		}
		
		Database.Instance = new Database(database);
		if (certificate == null) {
			Console.WriteLine("Master server listening on port " + port + " (TCP), database " + database);
			new TcpServer(port).Start();
		} else {
			Console.WriteLine("Master server listening on port " + port + " (TLS), database " + database);
			new SslServer(port, X509CertificateLoader.LoadPkcs12FromFile(certificate, password)).Start();
		}
	}
}
