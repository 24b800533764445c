/// <summary>
/// The texts the game shows, in English.
/// </summary>
public class GameText {
	/// <summary>
	/// The first getInstance creates this object, and every later caller shares it.
	/// </summary>
	private static GameText instance;

	/// <summary>
	/// The texts are public, writable fields, so a change made by any caller is seen by all.
	/// </summary>
	public string Notice_notice = "Notice";
	public string CloudSave_LoadSuccess = "Your cloud save is loaded. The game closes now; start it again to play on.";
	public string CloudSave_Success = "Your game is saved to the cloud.";
	public string CloudSave_Fail = "Saving to the cloud failed. Please retry.";
	public string CloudSave_ConnectToGooglePlayService = "Please sign in to Google Play services.";
	public string CloudSave_Download_Notification = "Replace your game with this cloud save? The game closes afterwards.";
	public string Common_CharacterName = "Name";
	public string Common_HighestMission = "Highest mission";
	public string Common_AccmulativeCoins = "Coins";
	public string Diamond_diamond = "Diamonds";
	/// <summary>
	/// The text holds the marker &lt;COUNT&gt; where the number belongs.
	/// </summary>
	public string HiFriend_InputCount = "Friends invited: <COUNT>";
	public string HiFriend_Inputed = "You have already entered this code.";
	public string HiFriend_FailConnectPlayer = "No player with this code could be reached.";
	public string HiFriend_FailConnectMasterServer = "The server could not be reached. Please retry.";
	public string HiFriend_IDBeInputed = "A friend entered your code!";
	public string HiFriend_InputSuccess = "Friend added! Here are your diamonds.";

	public static GameText getInstance() {
		if(instance == null) {
			instance = new GameText();
		}
		return instance;
	}
}
