/*
 * Tests the invite-a-friend page, whose code identifies a device. The code falls back to the first
 * part of USER_UNIQUE_ID when the shortener cannot be reached, and otherwise comes from a
 * shortener server started on a free loopback port. Another test runs a second device as a
 * separate dotnet process of the same program, reads its screen from standard output, and enters
 * its code on device B. Further tests cover refused codes, the ten-friend limit and leaving the
 * pages.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

public class HiFriendTests : GameTest {
	/// <summary>
	/// A static field, so one shortener runs for all tests of this class.
	/// </summary>
	static readonly string shortenerURL = StartShortener();

	static string StartShortener() {
		// Port 0 lets the system pick a free port. The probe is stopped so the HTTP listener can
		// take that port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string prefix = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		UrlShortener.Start(prefix);
		return prefix + "urlshortener/v1/url";
	}

	// What the other device's screen shows after its next command.
	static string Screen(Process device) {
		StringBuilder screen = new StringBuilder();
		for(string line = device.StandardOutput.ReadLine(); line != null && line != "----"; line = device.StandardOutput.ReadLine()) {
			screen.AppendLine(line);
		}
		return screen.ToString();
	}

	[Fact]
	public void StartShowsTheFallbackCodeAndInviteCountAndKeepsTheCode() {
		// The base class points SHORTENER_URL at port 1 on the loopback address, so here the code
		// is the part of the id before the first '-'.
		Start("android", "A");
		string code = PlayerPrefs.GetString("USER_UNIQUE_ID").Split('-')[0];
		Assert.Equal(code, Program.hiFriend.myID.text);
		Assert.Equal("Friends invited: 0", Program.hiFriend.InvitedPeopleCount.text);
		System.Environment.SetEnvironmentVariable("SHORTENER_URL", shortenerURL);
		// Starting again with a working shortener still shows the same code, so the code is kept
		// once chosen.
		Start("android", "A");
		Assert.Equal(code, Program.hiFriend.myID.text);
	}

	[Fact]
	public void CodeComesFromTheShortenerAndLeadsBackToTheDevice() {
		System.Environment.SetEnvironmentVariable("SHORTENER_URL", shortenerURL);
		Start("android", "A");
		string code = Program.hiFriend.myID.text;
		string id = PlayerPrefs.GetString("USER_UNIQUE_ID");
		Assert.NotEqual(id.Split('-')[0], code);
		// A code from the shortener differs from the fallback and resolves back to the full device
		// id.
		Assert.Equal(id, CommunityManager.getCommunityUUID(code));
		Start("android", "B");
		Assert.NotEqual(code, Program.hiFriend.myID.text);
	}

	[Fact]
	public void EnteringAnotherDevicesCodeAddsThatFriendAndTellsTheOther() {
		// The child process inherits this process's environment, including ONLINE_FOLDER. Only its
		// device folder, A, is set here.
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(Program).Assembly.Location + "\" android") { RedirectStandardInput = true, RedirectStandardOutput = true };
		start.Environment["DEVICE_FOLDER"] = Path.Combine(root, "A");
		Process other = Process.Start(start);
		// The code is taken from the first screen line beginning with "MyCode: ", with that
		// eight-character prefix removed.
		string code = Screen(other).Split('\n').First(l => l.StartsWith("MyCode: ")).Substring(8).Trim();
		Start("android", "B");
		Program.Do("hi " + code);
		Assert.Equal(Texts.HiFriend_InputSuccess, Board);
		Program.Do("ok");
		Assert.Equal(code, Profile.getUserFriendList()[0].getUserID());
		Assert.Equal(2, Profile.getUserDiamond());
		Assert.Equal("Friends invited: 1", Program.hiFriend.InvitedPeopleCount.text);
		// The wait command makes the other device run and print a screen, which should now show
		// that its code was entered.
		other.StandardInput.WriteLine("wait 0.1");
		Assert.Contains(Texts.HiFriend_IDBeInputed, Screen(other));
		// Closing its input lets the other process finish, and WaitForExit waits for it.
		other.StandardInput.Close();
		other.WaitForExit();
	}

	[Fact]
	public void CodesEnteredBeforeUnknownOrEmptyAreRefused() {
		Start("android", "B");
		DataObject.MiniUserProfile friend = new DataObject.MiniUserProfile();
		friend.setUserID("abc");
		Profile.getUserFriendList().Add(friend);
		// "abc" is already a friend, unknown codes and an empty code are refused with a connection
		// failure.
		Program.Do("hi abc");
		Assert.Equal(Texts.HiFriend_Inputed, Board);
		Program.Do("ok");
		Program.Do("hi nobody");
		Assert.Equal(Texts.HiFriend_FailConnectPlayer, Board);
		Program.Do("ok");
		Program.Do("hi");
		Assert.Equal(Texts.HiFriend_FailConnectPlayer, Board);
	}

	[Fact]
	public void TenFriendsHideTheFieldAndTheButton() {
		Start("android", "B");
		for(int i = 0; i < 10; i++) {
			Profile.getUserFriendList().Add(new DataObject.MiniUserProfile());
		}
		// The manager is started again so that it reads the list, which now holds ten friends.
		Program.hiFriend.startHiFriendManager();
		Assert.False(Program.hiFriend.friendIDField.gameObject.activeSelf);
		Assert.False(Program.hiFriend.hiButton.gameObject.activeSelf);
	}

	[Fact]
	public void ExitHidesThePages() {
		Start("android", "B");
		Program.Do("exit");
		Assert.False(Program.hiFriend.gameObject.activeSelf);
		Assert.False(Program.cloudSave.gameObject.activeSelf);
	}
}
