// Stand-in for Unity's legacy networking and its master server. The master server's host list is
// the online folder's hosts/: one entry a hosting game. This game is the only peer in its room.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine {
	public enum NetworkConnectionError { NoError, ConnectionFailed }

	public enum MasterServerEvent { RegistrationSucceeded, HostListReceived }

	public enum RPCMode { All }

	public class NetworkPlayer {}

	public class HostData {
		public string gameName;
		internal string entry;
	}

	public class NetworkView : Component {
		/// <summary>
		/// The mode is ignored and the call only reaches the scripts on this object in this game,
		/// whereas Unity also sends it to connected peers.
		/// </summary>
		public void RPC(string name, RPCMode mode, params object[] args) {
			foreach(MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToArray()) {
				EngineHost.Send(behaviour, name, args);
			}
		}
	}

	public static class Network {
		static bool server;

		public static bool HavePublicAddress() {
			// Always false here, whereas Unity reports whether this machine has a public IP
			// address.
			return false;
		}

		/// <summary>
		/// The connection count, port and NAT flag are ignored and nothing listens, unlike Unity,
		/// which opens the server on that port.
		/// </summary>
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat) {
			server = true;
			EngineHost.Later(delegate { EngineHost.Broadcast("OnServerInitialized"); });
			return NetworkConnectionError.NoError;
		}

		// A host whose entry is gone cannot be reached; the hosting game learns of the player at its next frame.
		public static NetworkConnectionError Connect(HostData host) {
			EngineHost.Later(delegate {
				if(File.Exists(host.entry)) {
					File.WriteAllText(Path.ChangeExtension(host.entry, ".join"), string.Empty);
					EngineHost.Broadcast("OnConnectedToServer");
				} else {
					EngineHost.Broadcast("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
				}
			});
			return NetworkConnectionError.NoError;
		}

		public static void Disconnect() {
			server = false;
		}

		internal static void Poll() {
			string join = MasterServer.entry == null ? null : Path.ChangeExtension(MasterServer.entry, ".join");
			if(server && File.Exists(join)) {
				File.Delete(join);
				EngineHost.Broadcast("OnPlayerConnected", new NetworkPlayer());
			}
		}
	}

	public static class MasterServer {
		static readonly string id = Guid.NewGuid().ToString("N");
		internal static string entry;
		static HostData[] hosts = new HostData[0];

		public static void RegisterHost(string gameTypeName, string gameName) {
			string folder = EngineHost.Online("hosts");
			if(folder == null) {
				Unreachable();
				return;
			}
			entry = Path.Combine(folder, id + ".host");
			File.WriteAllLines(entry, new string[] { gameTypeName, gameName });
			EngineHost.Later(delegate { EngineHost.Broadcast("OnMasterServerEvent", MasterServerEvent.RegistrationSucceeded); });
		}

		public static void UnregisterHost() {
			if(entry != null) {
				File.Delete(entry);
				entry = null;
			}
		}

		public static void RequestHostList(string gameTypeName) {
			string folder = EngineHost.Online("hosts");
			if(folder == null) {
				Unreachable();
				return;
			}
			hosts = Directory.GetFiles(folder, "*.host").Select(f => new { f, lines = File.ReadAllLines(f) })
				.Where(h => h.lines[0] == gameTypeName).Select(h => new HostData { gameName = h.lines[1], entry = h.f }).ToArray();
			EngineHost.Later(delegate { EngineHost.Broadcast("OnMasterServerEvent", MasterServerEvent.HostListReceived); });
		}

		public static HostData[] PollHostList() {
			return hosts;
		}

		public static void ClearHostList() {
			hosts = new HostData[0];
		}

		static void Unreachable() {
			EngineHost.Later(delegate { EngineHost.Broadcast("OnFailedToConnectToMasterServer", NetworkConnectionError.ConnectionFailed); });
		}
	}
}
