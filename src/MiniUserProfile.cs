namespace DataObject {
	/// <summary>
	/// A friend in the player's friend list.
	/// </summary>
	public class MiniUserProfile {
		private string userID = string.Empty;
		private string userName = string.Empty;

		public string getUserID() { return userID; }
		public string getUserName() { return userName; }

		public void setUserID(string id) { userID = id; }
		public void setUserName(string name) { userName = name; }
	}
}
