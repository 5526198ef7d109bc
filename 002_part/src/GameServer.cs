using System.Collections.Generic;

// One registered game server: where it listens, how many players it takes, and the characters on it.
public class GameServer {
	private string address;
	private int port;
	private int maxPlayers;
	
	// Characters on this server. List must be synchronized.
	private List<Character> chars = new List<Character>();
	
	public GameServer(string a, int p, int max) {
		address = a;
		port = p;
		maxPlayers = max;
	}
	
	public string GetAddress() {
		return address;
	}
	
	public int GetPort() {
		return port;
	}
	
	public int GetMaxPlayerCount() {
		return maxPlayers;
	}
	
	public int GetPlayerCount() {
		lock(chars) {
			return chars.Count;
		}
	}
	
	public List<Character> GetCharacters() {
		lock(chars) {
			return new List<Character>(chars);
		}
	}
	
	public void AddCharacter(Character ch) {
		lock(chars) {
			if (!chars.Contains(ch))
				chars.Add(ch);
		}
	}
	
	public void RemoveCharacter(Character ch) {
		lock(chars) {
			chars.Remove(ch);
		}
	}
}
