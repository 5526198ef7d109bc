using System;
using System.Collections.Generic;

// The team object, which stores information about the team id, name, login
// hash, stats, special permissions (currently admin, but could include other
// things), and active connections.
public class Team {
	private int id;
	private String name;
	private String hash;
	private Dictionary<string,int> state;
	private bool admin;
	
	// Active characters on this team. List must be synchronized.
	private List<Character> chars = new List<Character>();
	
	public Team(int i, string n, string h, Dictionary<string,int> stateList, bool adm) {
		id = i;
		name = n;
		hash = h;
		state = stateList;
		admin = adm;
	}
	
	// Retrieve all active characters on this team.
	public List<Character> GetActiveCharacters() {
		lock(chars) {
			// Returns a copy taken under the lock so callers can iterate while other threads add
			// or remove characters.
			return new List<Character>(chars);
		}
	}
	
	// Add a character to the active list.
	public void AddActiveCharacter(Character ch) {
		lock(chars) {
			// Keeps the list free of duplicates; adding the same character twice is a no-op.
			if (!chars.Contains(ch))
				chars.Add(ch);
		}
	}
	
	// Remove a character from the active list.
	public void RemoveActiveCharacter(Character ch) {
		lock(chars) {
			chars.Remove(ch);
		}
	}
	
	// Get list of team members.
	public List<int> GetMembers() {
		// Not cached; queries the database on every call.
		return Database.Instance.GetTeamMembers(this);
	}
		
	public int GetId() {
		return id;
	}
	
	public string GetName() {
		return name;
	}
	
	// Return the stored hash for this team.
	public string GetHash() {
		return hash;
	}
	
	public bool IsStatePresent(string name) {
		return state.ContainsKey(name);
	}
	
	public int GetState(string name) {
		// Throws KeyNotFoundException for an unknown name; check IsStatePresent first.
		return state[name];
	}
	
	public void SetState(string name, int val) {
		// The in-memory dictionary and the database are updated together, choosing update or
		// insert by whether the key already exists. The dictionary itself is not locked.
		if (state.ContainsKey(name)) {
			state[name] = val;
			Database.Instance.UpdateTeamState(this, name, val);
		}
		else {
			state.Add(name, val);
			Database.Instance.AddTeamState(this, name, val);
		}
	}
	
	// Return whether or not the team has admin powers.
	public bool IsAdmin() {
		return admin;
	}
}
