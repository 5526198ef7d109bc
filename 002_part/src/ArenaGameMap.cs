using System.Collections.Generic;

/// <summary>
/// All teams share servers on this map.
/// </summary>
public class ArenaGameMap : GameMap {

  private List<GameServer> servers = new List<GameServer>();

  public ArenaGameMap(string n, int maxPlayers = 16) : base(n, maxPlayers) {
  }


  /**
   * Is this a place where each team has their own server or else more generally is it a place where
   * all players can find each other and interact with each other across teams?
   */
  public override bool IsPerTeamServer() {
    return false;
  }

  public override GameServer FindServerForCharacter(Character ch) {

    // Prefer to go with friends maps if at all possible
    foreach(Character friend in ch.GetUser().GetTeam().GetActiveCharacters()) {
      if (friend.GetId() == ch.GetId()) {
        continue;
      }
      // Only teammates already on this map count.
      if (friend.GetLocation() != name) {
        continue;
      }
      if (friend.GetConnection() == null) {
        continue;
      }
      GameServer hook = friend.GetConnection();
      // A teammate's server that is already full is passed over, and the search moves on to the
      // next teammate.
      if (hook.GetPlayerCount() < hook.GetMaxPlayerCount()) {
        return hook;
      }
    }

    // Otherwise find a generic server to go to and let them meet new people
    // there
    lock(servers) {
      foreach(GameServer hook in servers) {
        if (hook.GetPlayerCount() < hook.GetMaxPlayerCount()) {
          return hook;
        }
      }
    }
    // Null means no server for this map has a free slot.
    return null;
  }

  public override void RegisterServer(GameServer server) {
    lock(servers) {
      servers.Add(server);
    }
  }

  public override void RemoveServer(GameServer server) {
    lock(servers) {
      servers.Remove(server);
    }
  }

  public override List<GameServer> GetActiveServers() {
    List<GameServer> ret;
    lock(servers) {
      // Copy under the lock so callers can iterate the snapshot while servers register or leave.
      ret = new List<GameServer>(servers);
    }
    return ret;
  }

}
