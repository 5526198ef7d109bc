/*
 * Runs the client's menu scripts against the stub engine by hand. It wires their fields, invokes
 * Start, Connect and OnClick directly, and reports which panels each call left active. HOST and
 * PORT are required; the user, team and password fall back to defaults.
 */
using System;
using UnityEngine;

// Does Unity's part for the main menu: builds the objects its scene holds, sends Start, connects
// to the master server and registers a user, printing what each step showed.
//   dotnet run --project example -- HOST PORT [USER TEAM PASSWORD]
public static class Example
{
	/// <summary>
	/// Panels start inactive, so afterwards activeSelf shows whether the code under test turned
	/// them on.
	/// </summary>
	static GameObject Panel(string name, GameObject parent = null)
	{
		GameObject panel = new GameObject(name);
		panel.SetActive(false);
		if (parent != null) panel.transform.parent = parent.transform;
		return panel;
	}

	static T Add<T>(GameObject parent, string name) where T : Component, new()
	{
		// The object initializer sets the new object's transform parent before the component is
		// added.
		return new GameObject(name) { transform = { parent = parent.transform } }.AddComponent<T>();
	}

	public static void Main(string[] args)
	{
		string user = args.Length > 2 ? args[2] : "player1";
		string team = args.Length > 3 ? args[3] : "Team One";
		string password = args.Length > 4 ? args[4] : "secret";

		new GameObject("Audio").AddComponent<AudioController>();
		GameObject menuObject = Panel("Main Menu");
		Animation anim = menuObject.AddComponent<Animation>();
		anim.AddClip(new AnimationClip(), "Intro");
		menuObject.AddComponent<MainMenu>().anim = anim;
		menuObject.SetActive(true);
		// The menu is made active first; Start is then delivered by message rather than by an
		// engine loop.
		menuObject.SendMessage("Start");
		Console.WriteLine("Main menu: playing \"" + AudioController.GetCurrentMusic().audioID + "\"");

		GameObject connectObject = new GameObject("Connect Panel");
		MasterServerConnectPanel connect = connectObject.AddComponent<MasterServerConnectPanel>();
		// args[0] and args[1] are indexed without a length check, so both must be given.
		connect.hostname = args[0];
		connect.port = int.Parse(args[1]);
		connect.rulesPanel = Panel("Rules Panel");
		connect.registerButton = Panel("Register Button", connect.rulesPanel);
		connect.webButton = Panel("Web Button", connect.rulesPanel);
		connect.errorPanel = Panel("Error Dialog").AddComponent<ErrorDialog>();
		connect.errorPanel.messageLabel = Add<UILabel>(connect.errorPanel.gameObject, "Message");
		connect.Connect();
		// Connect reports failure only by activating the error dialog, so the run stops here when
		// it is showing.
		if (connect.errorPanel.gameObject.activeSelf)
		{
			Console.WriteLine("Connect: error dialog \"" + connect.errorPanel.messageLabel.text + "\"");
			return;
		}
		Console.WriteLine("Connect: rules panel shown, register button " + (connect.registerButton.activeSelf ? "shown" : "hidden") + ", web button " + (connect.webButton.activeSelf ? "shown" : "hidden"));

		GameObject online = Panel("Online Count");
		online.AddComponent<UILabel>();
		online.AddComponent<OnlineUserCountLabel>();
		online.SetActive(true);
		Console.WriteLine("Online count: " + online.GetComponent<UILabel>().text);

		GameObject form = new GameObject("Register Form");
		RegisterButton register = Add<RegisterButton>(form, "Register Button");
		register.registerWaitPanel = Panel("Wait Panel");
		register.passwordsDoNotMatchPanel = Panel("Passwords Do Not Match Panel");
		register.invalidPanel = Panel("Invalid Panel");
		register.serverErrorPanel = Panel("Server Error Panel");
		register.successPanel = Panel("Success Panel");
		register.successHashLabel = Add<UILabel>(register.successPanel, "Hash");
		register.username = Add<UIInput>(form, "Username");
		register.team = Add<UIInput>(form, "Team");
		register.password1 = Add<UIInput>(form, "Password");
		register.password2 = Add<UIInput>(form, "Repeat Password");
		register.username.text = user;
		register.team.text = team;
		register.password1.text = password;
		register.password2.text = password;
		// The click arrives by message, as a button press would. Every outcome panel is then
		// checked, so more than one may be printed.
		register.SendMessage("OnClick");
		foreach (GameObject panel in new GameObject[] { register.passwordsDoNotMatchPanel, register.invalidPanel, register.serverErrorPanel, register.successPanel })
		{
			if (panel.activeSelf) Console.WriteLine("Register " + user + ": " + panel.name);
		}
		if (register.successPanel.activeSelf)
		{
			// The label may span several lines; newlines are replaced with spaces so it prints on
			// one line.
			Console.WriteLine("Team hash: " + register.successHashLabel.text.Replace("\n", " "));
		}
	}
}
