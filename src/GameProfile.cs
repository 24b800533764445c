/*
 * Keeps the player's name, mission, coins, diamonds, level and friend list, and turns them into
 * bytes and back. Write and Read must keep the same field order. Read starts from a new profile
 * and overwrites each field in turn.
 */
using System.Collections.Generic;
using System.IO;

namespace DataObject {
	/// <summary>
	/// The player's profile; a new one has the starting values.
	/// </summary>
	public class GameProfile {
		private string userDisplayName = "Player";
		private int userCurrentMissionId = 1;
		private int userCoins = 0;
		private int userDiamond = 0;
		private int userLv = 1;
		private List<MiniUserProfile> userFriendList = new List<MiniUserProfile>();

		public string getUserDisplayName() { return userDisplayName; }
		public int getUserCurrentMissionId() { return userCurrentMissionId; }
		public int getUserCoins() { return userCoins; }
		public int getUserDiamond() { return userDiamond; }
		public int getUserLv() { return userLv; }
		/// <summary>
		/// The list itself is returned, not a copy, so changes made by callers are in the profile.
		/// </summary>
		public List<MiniUserProfile> getUserFriendList() { return userFriendList; }

		public void setUserDiamond(int diamond) { userDiamond = diamond; }

		public void Write(BinaryWriter writer) {
			writer.Write(userDisplayName);
			writer.Write(userCurrentMissionId);
			writer.Write(userCoins);
			writer.Write(userDiamond);
			writer.Write(userLv);
			// The friend count goes before the pairs of id and name, because Read uses it to know
			// how many pairs follow. Two friends write 2 and then four strings.
			writer.Write(userFriendList.Count);
			foreach(MiniUserProfile friend in userFriendList) {
				writer.Write(friend.getUserID());
				writer.Write(friend.getUserName());
			}
		}

		public static GameProfile Read(BinaryReader reader) {
			GameProfile profile = new GameProfile();
			profile.userDisplayName = reader.ReadString();
			profile.userCurrentMissionId = reader.ReadInt32();
			profile.userCoins = reader.ReadInt32();
			profile.userDiamond = reader.ReadInt32();
			profile.userLv = reader.ReadInt32();
			// A count of zero or below reads no friends. Data cut short makes the reader throw,
			// and ByteArrayToGameProfile catches that.
			for(int count = reader.ReadInt32(); count > 0; count--) {
				MiniUserProfile friend = new MiniUserProfile();
				friend.setUserID(reader.ReadString());
				friend.setUserName(reader.ReadString());
				profile.userFriendList.Add(friend);
			}
			return profile;
		}
	}
}
