-- Master server database. Run at every start; each table is made only when missing.
-- users.type: 0 normal user, 1 game server, 2 admin.
CREATE TABLE IF NOT EXISTS teams (id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT NOT NULL, hash TEXT NOT NULL UNIQUE, admin INTEGER NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS users (id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT NOT NULL UNIQUE, password TEXT NOT NULL, team_id INTEGER NOT NULL REFERENCES teams(id), type INTEGER NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS team_state (team_id INTEGER NOT NULL, name TEXT NOT NULL, value INTEGER NOT NULL, PRIMARY KEY (team_id, name));
CREATE TABLE IF NOT EXISTS characters (id INTEGER PRIMARY KEY AUTOINCREMENT, user_id INTEGER NOT NULL REFERENCES users(id), name TEXT NOT NULL UNIQUE, avatar INTEGER NOT NULL, location TEXT NOT NULL,
	primary_weapon TEXT NOT NULL DEFAULT '', secondary_weapon TEXT NOT NULL DEFAULT '', sword_grenade TEXT NOT NULL DEFAULT '', accessory TEXT NOT NULL DEFAULT '', active_slot INTEGER NOT NULL DEFAULT 0, active_quest TEXT);
CREATE TABLE IF NOT EXISTS items (character_id INTEGER NOT NULL, name TEXT NOT NULL, count INTEGER NOT NULL, loaded_ammo INTEGER NOT NULL, PRIMARY KEY (character_id, name));
CREATE TABLE IF NOT EXISTS quests (character_id INTEGER NOT NULL, name TEXT NOT NULL, state TEXT NOT NULL, text_state TEXT NOT NULL, kill_count INTEGER NOT NULL, PRIMARY KEY (character_id, name));
CREATE TABLE IF NOT EXISTS looted (character_id INTEGER NOT NULL, name TEXT NOT NULL, PRIMARY KEY (character_id, name));
CREATE TABLE IF NOT EXISTS product_keys (key TEXT PRIMARY KEY, type INTEGER NOT NULL, user_id INTEGER NOT NULL);
CREATE TABLE IF NOT EXISTS flags (name TEXT PRIMARY KEY, answer TEXT NOT NULL, message TEXT NOT NULL);
CREATE TABLE IF NOT EXISTS solved_flags (team_id INTEGER NOT NULL, name TEXT NOT NULL, PRIMARY KEY (team_id, name));
