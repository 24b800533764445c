/*
 * Backs up and restores the player profile through the Android saved-games path and the iOS iCloud
 * path. It checks board texts, dialog lines written to the captured console output, and files in
 * the shared online folder. Restores are confirmed by starting the same device again, which
 * rebuilds the profile from its device folder. Other tests cover conflict resolution between two
 * snapshots, the eight-second failure when the player is not signed in, and profile byte
 * conversion.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class CloudSaveTests : GameTest {
	// Device 1 has 'diamonds' diamonds and uploads its profile.
	void Backup(string platform, int diamonds) {
		Start(platform, "1");
		Program.Do("connect");
		Profile.setUserDiamond(diamonds);
		Program.Do("upload");
	}

	[Fact]
	public void AndroidBackupPutsTheProfileInTheCloud() {
		Backup("android", 7);
		Assert.Equal(Texts.CloudSave_Success, Board);
		Assert.Contains("[Android dialog] Game Save Result: " + Texts.CloudSave_Success, output.ToString());
		Assert.True(File.Exists(Path.Combine(Online, "savedgames", "MyGameprofile_BillionHunter")));
	}

	[Fact]
	public void AndroidRestoreReplacesTheProfileSavesItAndQuits() {
		Backup("android", 7);
		// Device 2 has a device folder of its own but shares the online folder, so it sees device
		// 1's save.
		Start("android", "2");
		Program.Do("connect");
		Program.Do("load");
		Assert.Equal(Texts.CloudSave_LoadSuccess, Board);
		Program.Do("ok");
		// A restore ends by asking the game to quit. Starting device 2 again reads the profile
		// saved to disk, so a value of 7 shows that the restored profile was stored.
		Assert.True(Application.quitRequested);
		Start("android", "2");
		Assert.Equal(7, Profile.getUserDiamond());
	}

	[Fact]
	public void UploadOverACloudSaveNotLoadedIsAConflictThatKeepsTheLaterSnapshot() {
		Backup("android", 7);
		Start("android", "2");
		Program.Do("connect");
		// Device 2 uploads 9 diamonds without first loading device 1's save of 7. This gives the
		// conflict board, and the save that wins is the one device 3 later loads: 9.
		Profile.setUserDiamond(9);
		Program.Do("upload");
		Assert.Equal("Game Save Conflict", Board);
		Program.Do("ok");
		Assert.Equal(Texts.CloudSave_Success, Board);
		Start("android", "3");
		Program.Do("connect");
		Program.Do("load");
		Program.Do("ok");
		Assert.Equal(9, Profile.getUserDiamond());
	}

	[Theory]
	[InlineData(1, 2, false)]
	[InlineData(2, 2, true)]
	public void ConflictKeepsTheLaterSnapshotAndOnATieTheLocalOne(long localTime, long cloudTime, bool keepsLocal) {
		Start("android", "1");
		Program.Do("connect");
		GP_Snapshot local = Snapshot(localTime), cloud = Snapshot(cloudTime), kept = null;
		// The kept snapshot is captured from the save result raised after the conflict is
		// resolved. The handler is removed afterwards so the static event does not hold on to this
		// test's closure.
		Action<GP_SpanshotLoadResult> saved = delegate(GP_SpanshotLoadResult r) { kept = r.Snapshot; };
		GooglePlaySavedGamesManager.ActionGameSaveResult += saved;
		GooglePlaySavedGamesManager.ActionConflict(new GP_SnapshotConflict { Snapshot = local, ConflictingSnapshot = cloud });
		GooglePlaySavedGamesManager.ActionGameSaveResult -= saved;
		Assert.Same(keepsLocal ? local : cloud, kept);
	}

	static GP_Snapshot Snapshot(long time) {
		return new GP_Snapshot { bytes = new byte[0], meta = new GP_SnapshotMeta { Title = "MyGameprofile_BillionHunter", Description = "", LastModifiedTimestamp = time } };
	}

	[Fact]
	public void WithoutSignInUploadAndLoadFailAfterEightSeconds() {
		Start("android", "1");
		Program.Do("upload");
		// The failure board is still absent after 7 seconds and appears once 8 seconds have passed
		// in all.
		Program.Do("wait 7");
		Assert.Null(Board);
		Program.Do("wait 1");
		Assert.Equal(Texts.CloudSave_Fail, Board);
		Program.Do("ok");
		Program.Do("upload");
		Start("android", "2");
		Program.Do("load");
		Program.Do("wait 8");
		Assert.Contains("[Android dialog] Fail: Available Game Saves Load failed", output.ToString());
		// After the failed load the loading text is hidden, and a second load on device 2 reports
		// success.
		Assert.False(Program.cloudSave.loadingText.gameObject.activeSelf);
		Program.Do("load");
		Assert.Equal(Texts.CloudSave_LoadSuccess, Board);
	}

	[Fact]
	public void OfflineSignInFailsAndICloudRefusesTheUpload() {
		// With the online folder gone, the Android sign-in ends on the board that asks the player
		// to connect, and the iCloud upload logs a login failure.
		Directory.Delete(Online);
		Start("android", "1");
		Program.Do("connect");
		Assert.Equal(Texts.CloudSave_ConnectToGooglePlayService, Board);
		Start("ios", "1");
		Program.Do("upload");
		Assert.Contains("[iOS dialog] iCloud: Login iCloud failed.", output.ToString());
	}

	[Fact]
	public void IOSBackupWritesTheProfileToICloud() {
		Backup("ios", 7);
		Assert.Contains("[iOS dialog] " + Texts.CloudSave_Success, output.ToString());
		Assert.True(File.Exists(Path.Combine(Online, "icloud", "MyGameprofile_BillionHunter.txt")));
	}

	[Fact]
	public void IOSRestoreAsksThenReplacesTheProfileSavesItAndQuits() {
		Backup("ios", 7);
		Start("ios", "2");
		Program.Do("load");
		// Before restoring, the board shows a summary of the saved profile, with 7 diamonds, and
		// then asks the question.
		Assert.Equal("Name : Player\nHighest mission : 1\nCoins : 0\nDiamonds : 7\n" + Texts.CloudSave_Download_Notification, Board);
		Program.Do("yes");
		Assert.True(Application.quitRequested);
		Start("ios", "2");
		Assert.Equal(7, Profile.getUserDiamond());
	}

	[Fact]
	public void IOSLoadTellsOfAMissingSaveAndNoKeepsTheLocalProfile() {
		// Device 2 has never used iCloud, so loading reports that no save file exists.
		Start("ios", "2");
		Program.Do("load");
		Assert.Contains("[iOS dialog] iCloud: There is no text file present on this device. Create a new text file.", output.ToString());
		Backup("ios", 7);
		Start("ios", "2");
		Program.Do("load");
		// Answering no closes the board without quitting and keeps the local profile, which has 0
		// diamonds.
		Program.Do("no");
		Assert.Null(Board);
		Assert.False(Application.quitRequested);
		Assert.Equal(0, Profile.getUserDiamond());
	}

	[Fact]
	public void ProfileGoesToBytesAndBackAndOtherBytesAreNoProfile() {
		Start("android", "1");
		Profile.setUserDiamond(5);
		DataObject.MiniUserProfile friend = new DataObject.MiniUserProfile();
		friend.setUserID("abc");
		Profile.getUserFriendList().Add(friend);
		DataObject.GameProfile copy = StaticDataManager.ByteArrayToGameProfile(StaticDataManager.GameProfileToByteArray());
		Assert.Equal(5, copy.getUserDiamond());
		Assert.Equal("abc", copy.getUserFriendList()[0].getUserID());
		// Both bytes that are not a profile and null give null rather than a profile.
		Assert.Null(StaticDataManager.ByteArrayToGameProfile(new byte[] { 1, 2, 3 }));
		Assert.Null(StaticDataManager.ByteArrayToGameProfile(null));
	}
}
