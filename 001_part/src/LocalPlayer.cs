/*
 * Drives the local player's HUD, input shortcuts, camera effects and network position updates, and
 * turns the same object into a free-roaming observer camera when the session is a spectator. Awake
 * wires the shared inventory and quest state into the Player component and disables movement,
 * weapons and HUD for spectators. Update then refreshes labels, handles hotkeys and chat, and
 * pushes position to the server at a fixed rate; spectators take SpectatorUpdate instead. Weapon,
 * reload and zoom hooks gate firing through canFire and autoReload. Panels share one reference
 * count, menuCount, through EnterMenu and ExitMenu.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LocalPlayer : LocalPlayerEvents {

    public GameObject deathPanel;
    public GameObject deathCamera;
    public GameObject playerCamera;
    public GameObject weaponCamera;

    public GameObject gamePanel;
    public GameObject touchPanel;
    public GameObject mapPanel;
    public GameObject mapObject;
	public GameObject mapGlobalInterface;
    public GameObject healthLabel;
    public GameObject ammoLabel;
	public GameObject interactLabel;
    public GameObject countdownLabel;
    public GameObject countdownSubtextLabel;

    public GameObject touchInteractButton;
    public UILabel touchInteractButtonLabel;

    public UILabel questName;
    public UILabel questText;
    public UILabel arenaScoreText;

	public GameObject inGameMenu;
	
	public QuestTextDialog normalQuestText;
	public QuestTextDialog newQuestText;
	public QuestTextDialog buySellQuestText;
    public QuestTextDialog challengeText;

	private Objective _activeObjective;

    public InventoryScreen inventoryScreen;
	public LootScreen lootScreen;
	public GearStorePanel gearStorePanel;
	public QuestScreen questListPanel;
	public TopScoresPanel topScoresPanel;
    public ArenaScorePanel arenaScoresPanel;
    public ErrorDialog errorDialog;

	public GameObject enteringLabel;
	public GameObject enterMapNameLabel;
	/// <summary>
	/// Set when the interactable under the crosshair is a LevelTransition, so the disable message
	/// knows the entering labels were shown and must be hidden.
	/// </summary>
	private bool       mapTransitionInteract;

	public Texture damageFlashTexture;
	public Texture blackTexture;
	
	/// <summary>
	/// Cleared while a reload runs and set again when it stops or the weapon changes;
	/// OnAttempt_DepleteAmmo refuses shots while it is false.
	/// </summary>
	private bool canFire = true;
	/// <summary>
	/// True during the fade-in after the level loads; Update lowers fadeAlpha from 1 and clears
	/// this once it drops below 0, about one second later.
	/// </summary>
	private bool enteredLevel = true;
	/// <summary>
	/// Opacity of the full-screen black overlay drawn in OnGUI, shared by the fade-in on entry and
	/// the fade-out before a spectator changes level.
	/// </summary>
	private float fadeAlpha = 1;

    /// <summary>
    /// Only the alpha carries meaning: Damage raises it and OnGUI eases it back toward
    /// damageFlashInvisibleColor.
    /// </summary>
    private Color damageFlashColor = new Color(.8f, 0, 0, 0);
	private Color damageFlashInvisibleColor = new Color(1, 0, 0, 0);
	
	private Player player;
    private GameObject deathCameraInstance;
    /// <summary>
    /// When set, each finished reload immediately tries to start another; weapon switches,
    /// StopAutoReload and a failed StartReload clear it.
    /// </summary>
    private bool autoReload;
    /// <summary>
    /// Reference count of open menus; only the 0→1 and 1→0 transitions change cursor, crosshair and
    /// panel state.
    /// </summary>
    private int menuCount;

	public float networkUpdatesPerSecond = 15;
	/// <summary>
	/// Seconds until the next RemoteUpdate; at the default 15 updates per second it is reset to
	/// 1/15 ≈ 0.067.
	/// </summary>
	private float networkUpdateTime;

	private Transform fpsCamera;

    /// <summary>
    /// Seconds of wine sway left; while positive, Update turns the camera by drunkVector and
    /// FixedUpdate drifts drunkVector toward a random target.
    /// </summary>
    private float drunkTimeLeft;
    private Vector2 drunkVector = new Vector2(0, 0);

    private float drunkNewVectorTime;
    private Vector2 drunkDesiredVector = new Vector2(0, 0);

    private float drunkMultiplier;

    private bool sniperZoomActive;

    public UILabel chatText;
    public UILabel spectatorChatText;
    public UIInput chatInput;
    /// <summary>
    /// Time of the last chat activity; the chat label hides itself ten seconds after it.
    /// </summary>
    private DateTime lastChatMessage = DateTime.Now;

    public SpectatorCamera spectatorCamera;
    public GameObject spectatorPanel;
    private GameObject spectatorFollow;
    /// <summary>
    /// Seconds before the spectator camera picks a new player to follow; it drains four times
    /// faster when it has no live target.
    /// </summary>
    private float spectatorFollowTimer = 20;
    /// <summary>
    /// Seconds before a spectator moves to another server or map; 300 when connected, effectively
    /// 30 when not, because the countdown runs ten times faster.
    /// </summary>
    private float spectatorChangeMapTimer = 300;
    /// <summary>
    /// Set once the server list request is sent, so the request is not repeated on later frames
    /// while the callback is pending.
    /// </summary>
    private bool spectatorChangingMap = false;
    private bool spectatorExitingLevel = false;

    /// <summary>
    /// Reported as the current-weapon-wielded value to the player event handler once this component
    /// is registered; it is true in every case.
    /// </summary>
    protected bool OnValue_CurrentWeaponWielded {
        get {
            return true;
        }
    }

    private void Awake()
    {
        // Points the static instance at this component; OnDestroy clears it only if a newer
        // LocalPlayer has not already replaced it.
        instance = this;

        player = GetComponent<Player>();
        // Inventory and quest state come from GameState rather than the Player prefab; setting
        // owner back to player links each one to this object's Player.
        player.inventory = GameState.localPlayerInventory;
        player.inventory.owner = player;
        player.questState = GameState.localQuestState;
        player.questState.owner = player;
        player.id = GameState.localPlayerInfo.id;

        fpsCamera = transform.FindChild("FPSCamera");

        // A spectator keeps this object only as a camera rig: the Player, character controller,
        // first-person input, weapons and HUD are switched off and the spectator camera and panel
        // are shown instead.
        if (GameState.isSpectator) {
            gamePanel.SetActive(false);
            player.enabled = false;
            fpsCamera.gameObject.SetActive(false);
            mapObject.SetActive(false);
            mapGlobalInterface.SetActive(false);
            spectatorCamera.gameObject.SetActive(true);
            spectatorPanel.SetActive(true);
            GetComponent<CharacterController>().enabled = false;
            GetComponent<vp_FPPlayerEventHandler>().enabled = false;
            GetComponent<vp_FPController>().enabled = false;
            GetComponent<vp_FPInput>().enabled = false;
            GetComponent<vp_FootstepManager>().enabled = false;
            GetComponent<vp_SimpleCrosshair>().enabled = false;
            GetComponent<vp_FPInteractManager>().enabled = false;
            GetComponent<vp_FPWeaponHandler>().enabled = false;
        }

    }

	private void Start() {

        // Arena matches show the team score line in the space used by the quest name and
        // objective.
        if (GameState.isArena) {
            questName.gameObject.SetActive(false);
            questText.gameObject.SetActive(false);
            arenaScoreText.gameObject.SetActive(true);
        }

        if (GameState.isSpectator) {
            // Spectators start at a random entrance or tagged respawn point. The list must hold at
            // least one point; with none, Random.Range(0, 0) returns 0 and indexing the empty list
            // throws.
            List<GameObject> spawnPoints = new List<GameObject>();
            foreach (Entrance entrance in GameObject.FindObjectsOfType(typeof(Entrance))) {
                spawnPoints.Add(entrance.gameObject);
            }
            foreach (GameObject respawn in GameObject.FindGameObjectsWithTag("Respawn")){
                spawnPoints.Add(respawn);
            }
            foreach (GameObject respawn in GameObject.FindGameObjectsWithTag("BlackRespawn")){
                spawnPoints.Add(respawn);
            }
            foreach (GameObject respawn in GameObject.FindGameObjectsWithTag("WhiteRespawn")){
                spawnPoints.Add(respawn);
            }
            GameObject entrancePoint = spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Count)];
            transform.position = entrancePoint.transform.position;
            transform.rotation = entrancePoint.transform.rotation;
        } else {
		    // Its return value is discarded here, so the first objective is recorded in
		    // _activeObjective without playing the change animation.
		    UpdateQuestText();
        }

        // Both chat labels start with fifteen empty lines; OnChatMessage appends "\n" plus each
        // message after them.
        chatText.text = "\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n";
        spectatorChatText.text = "\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n";
	}

    private void OnDestroy()
    {
        if (instance == this) {
            instance = null;
        }
    }

    private void Update()
    {

        // Fade-in: with fadeAlpha starting at 1 and dropping by deltaTime, the black overlay
        // clears in about one second.
        if (enteredLevel) {
        
            fadeAlpha -= Time.deltaTime;
            if (fadeAlpha < 0) {
                enteredLevel = false;
            }
        
        }

        // Fade-out set by SpectatorUpdate's server-list callback; the next level loads once the
        // overlay is fully opaque.
        if (spectatorExitingLevel) {

            fadeAlpha += Time.deltaTime;
            if (fadeAlpha > 1) {
                Application.LoadLevel("SpectatorLoadingScreen");
            }
        
        }

        // Spectators skip the HUD, hotkeys, map transitions and drunk effects entirely and take
        // only the spectator path.
        if (GameState.isSpectator) {
            mapPanel.SetActive(false);
            SpectatorUpdate();
            return;
        }

		int playerHealth = player.health;
		// Health can fall below zero on a killing blow; the label clamps it to 0.
		if (playerHealth < 0)
			playerHealth = 0;
		healthLabel.GetComponent<UILabel>().text = playerHealth.ToString();

		// A clip size of 0 marks a weapon without clips, which shows only total ammo; otherwise a
		// clip of 5 and ammo of 30 shows "5[808080] / 30", the bracket being an NGUI colour tag
		// that greys the reserve count.
		if (player.clipSize == 0)
			ammoLabel.GetComponent<UILabel>().text = player.ammo.ToString();
		else
			ammoLabel.GetComponent<UILabel>().text = player.clip.ToString() + 
                "[808080] / " +
                player.ammo.ToString();

        // While the chat box is open and no menu is up, it keeps input focus and every other
        // hotkey is ignored; the if/else also stops the Return that sends a line from reopening
        // chat in the same frame.
        if (chatInput.gameObject.activeSelf && menuCount == 0) {
            if (UICamera.selectedObject != chatInput.gameObject) {
                UICamera.selectedObject = chatInput.gameObject;
            }
            if (Input.GetKeyDown(KeyCode.Return)) {
                string line = chatInput.text;
                if (line != string.Empty) {
                    GameState.gameServer.Chat(line);
                }
                // Undoes the 40-unit raise and 15-line limit applied when chat opened; the open
                // and close paths must stay paired or the label drifts up or down each time.
                Vector3 position = chatText.transform.localPosition;
                position.y -= 40;
                chatText.transform.localPosition = position;
                chatText.maxLineCount = 6;
                chatInput.gameObject.SetActive(false);
                chatInput.text = string.Empty;
                // Resetting the timestamp keeps the chat log visible ten more seconds after the
                // box closes.
                lastChatMessage = DateTime.Now;
                GetComponent<vp_FPInput>().AllowGameplayInput = true;
            }
        } else {

            // Each panel toggle closes an open panel at any time but opens one only when no menu
            // is active, so two panels never open from hotkeys together.
            if (Input.GetKeyDown(KeyCode.M)) {
                KGFMapSystem mapSystem = KGFAccessor.GetObject<KGFMapSystem>();
                if (mapSystem != null) {
                    // SetModeStatic is passed the freshly set fullscreen flag, so the map is
                    // static while fullscreen and follows the player when minimized.
                    if (mapSystem.GetFullscreen()) {
                        ExitMenu();
                        mapSystem.StopMapPanning();
                        mapSystem.SetFullscreen(false);
                        mapSystem.SetModeStatic(mapSystem.GetFullscreen());
                        mapSystem.SetClickUsed();
                    } else if (menuCount == 0) {
                        EnterMenu();
                        mapSystem.SetFullscreen(true);
                        mapSystem.SetModeStatic(mapSystem.GetFullscreen());
                        mapSystem.SetClickUsed();
                    }
                }
            }

            if (Input.GetKeyDown(KeyCode.I)) {
                if (inventoryScreen.gameObject.activeSelf) {
                    inventoryScreen.HideInventory();
                } else if (menuCount == 0) {
                    inventoryScreen.ShowInventory();
                }
            }
            
            if (Input.GetKeyDown(KeyCode.P)) {
                if (gearStorePanel.gameObject.activeSelf) {
                    gearStorePanel.OnComplete();
                } else if (menuCount == 0) {
                    gearStorePanel.ShowStore();
                }
            }

            if (Input.GetKeyDown(KeyCode.J)) {
                if (questListPanel.gameObject.activeSelf) {
                    questListPanel.HideQuestScreen();
                } else if (menuCount == 0) {
                    questListPanel.ShowQuestScreen();
                }
            }

            // Scores show only while Tab is held: the key press starts the request and the release
            // ends it.
            if (Input.GetKeyDown(KeyCode.Tab)) {
                if (GameState.isArena) {
                    arenaScoresPanel.BeginRequest();
                } else {
                    topScoresPanel.BeginRequest();
                }
            }
            if (Input.GetKeyUp(KeyCode.Tab)) {
                if (GameState.isArena) {
                    arenaScoresPanel.EndRequest();
                } else {
                    topScoresPanel.EndRequest();
                }
            }

            if (Input.GetKeyDown(KeyCode.V)) {
                GameState.gameServer.TogglePVPFlag();
            }

            // Opening chat raises the label 40 units and allows 15 lines to make room for the
            // input box; gameplay input is turned off so typed keys do not move the player.
            if (Input.GetKeyDown(KeyCode.T) || Input.GetKeyDown(KeyCode.Return)) {
                if (menuCount == 0) {
                    UICamera.selectedObject = null;
                    chatInput.text = string.Empty;
                    chatInput.gameObject.SetActive(true);
                    Vector3 position = chatText.transform.localPosition;
                    position.y += 40;
                    chatText.transform.localPosition = position;
                    chatText.maxLineCount = 15;
                    chatText.gameObject.SetActive(true);
                    GetComponent<vp_FPInput>().AllowGameplayInput = false;
                }
            }

        }

        // Outside arenas, climbing above a height of 600 moves the player between Town and Space.
        // The loading screen starts only if the server accepts the move.
        if (!GameState.isArena) {
            if (transform.position.y > 600) {

                if (Application.loadedLevelName == "Space") {
                    // Physics.gravity is global and persists across scene loads, so it is restored
                    // to the normal -9.81 before leaving Space.
                    Physics.gravity = new Vector3(0, -9.81f, 0);
                    GameState.gameServer.MoveToNewMap("Town", delegate(bool ok) {
                        if(ok) {
                            GameState.previousExit = "Space";
                            GameState.newMapName = "Town";
                            Application.LoadLevel("LoadingScreen");
                        }
                    });
                } else {
                    GameState.gameServer.MoveToNewMap("Space", delegate(bool ok) {
                        if(ok) {
                            GameState.previousExit = "Town";
                            GameState.newMapName = "Space";
                            Application.LoadLevel("LoadingScreen");
                        }
                    });
                }

            }
        }

		// Position and look direction are written under a lock on player, so code locking the same
		// object reads both values from the same frame.
		lock(player) {
			player.remotePosition = transform.position;
			player.remoteLookDirection = fpsCamera.rotation;
			
		}

		networkUpdateTime -= Time.deltaTime;
		if(networkUpdateTime < 0) {
			networkUpdateTime = 1.0f / networkUpdatesPerSecond;
			RemoteUpdate();
		}

		// The sway vector is a rate per second, e.g. a yaw component of 1.2 turns the camera 1.2
		// units of Yaw each second.
		if (drunkTimeLeft > 0) {

            fpsCamera.GetComponent<vp_FPCamera>().Yaw += drunkVector.x * Time.deltaTime;
            fpsCamera.GetComponent<vp_FPCamera>().Pitch += drunkVector.y * Time.deltaTime;
			
			drunkTimeLeft -= Time.deltaTime;
		}

        if (GameState.isArena) {

            string blackColor;
            string whiteColor;
            // The local team's line is tinted blue and the other white; team index 0 is Black Hats
            // and 1 is White Hats.
            if (localPlayer.arenaTeamIndex == 0) {
                blackColor = "[8080ff]";
                whiteColor = "[ffffff]";
            } else {
                blackColor = "[ffffff]";
                whiteColor = "[8080ff]";
            }

            arenaScoreText.text = 
                blackColor + "Black Hats: " + ArenaState.instance.GetTeamScore(0).ToString() + "\n" + 
                whiteColor + "White Hats: " + ArenaState.instance.GetTeamScore(1).ToString();

            arenaScoresPanel.UpdatePanel();
        }
        // The log auto-hides ten seconds after the last message, but never while the input box is
        // open.
        if (chatText.gameObject.activeSelf && !chatInput.gameObject.activeSelf) {
            if ((System.DateTime.Now - lastChatMessage).TotalSeconds > 10) {
                chatText.gameObject.SetActive(false);
            }
        }

	}

    private void SpectatorUpdate() {

        // Network updates are sent only while connected and not already switching maps.
        if (GameState.IsGameServerConnected() && !spectatorChangingMap) {
            networkUpdateTime -= Time.deltaTime;
            if(networkUpdateTime < 0) {
                networkUpdateTime = 1.0f / networkUpdatesPerSecond;
                RemoteUpdate();
            }
        
            spectatorChangeMapTimer -= Time.deltaTime;
        } else {
            // Switch maps sooner since we're alone.
            spectatorChangeMapTimer -= Time.deltaTime * 10;
        }

        // When the timer runs out, one random active server is picked. With none listed, a random
        // map from the built-in list is chosen and the host is cleared. Either way,
        // spectatorExitingLevel starts the fade-out in Update, which then loads the spectator
        // loading screen.
        if (spectatorChangeMapTimer < 0 && !spectatorChangingMap){
            spectatorChangingMap = true;
            GameState.masterServer.GetActiveServerList(delegate(List<MasterServerConnection.ServerData> serverList) {
                if (serverList.Count == 0) {
                    string[] maps = {"StartingCave", "RatQuest", "Town", "BearQuest", "CaveQuest", "Park", "Cemetery", "Snow", "Field", "WildWest", "Factory", "Ruins", "Tomb"};

                    spectatorExitingLevel = true;
                    GameState.newSpectatorHost = null;
                    GameState.newMapName = maps[UnityEngine.Random.Range(0, maps.Length)];

                } else {
                    MasterServerConnection.ServerData server = serverList[UnityEngine.Random.Range(0, serverList.Count)];
                    GameState.newSpectatorHost = server.host;
                    GameState.newSpectatorPort = server.port;
                    GameState.newMapName = server.map;

                    spectatorExitingLevel = true;
                }
            });
        }

        // A missing or dead target makes the follow timer drain four times faster, so a new target
        // is sought after 5 seconds instead of 20.
        if (spectatorFollow == null || (spectatorFollow.GetComponent<Player>() != null && spectatorFollow.GetComponent<Player>().health <= 0)) {
            spectatorFollowTimer -= Time.deltaTime * 4;
        } else {
            spectatorFollowTimer -= Time.deltaTime;
            // The camera aims for a point 1 unit above and 4 units behind the target, with the
            // target's rotation.
            Vector3 desiredPosition = spectatorFollow.transform.position + (spectatorFollow.transform.up * 1) - (spectatorFollow.transform.forward * 4);
            Quaternion desiredRotation = spectatorFollow.transform.rotation;

            float desiredPositionOffset = (desiredPosition - transform.position).magnitude;
            float desiredRotationOffset = Quaternion.Angle(desiredRotation, transform.rotation);

            float positionLerpValue = 3 * Time.deltaTime;
            float rotationLerpValue = 3 * Time.deltaTime;

            // Lerping 3·dt of the gap alone would jump across large gaps. Scaling by 5/offset once
            // the gap exceeds 5 caps movement at about 15 units per second: with a gap of 20 and
            // dt of 0.02, the fraction is 0.06 × 0.25 = 0.015, which is 0.3 units. Rotation is
            // capped the same way at about 75 degrees per second.
            if (desiredPositionOffset > 5) {
                positionLerpValue = positionLerpValue * (5 / desiredPositionOffset);
            }
            if (desiredRotationOffset > 25) {
                rotationLerpValue = rotationLerpValue * (25 / desiredRotationOffset);
            }

            transform.position = Vector3.Lerp(transform.position, desiredPosition, positionLerpValue);
            transform.rotation = Quaternion.Lerp(transform.rotation, desiredRotation, rotationLerpValue);
        }

        // Every 20 seconds a random live Player-tagged object is picked. The camera snaps behind
        // it only when it differs from the current target, so a repeat pick continues smoothly.
        if (spectatorFollowTimer < 0) {
            spectatorFollowTimer = 20;
            List<GameObject> possibleFollow = new List<GameObject>();
            foreach (GameObject candidate in GameObject.FindGameObjectsWithTag("Player")) {
                if (candidate.GetComponent<Player>() != null && candidate.GetComponent<Player>().health > 0) {
                    possibleFollow.Add(candidate);
                }
            }

            if (possibleFollow.Count == 0) {
                // Drift for a bit; no-one to follow.
                spectatorFollow = null;
            } else {
                GameObject newFollow = possibleFollow[UnityEngine.Random.Range(0, possibleFollow.Count)];
                if (spectatorFollow != newFollow) {
                    spectatorFollow = newFollow;

                    transform.position = spectatorFollow.transform.position + (spectatorFollow.transform.up * 1) - (spectatorFollow.transform.forward * 4);
                    transform.rotation = spectatorFollow.transform.rotation;
                }
            }
        }

        if (spectatorChatText.gameObject.activeSelf) {
            if ((System.DateTime.Now - lastChatMessage).TotalSeconds > 10) {
                spectatorChatText.gameObject.SetActive(false);
            }
        }

    }

	private void FixedUpdate()
	{

		// Runs at the fixed timestep: every 0.5 s a new random target is drawn within
		// ±drunkMultiplier on each axis, and each step moves the sway 5% of the way toward it, so
		// turns ease in instead of jumping.
		if (drunkTimeLeft > 0) {
            
            drunkNewVectorTime -= Time.fixedDeltaTime;
            if (drunkNewVectorTime <= 0) {
                drunkDesiredVector = new Vector2(UnityEngine.Random.Range(-drunkMultiplier, drunkMultiplier), UnityEngine.Random.Range(-drunkMultiplier, drunkMultiplier));
                drunkNewVectorTime = 0.5f;
            }

            drunkVector = Vector2.Lerp(drunkVector, drunkDesiredVector, 0.05f);

		}

	}
	
	protected virtual void OnEnable()
	{
		// Registering with the player event handler is what routes the OnAttempt_, OnStart_,
		// OnStop_, CanStart_, OnMessage_ and OnValue_ members here to its events; OnDisable
		// unregisters so a disabled component receives none.
		GetComponent<vp_FPPlayerEventHandler>().Register(this);
	}
	
	protected virtual void OnDisable()
	{
		GetComponent<vp_FPPlayerEventHandler>().Unregister(this);
	}
	
	public void Die()
	{
        if (GameState.isSpectator) {
            return;
        }

        // Stops any wine sway so the death camera does not inherit it.
        drunkTimeLeft = 0;
		
        mapPanel.SetActive(false);
		mapObject.SetActive(false);
		touchPanel.SetActive(false);
		deathPanel.SetActive(true);
		// This EnterMenu is balanced by the ExitMenu in OnRespawn; a death while another panel is
		// open simply adds one to the count.
		EnterMenu();
		playerCamera.SetActive(false);
        // The death camera is spawned 1 unit above the body; OnRespawn destroys this instance.
        deathCameraInstance = (GameObject)Instantiate(deathCamera, transform.position + transform.up, transform.rotation);
	}
	
	public override void OnRespawn()
	{
        if (GameState.isSpectator) {
            return;
        }
		
        mapPanel.SetActive(true);
		mapObject.SetActive(true);

		ExitMenu();

		playerCamera.SetActive(true);

        Destroy(deathCameraInstance);
        deathCameraInstance = null;

		// Clears any flash left from the killing blow so the respawned player starts with a clear
		// screen.
		damageFlashColor = damageFlashInvisibleColor;

        chatText.gameObject.SetActive(true);
        lastChatMessage = System.DateTime.Now;
	}

    public void ResetPosition()
    {
        if (GameState.isSpectator) {
            return;
        }

        // Points the camera level (pitch 0) along the body's current heading, so a teleport or
        // respawn does not keep the old look angles.
        Transform playerCamera = transform.FindChild("FPSCamera");
        if (playerCamera != null)
        {
            playerCamera.gameObject.GetComponent<vp_FPCamera>().Pitch = 0;
            playerCamera.gameObject.GetComponent<vp_FPCamera>().Yaw = transform.rotation.eulerAngles.y;
        }
    }

	protected virtual void OnGUI()
    {
		// The flash fades by lerping toward alpha 0 at 0.4·dt per frame and stops drawing below
		// 0.01; GUI.color is restored to white so later GUI drawing is not tinted.
		if (damageFlashTexture != null && damageFlashColor.a > 0.01f)
        {
			damageFlashColor = Color.Lerp(damageFlashColor, damageFlashInvisibleColor, Time.deltaTime * 0.4f);
			GUI.color = damageFlashColor;
			GUI.DrawTexture(new Rect (0, 0, Screen.width, Screen.height), damageFlashTexture);
			GUI.color = Color.white;
		}

		// Full-screen black overlay whose alpha follows fadeAlpha during the entry fade-in or the
		// spectator fade-out.
		if((enteredLevel || spectatorExitingLevel) && blackTexture != null) {
			GUI.color = new Color(0,0,0,fadeAlpha);
			GUI.DrawTexture(new Rect (0, 0, Screen.width, Screen.height), blackTexture);
		}
	}

	public void Damage(float damage)
	{
		if (damageFlashTexture == null)
			return;

		// Each point of damage adds 0.01 to the flash alpha, e.g. 25 damage adds 0.25.
		damageFlashColor.a += damage / 100;
	}
	
	public override void OnUpdateHealth(int health)
	{
		// Compares the incoming health with the value player still holds, so the flash appears
		// only if this runs before player.health is updated; a drop from 100 to 70 gives
		// Damage(30).
		int delta = health - player.health;
		if (delta < 0)
			Damage(-delta);
	}
	
	protected virtual void OnMessage_HUDInteractEnable(vp_Interactable interactable)
	{
        if (GameState.isSpectator) {
            return;
        }

		interactLabel.GetComponent<UILabel>().text = "Press 'F' to " + interactable.InteractText;
		interactLabel.SetActive(true);

		// Level transitions also show the destination's description and restart both fade tweens,
		// so the text fades in again each time a door is targeted.
		if (interactable.GetComponent<LevelTransition>() != null) {
			enteringLabel.SetActive(true);
			enteringLabel.GetComponent<TweenAlpha>().Reset();
			enterMapNameLabel.SetActive(true);
			enterMapNameLabel.GetComponent<UILabel>().text = interactable.GetComponent<LevelTransition>().levelDescription;
			enterMapNameLabel.GetComponent<TweenAlpha>().Reset();
			
			mapTransitionInteract = true;
		} else {
			enteringLabel.SetActive(false);
			enterMapNameLabel.SetActive(false);
			
			mapTransitionInteract = false;
		}
	}
	
	protected virtual void OnMessage_HUDInteractDisable()
	{
        if (GameState.isSpectator) {
            return;
        }

		interactLabel.SetActive(false);
		
		if (mapTransitionInteract) {
			enteringLabel.SetActive(false);
			enterMapNameLabel.SetActive(false);
		}
	}

	public void StopCountdown()
	{
        if (GameState.isSpectator) {
            return;
        }

		countdownLabel.SetActive(false);
		countdownSubtextLabel.SetActive(false);
	}

	public override void OnUpdateCountdown(int t, string desc)
	{
        if (GameState.isSpectator) {
            return;
        }

		// A negative time hides the countdown; otherwise 125 seconds displays as "2:05", because
		// D2 pads the seconds to two digits.
		if (t < 0) {
			StopCountdown();
			return;
		}

		int minutes = t / 60;
		int seconds = t % 60;
		
		countdownLabel.GetComponent<UILabel>().text = minutes.ToString() + ":" + seconds.ToString("D2");
		countdownLabel.SetActive(true);
		countdownSubtextLabel.GetComponent<UILabel>().text = desc;
		countdownSubtextLabel.SetActive(true);
	}

	protected virtual bool OnAttempt_DepleteAmmo()
	{
		// Shots are refused while reloading and after an arena match ends. An empty clip refuses
		// the shot and starts a reload instead.
		if (!canFire)
			return false;

        if (GameState.isArena && ArenaState.instance.IsGameComplete()) {
            return false;
        }

        if (player.clip == 0) {

            GetComponent<vp_FPPlayerEventHandler>().Reload.TryStart(true);

			return false;
		}
		
		return true;
	}
	
	protected virtual bool OnAttempt_RemoveClip()
	{
        if (GameState.isArena && ArenaState.instance.IsGameComplete()) {
            return false;
        }

        // A failed StartReload also ends any auto-reload chain. For the Boomstick, autoReload
        // chains reloads: each stop starts the next until StartReload fails or a weapon switch or
        // StopAutoReload clears the flag.
        if (!player.StartReload()) {
			autoReload = false;
			return false;
		}

        if (player.currentWeapon == "Boomstick") {
            autoReload = true;
        }
        
        canFire = false;
		
		return true;
	}
	
	protected virtual void OnStart_Reload()
	{
		canFire = false;
	}
	
	protected virtual void OnStop_Reload()
	{
		// Ends the reload on the Player and re-enables firing before any chained reload starts;
		// that reload runs through OnAttempt_RemoveClip again.
		player.StopReload();
		canFire = true;

        if (autoReload) {
            player.GetComponent<vp_FPPlayerEventHandler>().Reload.TryStart(true);
        }
	}

    public void StopAutoReload() {
        autoReload = false;
    }

	public override bool OnSetWeaponBySlot(int id)
	{
		// Slot 0 unequips through an empty weapon name. Slots 1–4 read the inventory's primary,
		// secondary, sword/grenade and accessory names. Any other id leaves the name empty and is
		// rejected, as is an item with no count left.
		string name = string.Empty;
		if (id == 0) {
			GetComponent<vp_FPPlayerEventHandler>().SetWeaponByName.Try(string.Empty);
			return true;
		} else if (id == 1) {
			name = player.inventory.primaryWeaponName;
		} else if (id == 2) {
			name = player.inventory.secondaryWeaponName;
		} else if (id == 3) {
			name = player.inventory.swordGrenadeName;
		} else if (id == 4) {
			name = player.inventory.accessoryName;
		}

		if (name == string.Empty) {
			return false;
		} else if (player.inventory.GetCountForItem(name) <= 0) {
			return false;
		}

		GetComponent<vp_FPPlayerEventHandler>().SetWeaponByName.Try(name);
		// Switching weapons cancels any reload in progress and its auto-reload chain, so the new
		// weapon can fire at once.
		player.StopReload();
		canFire = true;
		autoReload = false;
		return true;
	}
	
	protected virtual bool CanStart_SetWeapon()
	{
        // The arena check comes first, so after a match ends even unequipping (id 0) is blocked.
        if (GameState.isArena && ArenaState.instance.IsGameComplete()) {
            return false;
        }

		// The requested id is mapped to a weapon name by the weapon handler; the switch is refused
		// unless the inventory still holds at least one.
		int id = (int)GetComponent<vp_FPPlayerEventHandler>().SetWeapon.Argument;
		
		if (id == 0)
			return true;

		string name = GetComponent<vp_FPWeaponHandler>().GetWeaponNameForID(id);
		
		if (player.inventory.GetCountForItem(name) <= 0) {
			return false;
		}

		player.StopReload();
		canFire = true;
		autoReload = false;

		return true;
	}

	public override void OnUseAccessory(string name, string details, int intensity, float timeLeft)
	{
        // Only wine has an effect here: intensity 3 gives a multiplier of 1.2, so the sway rate
        // stays within ±1.2 on each axis. It starts from zero so the sway eases in.
        if (name == "Wine") {
            drunkMultiplier = intensity * 0.4f;
            drunkVector = new Vector2(0, 0);
            drunkDesiredVector = new Vector2(UnityEngine.Random.Range(-drunkMultiplier, drunkMultiplier), UnityEngine.Random.Range(-drunkMultiplier, drunkMultiplier));
            drunkTimeLeft = timeLeft;
            drunkNewVectorTime = 0.5f;
        }
    }

	public void EnterMenu()
	{
        // Post-increment: only the first of nested EnterMenu calls frees the cursor and hides the
        // HUD. Later calls only raise the count. Every EnterMenu must be paired with exactly one
        // ExitMenu.
        if (menuCount++ == 0) {
            if (GameState.isSpectator) {
                spectatorPanel.SetActive(false);
            } else {
                GetComponent<vp_FPInput>().ForceCursor = true;
                GetComponent<vp_SimpleCrosshair>().enabled = false;
                gamePanel.SetActive(false);
            }
        }
	}
	
	public void ExitMenu()
	{
        // Only the call that brings the count back to 0 relocks the cursor and restores the HUD.
        // An unpaired ExitMenu drives the count negative, after which EnterMenu no longer triggers
        // the first-menu branch.
        if ((menuCount -= 1) == 0) {
            if (GameState.isSpectator) {
                spectatorPanel.SetActive(true);
            } else {
                Screen.lockCursor = true;
                Screen.showCursor = false;
                GetComponent<vp_FPInput>().ForceCursor = false;
                GetComponent<vp_SimpleCrosshair>().enabled = true;
                gamePanel.SetActive(true);
            }
        }
	}

	public void OnEnemyTargeting() {
        // The GameLevel object is looked up by tag on every call; the scene must contain one
        // tagged GameLevel or this call fails.
        GameObject.FindGameObjectWithTag("GameLevel").GetComponent<GameLevel>().OnEnemyTargeting();
    }

	public void OnEnemyLost() {
        GameObject.FindGameObjectWithTag("GameLevel").GetComponent<GameLevel>().OnEnemyLost();
    }

	/// <summary>
	/// Refreshes the quest name and objective labels and reports whether the objective differs from
	/// the one seen on the previous call; OnQuestUpdated uses that to animate only real changes.
	/// </summary>
	private bool UpdateQuestText()
	{
        if (GameState.isArena) {
            return false;
        }

        if (GameState.isSpectator) {
            return false;
        }

		Quest quest = GameState.GetQuestManager().GetCurrentQuest(player);
		Objective objective = GameState.GetQuestManager().GetCurrentObjective(player);
		
		if (quest == null) {
			questName.gameObject.SetActive(false);
		} else {
			questName.gameObject.SetActive(true);
			questName.text = quest.displayName;
		}
		
		if (objective == null) {
			questText.gameObject.SetActive(false);
		} else {
			questText.gameObject.SetActive(true);
			// Matches KillObjective exactly, not subclasses. A set target count shows progress
			// such as "(3/10)". A count of 0 on the target map counts enabled, living Enemy
			// objects with the matching name, e.g. "(4 remaining)". Anywhere else only the
			// objective name is shown.
			if (objective.GetType() == typeof(KillObjective)) {
				KillObjective killObjective = (KillObjective)objective;

				if (killObjective.targetCount != 0) {
					questText.text = objective.displayName + " (" + player.questState.currentQuestKillCount + "/" + killObjective.targetCount + ")";
				} else if (killObjective.targetMapName == Application.loadedLevelName) {
					
					GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
					int remainingCount = 0;
					foreach (GameObject enemy in enemies) {
						if (enemy.GetComponent<Enemy>() == null || !enemy.GetComponent<Enemy>().enabled) {
							continue;
                        }

						if (enemy.GetComponent<Enemy> ().enemyName == killObjective.enemyName && enemy.GetComponent<Enemy> ().health > 0) {
							remainingCount++;
						}
					}

					questText.text = objective.displayName + " (" + remainingCount + " remaining)";
				} else {
                    questText.text = objective.displayName;
                }
			} else {
				questText.text = objective.displayName;
			}
		}

		bool changed = false;
		if (objective != this._activeObjective) {
			changed = true;
		}

		this._activeObjective = objective;
		
		return changed;
	}
	
	public void OnQuestUpdated()
	{
        if (GameState.isSpectator) {
            return;
        }

		// Restarting the scale and colour tweens highlights both quest labels only when the
		// objective changed.
		if (UpdateQuestText()) {
			questName.GetComponent<TweenScale>().Reset();
			questName.GetComponent<TweenScale>().enabled = true;
			questName.GetComponent<TweenColor>().Reset();
			questName.GetComponent<TweenColor>().enabled = true;
			
			questText.GetComponent<TweenScale>().Reset();
			questText.GetComponent<TweenScale>().enabled = true;
			questText.GetComponent<TweenColor>().Reset();
			questText.GetComponent<TweenColor>().enabled = true;
		}
	}
	
	public override void OnQuestText(NPC npc, NPCQuestText text)
	{
        if (GameState.isSpectator) {
            return;
        }

		// The text type picks the dialog. WebFlag dialogs open only after the master server
		// answers whether the target is solved, so they appear asynchronously.
		if (text.textType == NPCQuestText.NPCQuestTextType.StartQuest)
			newQuestText.Begin(npc, text);
		else if (text.textType == NPCQuestText.NPCQuestTextType.BuySellNext)
			buySellQuestText.Begin(npc, text);
        else if (text.textType == NPCQuestText.NPCQuestTextType.WebFlag) {
            GameState.masterServer.HasSolved(text.targetName, delegate(bool solved) {
                challengeText.Begin(npc, text, solved);
            });
        }
		else
			normalQuestText.Begin(npc, text);
	}
	
	public void ShowLoot(LootCollection collection, GameObject owner)
	{
        if (GameState.isSpectator) {
            return;
        }

		lootScreen.ShowLoot(collection, owner);
	}

	public override void OnPlayMusic(string name)
	{
		if (!AudioController.DoesInstanceExist()) {
			return;
		}
		
		// GameState.currentMusic remembers the track across scenes, so requesting the track
		// already playing does not restart it.
		if (name != GameState.currentMusic) {
			AudioController.PlayMusic(name);
			GameState.currentMusic = name;
		}

	}
	
	public override void OnPlaySound(string name, Transform position)
	{
		AudioController.Play(name, position);
	}
	
	protected virtual void OnStart_Zoom()
	{
		// Only the sniper rifle zooms: it enters the SniperZoom state and hides the weapon camera.
		// sniperZoomActive makes OnStop_Zoom undo only what a start applied.
		if (player.currentWeapon == "SniperRifle") {
			sniperZoomActive = true;
			GetComponent<vp_FPPlayerEventHandler>().SetState("SniperZoom", true, true, false);
			weaponCamera.SetActive(false);
		}
	}
	
	protected virtual void OnStop_Zoom()
	{
		if (sniperZoomActive) {
			GetComponent<vp_FPPlayerEventHandler>().SetState("SniperZoom", false, true, false);
			weaponCamera.SetActive(true);
		}
	}

	public override void OnUpdatePlayerMapIcon(Player player, string name)
	{
		// The parameter player hides the field of the same name, which is why the local team index
		// is read through this.GetComponent<Player>(). Dead players' icons are hidden. Allies are
		// tinted blue and others red, by team index in arenas and by team name elsewhere.
		player.mapIcon.GetComponent<KGFMapIcon>().SetToolTipText(name);
		player.mapIcon.GetComponent<KGFMapIcon>().SetVisibility(player.health > 0);

        Color color;
        if (GameState.isArena) {
            if (player.arenaTeamIndex == this.GetComponent<Player>().arenaTeamIndex) {
                // Teammate
                color = new Color(.5f, .5f, 1);
            } else {
                // Enemy player
                color = new Color(1, .25f ,.25f);
            }
        } else if (player.team == GameState.localPlayerInfo.teamName) {
			color = new Color(.5f, .5f, 1);
		} else {
			color = new Color(1, .25f, .25f);
		}
		
		player.mapIcon.GetComponent<KGFMapIcon>().SetColor(color);
	}
	
	public override void OnShowMuzzleFlash(GameObject flash)
	{
		if (flash.GetComponent<vp_MuzzleFlash>() != null) {
			flash.GetComponent<vp_MuzzleFlash>().Shoot();
		}
	}

	public override void OnChatMessage(string text)
	{
        // Messages are appended to whichever log is in use, and the ten-second hide timer
        // restarts.
        if (GameState.isSpectator) {
            spectatorChatText.text = spectatorChatText.text + "\n" + text;
            spectatorChatText.gameObject.SetActive(true);
        } else {
            chatText.text = chatText.text + "\n" + text;
            chatText.gameObject.SetActive(true);
        }
        lastChatMessage = System.DateTime.Now;
	}

	public void EnterInGameMenu()
	{
        // With the chat box open, this closes chat without sending, using the same steps as
        // submitting a line; otherwise it opens the in-game menu and counts it as a menu.
        if (chatInput.gameObject.activeSelf) {
            Vector3 position = chatText.transform.localPosition;
            position.y -= 40;
            chatText.transform.localPosition = position;
            chatText.maxLineCount = 6;
            chatInput.gameObject.SetActive(false);
            chatInput.text = string.Empty;
            lastChatMessage = System.DateTime.Now;
            GetComponent<vp_FPInput>().AllowGameplayInput = true;
        } else {
            this.inGameMenu.SetActive(true);
            EnterMenu();
        }
	}

	public bool IsInMenu()
	{
		// Any positive count of open menus counts as in a menu.
		return this.menuCount > 0;
	}
}
