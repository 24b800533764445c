/*
 * Loads the profile from PlayerPrefs on the first getInstance and keeps it in memory. It turns the
 * current profile into bytes and back, with a header string before the profile fields.
 */
using UnityEngine;
using System;
using System.IO;

/// <summary>
/// Holds the current profile: the one saved on the device, else a new one.
/// </summary>
public class StaticDataManager {
	private const string ProfileHeader = "GameProfile";

	private static StaticDataManager instance;

	private DataObject.GameProfile gameProfile;

	public static StaticDataManager getInstance() {
		if(instance == null) {
			instance = new StaticDataManager();
			byte[] saved = Convert.FromBase64String(PlayerPrefs.GetString(AssemblyCSharp.SaveDataManager.GameProfileKey));
			// Bytes with another header, bytes cut short or bytes that cannot be read give null,
			// and then a profile with the starting values.
			instance.gameProfile = ByteArrayToGameProfile(saved) ?? new DataObject.GameProfile();
		}
		return instance;
	}

	public DataObject.GameProfile GetGameProfile() {
		return gameProfile;
	}

	public void UpdateGameProfile(DataObject.GameProfile profile) {
		gameProfile = profile;
	}

	public static byte[] GameProfileToByteArray() {
		MemoryStream stream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(stream);
		writer.Write(ProfileHeader);
		// This goes through getInstance, so serializing before anything else first loads the
		// profile from the device.
		getInstance().GetGameProfile().Write(writer);
		writer.Flush();
		return stream.ToArray();
	}

	/// <summary>
	/// Null for bytes that are no profile.
	/// </summary>
	public static DataObject.GameProfile ByteArrayToGameProfile(byte[] bytes) {
		try {
			BinaryReader reader = new BinaryReader(new MemoryStream(bytes));
			// The header is checked first. Bytes that start with another string give null without
			// reading on.
			return reader.ReadString() == ProfileHeader ? DataObject.GameProfile.Read(reader) : null;
		} catch(Exception) {
			return null;
		}
	}
}
