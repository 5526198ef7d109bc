using System;

// The user object stores a user's ID, username, team, and permissions.
// THIS is the logon information.
public class User {
	
	public enum UserType {
		NormalUser, // Permission to log in via character objects
		Server, // Permission to send server commands
		Admin // Permission to do literally anything
	}
	
	private int id;
	private String name;
	private Team team;
	private UserType userType;
	private String cachedPassword;
	
	public User(int i, string n, Team t, UserType ut) {
		id = i;
		name = n;
		team = t;
		userType = ut;
		cachedPassword = null;
	}
	
	public int GetId() {
		return id;
	}
	
	public string GetName() {
		return name;
	}
	
	public Team GetTeam() {
		return team;
	}
	
	// Return whether user can log into a character's data. Server users
	// cannot.
	public bool HasCharacterLoginPermissions() {
		// Admins pass this check too; only Server users are refused.
		return (userType != UserType.Server);
	}
	
	// Return whether user can run server commands. These commands should
	// not be able to be run by player characters; they are for server-side
	// events that can modify the database globally.
	public bool HasServerCommandPermissions() {
		// Admins and Server users both pass; only NormalUser is refused.
		return (userType != UserType.NormalUser);
	}
	
	public bool HasAdminPermissions() {
		return (userType == UserType.Admin);
	}
	
	public string GetCachedPassword() {
		// Locks the instance so reads and writes from different connection threads see a
		// consistent value. Null means no password is cached yet.
		lock(this) {
			return cachedPassword;
		}
	}
	
	public void SetCachedPassword(string pw) {
		lock(this) {
			cachedPassword = pw;
		}
	}
}
