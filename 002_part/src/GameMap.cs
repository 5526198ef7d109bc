using System.Collections.Generic;

/// <summary>
/// A map by name and the game servers that host it.
/// </summary>
public abstract class GameMap {

  public string name;
  protected int maxPlayers;

  public GameMap(string n, int maxPlayers) {
    name = n;
    this.maxPlayers = maxPlayers;
  }

  public abstract bool IsPerTeamServer();

  public abstract GameServer FindServerForCharacter(Character ch);

  public abstract void RegisterServer(GameServer server);

  public abstract void RemoveServer(GameServer server);

  public abstract List<GameServer> GetActiveServers();

}
