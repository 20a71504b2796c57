// Stands in for Unity's legacy networking (Network, NetworkView, RPC, BitStream, MasterServer), on loopback only:
// a server listens on 127.0.0.1, Connect reaches 127.0.0.1 whatever address it is given. Frames (a length, then
// kind, sender, group, flags and a body) are read on background threads and handled on the main thread in Network.Poll.
// The master server, NAT facilitator, proxy and connection tester are plain fields, never contacted.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace UnityEngine.Networking
{
	/// <summary>One TCP connection: frames are written under a lock; Read queues each frame received, then null when it closes.</summary>
	internal sealed partial class Link
	{
		internal readonly TcpClient tcp;
		internal NetworkPlayer player;
		internal bool closed, graceful;
		internal Link(TcpClient tcp = null) { this.tcp = tcp ?? new TcpClient(); }
		internal void Send(byte[] data)
		{
			lock (this) try { Stream s = tcp.GetStream(); s.Write(BitConverter.GetBytes(data.Length)); s.Write(data); } catch (Exception) { }
		}
		internal void Read(ConcurrentQueue<(Link, byte[])> inbox)
		{
			try
			{
				BinaryReader r = new BinaryReader(tcp.GetStream());
				for (int n; ;)
				{
					byte[] b = r.ReadBytes(n = r.ReadInt32());
					if (b.Length < n) break;
					inbox.Enqueue((this, b));
				}
			}
			catch (Exception) { }
			inbox.Enqueue((this, null));
		}
		internal void Close() { closed = true; tcp.Close(); }
	}
}

namespace UnityEngine
{
	using UnityEngine.Networking;

	[AttributeUsage(AttributeTargets.Method)] public sealed partial class RPC : Attribute { }
	public enum RPCMode { Server = 0, Others = 1, All = 2, OthersBuffered = 5, AllBuffered = 6 }
	public enum NetworkPeerType { Disconnected, Server, Client, Connecting }
	public enum NetworkStateSynchronization { Off, ReliableDeltaCompressed, Unreliable }
	public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
	public enum NetworkConnectionError { NoError = 0, ConnectionFailed = 15, AlreadyConnectedToAnotherServer = 16, CreateSocketOrThreadFailure = -2 }
	public enum ConnectionTesterStatus { Error = -2, Undetermined = -1, PublicIPIsConnectable = 2, PublicIPPortBlocked = 3, PublicIPNoServerStarted = 4,
		LimitedNATPunchthroughPortRestricted = 5, LimitedNATPunchthroughSymmetric = 6, NATpunchthroughFullCone = 7, NATpunchthroughAddressRestrictedCone = 8 }

	/// <summary>A peer: the server is 0, clients are numbered from 1 as they connect. Its guid is its port here.</summary>
	public partial struct NetworkPlayer
	{
		internal int id;
		public int port;
		/// <summary>
		/// Always loopback here, unlike Unity, where this is the address the peer connected from.
		/// </summary>
		public string ipAddress => "127.0.0.1";
		public string guid => port.ToString();
		public override string ToString() => id.ToString();
	}

	/// <summary>Scene views have id 0 and are matched by object name; instantiated ones get an id unique over all peers.</summary>
	public partial struct NetworkViewID
	{
		internal int id, ownerId;
		public bool isMine => ownerId == Network.player.id;
	}

	public partial struct NetworkMessageInfo
	{
		public NetworkPlayer sender;
		public NetworkView networkView;
	}

	public partial class NetworkView : Behaviour
	{
		public int group;
		public Component observed;
		public NetworkStateSynchronization stateSynchronization = NetworkStateSynchronization.ReliableDeltaCompressed;
		public NetworkViewID viewID;
		public bool isMine => viewID.isMine;

		/// <summary>Calls the [RPC] method on this view's objects on the peers the mode names (All: here too, at once); Buffered ones reach later peers as well.</summary>
		public void RPC(string name, RPCMode mode, params object[] args)
		{
			if (Network.peerType != NetworkPeerType.Server && Network.peerType != NetworkPeerType.Client)
			{
				Debug.LogError("Can't send RPC function " + name + " since no connection was started");
				return;
			}
			int flags = mode == RPCMode.Server ? Network.ToServer : mode >= RPCMode.OthersBuffered ? Network.Buffered : 0;
			Network.Send(Network.Message('R', group, flags, w =>
			{
				Network.Write(w, this);
				w.Write(name);
				w.Write(args.Length);
				foreach (object a in args) Network.Write(w, a);
			}));
			if (mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && Network.isServer)) Network.Call(this, name, args, Network.player);
		}
	}

	/// <summary>The state of one observed component, written by its owner and read on the other peers.</summary>
	public partial class BitStream
	{
		internal BinaryWriter writer;
		internal BinaryReader reader;
		public bool isWriting => writer != null;
		public bool isReading => reader != null;
		public void Serialize(ref bool v) { if (isWriting) writer.Write(v); else v = reader.ReadBoolean(); }
		public void Serialize(ref int v) { if (isWriting) writer.Write(v); else v = reader.ReadInt32(); }
		public void Serialize(ref float v) { if (isWriting) writer.Write(v); else v = reader.ReadSingle(); }
		public void Serialize(ref Vector3 v) { Serialize(ref v.x); Serialize(ref v.y); Serialize(ref v.z); }
		public void Serialize(ref Quaternion q) { Serialize(ref q.x); Serialize(ref q.y); Serialize(ref q.z); Serialize(ref q.w); }
	}

	/// <summary>Plain fields: there is no master server here, so nothing is ever registered with one.</summary>
	public static partial class MasterServer
	{
		public static string ipAddress;
		public static int port;
		public static void UnregisterHost() => Debug.Log("MasterServer: no host registered at " + ipAddress + ":" + port);
	}

	public static partial class Network
	{
		public static string natFacilitatorIP, proxyIP, connectionTesterIP;
		public static int natFacilitatorPort, proxyPort, connectionTesterPort;
		public static bool useProxy, isMessageQueueRunning = true;
		public static NetworkPlayer player;
		public static NetworkPeerType peerType;
		public static bool isServer => peerType == NetworkPeerType.Server;
		public static bool isClient => peerType == NetworkPeerType.Client;
		public static NetworkPlayer[] connections => isServer ? clients.Select(c => c.player).ToArray() : isClient ? new[] { server.player } : new NetworkPlayer[0];

		internal const int ToServer = 1, Buffered = 2;
		static readonly ConcurrentQueue<(Link link, byte[] data)> inbox = new ConcurrentQueue<(Link, byte[])>();
		static readonly List<Link> clients = new List<Link>();
		static readonly List<(int sender, int group, byte[] data)> buffer = new List<(int, int, byte[])>();
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly HashSet<int> muted = new HashSet<int>();
		static int levelPrefix;
		static TcpListener listener;
		static Link server;
		static int maxConnections, nextPlayer, nextView;

		/// <summary>Host API: the prefab a peer's Network.Instantiate names is looked up here.</summary>
		public static void RegisterPrefab(GameObject prefab) => prefabs[prefab.name] = prefab;

		/// <summary>
		/// useNat is ignored here, unlike Unity, where it has the server use NAT punchthrough.
		/// </summary>
		public static NetworkConnectionError InitializeServer(int connections, int port, bool useNat)
		{
			if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			TcpListener l = new TcpListener(IPAddress.Loopback, port);
			try { l.Start(); } catch (SocketException) { return NetworkConnectionError.CreateSocketOrThreadFailure; }
			listener = l;
			maxConnections = connections;
			nextPlayer = 0;
			peerType = NetworkPeerType.Server;
			player = new NetworkPlayer { port = port };
			new Thread(() =>
			{
				try
				{
					for (;;)
					{
						Link link = new Link(l.AcceptTcpClient());
						inbox.Enqueue((link, new byte[0]));
						new Thread(() => link.Read(inbox)) { IsBackground = true }.Start();
					}
				}
				catch (Exception) { }
			}) { IsBackground = true }.Start();
			inbox.Enqueue((null, new byte[0]));
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(string[] ips, int port) => Connect(port);
		public static NetworkConnectionError Connect(string ip, int port) => Connect(port);
		/// <summary>
		/// The guid is read here as a port number and connected to over loopback, unlike Unity,
		/// where it names a host behind NAT and the connection goes through the facilitator.
		/// </summary>
		public static NetworkConnectionError Connect(string guid) => int.TryParse(guid, out int port) ? Connect(port) : NetworkConnectionError.ConnectionFailed;

		static NetworkConnectionError Connect(int port)
		{
			if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			peerType = NetworkPeerType.Connecting;
			Link link = server = new Link { player = new NetworkPlayer { port = port } };
			new Thread(() =>
			{
				try { link.tcp.Connect(IPAddress.Loopback, port); } catch (Exception) { inbox.Enqueue((link, null)); return; }
				link.Read(inbox);
			}) { IsBackground = true }.Start();
			return NetworkConnectionError.NoError;
		}

		public static void Disconnect()
		{
			if (peerType == NetworkPeerType.Disconnected) return;
			bool connected = peerType != NetworkPeerType.Connecting;
			byte[] bye = Message('B', 0, ToServer, null);
			foreach (Link l in clients.Append(server).Where(l => l != null)) { l.Send(bye); l.Close(); }
			Stop();
			if (connected) Raise("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
		}

		static void Stop()
		{
			listener?.Stop();
			listener = null;
			server?.Close();
			server = null;
			clients.Clear();
			buffer.Clear();
			peerType = NetworkPeerType.Disconnected;
			player = new NetworkPlayer();
		}

		/// <summary>
		/// A fixed true, unlike Unity, which checks whether the machine has a public IP address.
		/// </summary>
		public static bool HavePublicAddress() => true;
		/// <summary>
		/// A fixed result here: no test runs and forceTest is ignored, unlike Unity, which tests
		/// against the connection tester and returns Undetermined until it has a result.
		/// </summary>
		public static ConnectionTesterStatus TestConnection(bool forceTest = false) => ConnectionTesterStatus.PublicIPIsConnectable;
		/// <summary>
		/// A fixed result as well: no NAT test runs here.
		/// </summary>
		public static ConnectionTesterStatus TestConnectionNAT() => ConnectionTesterStatus.PublicIPIsConnectable;
		/// <summary>
		/// The prefix is only stored here; frames carry no prefix and none is dropped for it,
		/// unlike Unity, which uses it to discard messages from an earlier level.
		/// </summary>
		public static void SetLevelPrefix(int prefix) => levelPrefix = prefix;
		public static void SetSendingEnabled(int group, bool enabled) { if (enabled) muted.Remove(group); else muted.Add(group); }
		public static void RemoveRPCs(NetworkPlayer player, int group) => buffer.RemoveAll(b => b.sender == player.id && b.group == group);

		/// <summary>Destroys the objects the player network-instantiated, here and on the other peers.</summary>
		public static void DestroyPlayerObjects(NetworkPlayer player)
		{
			Send(Message('D', 0, 0, w => w.Write(player.id)));
			DestroyObjects(player.id);
		}

		static void DestroyObjects(int owner)
		{
			foreach (NetworkView v in Engine.All<NetworkView>().Where(v => v.viewID.id != 0 && v.viewID.ownerId == owner).ToList()) Object.Destroy(v.gameObject);
		}

		/// <summary>Instantiates here at once (also when not connected), then on every peer by prefab name; buffered for later peers.</summary>
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			Object copy = Object.Instantiate(prefab, position, rotation);
			int[] ids = Root(copy).GetComponentsInChildren<NetworkView>(true).Select(v => (player.id + 1) * 100000 + ++nextView).ToArray();
			if (isServer || isClient)
				Send(Message('I', group, Buffered, w =>
				{
					w.Write(prefab.name);
					Write(w, position);
					Write(w, rotation);
					w.Write(ids.Length);
					foreach (int id in ids) w.Write(id);
				}));
			return Spawned(copy, ids, player);
		}

		static GameObject Root(Object o) => o is Component c ? c.gameObject : (GameObject)o;

		static Object Spawned(Object copy, int[] ids, NetworkPlayer owner)
		{
			NetworkView[] views = Root(copy).GetComponentsInChildren<NetworkView>(true);
			for (int i = 0; i < views.Length && i < ids.Length; i++) views[i].viewID = new NetworkViewID { id = ids[i], ownerId = owner.id };
			Root(copy).SendMessage("OnNetworkInstantiate", new NetworkMessageInfo { sender = owner, networkView = views.FirstOrDefault() }, SendMessageOptions.DontRequireReceiver);
			return copy;
		}

		/// <summary>Each frame: handles what arrived (until a handler stops the message queue), then every fourth frame (15 a second at 60) sends the owned views' state.</summary>
		internal static void Poll()
		{
			while (isMessageQueueRunning && inbox.TryDequeue(out var m))
			{
				if (m.link == null) { if (isServer) Raise("OnServerInitialized", player); }
				else if (m.link.closed) { }
				else if (m.data == null) Lost(m.link);
				else if (m.data.Length == 0) Accepted(m.link);
				else Handle(m.link, m.data);
			}
			if ((isClient || clients.Count > 0) && Time.frameCount % 4 == 0)
			{
				foreach (NetworkView v in Engine.All<NetworkView>().Where(v => v.isMine && v.observed && v.stateSynchronization != NetworkStateSynchronization.Off).ToList())
				{
					MemoryStream state = new MemoryStream();
					Serialize(v, new BitStream { writer = new BinaryWriter(state) }, player);
					Send(Message('S', v.group, 0, w => { Write(w, v); w.Write((int)state.Length); w.Write(state.ToArray()); }));
				}
			}
		}

		static void Accepted(Link link)
		{
			if (!isServer || clients.Count >= maxConnections) { link.Close(); return; }
			link.player = new NetworkPlayer { id = ++nextPlayer, port = ((IPEndPoint)link.tcp.Client.RemoteEndPoint).Port };
			clients.Add(link);
			link.Send(Message('W', 0, 0, w => w.Write(link.player.id)));
			foreach (var b in buffer) link.Send(b.data);
			Raise("OnPlayerConnected", link.player);
		}

		static void Lost(Link link)
		{
			link.Close();
			if (isServer) { clients.Remove(link); Raise("OnPlayerDisconnected", link.player); return; }
			bool connecting = peerType == NetworkPeerType.Connecting;
			Stop();
			if (connecting) Raise("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
			else Raise("OnDisconnectedFromServer", link.graceful ? NetworkDisconnection.Disconnected : NetworkDisconnection.LostConnection);
		}

		/// <summary>One frame from a peer: the server passes it on to the other clients (and keeps it if buffered), then it takes effect here.</summary>
		static void Handle(Link link, byte[] data)
		{
			BinaryReader r = new BinaryReader(new MemoryStream(data));
			char kind = (char)r.ReadByte();
			int sender = r.ReadInt32(), group = r.ReadInt32(), flags = r.ReadByte();
			NetworkPlayer from = sender == link.player.id ? link.player : new NetworkPlayer { id = sender };
			if (isServer && (flags & ToServer) == 0)
			{
				foreach (Link c in clients.Where(c => c != link)) c.Send(data);
				if ((flags & Buffered) != 0) buffer.Add((sender, group, data));
			}
			switch (kind)
			{
				case 'W':
					peerType = NetworkPeerType.Client;
					player = new NetworkPlayer { id = r.ReadInt32(), port = ((IPEndPoint)link.tcp.Client.LocalEndPoint).Port };
					Raise("OnConnectedToServer", null);
					break;
				case 'B': link.graceful = true; break;
				case 'D': DestroyObjects(r.ReadInt32()); break;
				case 'R':
				{
					NetworkView v = ReadView(r);
					string name = r.ReadString();
					object[] args = new object[r.ReadInt32()];
					for (int i = 0; i < args.Length; i++) args[i] = ReadValue(r);
					if (v) Call(v, name, args, from);
					else Debug.LogError("RPC " + name + ": no NetworkView here matches the sender's");
					break;
				}
				case 'I':
				{
					string name = r.ReadString();
					Vector3 position = (Vector3)ReadValue(r);
					Quaternion rotation = (Quaternion)ReadValue(r);
					int[] ids = new int[r.ReadInt32()];
					for (int i = 0; i < ids.Length; i++) ids[i] = r.ReadInt32();
					if (prefabs.TryGetValue(name, out GameObject prefab)) Spawned(Object.Instantiate(prefab, position, rotation), ids, from);
					else Debug.LogError("Network.Instantiate: no prefab registered as " + name);
					break;
				}
				case 'S':
				{
					NetworkView v = ReadView(r);
					byte[] state = r.ReadBytes(r.ReadInt32());
					if (v && v.observed) Serialize(v, new BitStream { reader = new BinaryReader(new MemoryStream(state)) }, from);
					break;
				}
			}
		}

		internal static byte[] Message(char kind, int group, int flags, Action<BinaryWriter> body)
		{
			MemoryStream m = new MemoryStream();
			BinaryWriter w = new BinaryWriter(m);
			w.Write((byte)kind);
			w.Write(player.id);
			w.Write(group);
			w.Write((byte)flags);
			body?.Invoke(w);
			return m.ToArray();
		}

		/// <summary>Sends to the server (a client) or to every client (the server, which also keeps buffered frames), unless the group's sending is off.</summary>
		internal static void Send(byte[] data)
		{
			int group = BitConverter.ToInt32(data, 5), flags = data[9];
			if (muted.Contains(group)) return;
			if (isClient) server.Send(data);
			if (!isServer) return;
			if ((flags & Buffered) != 0) buffer.Add((player.id, group, data));
			if ((flags & ToServer) == 0) foreach (Link c in clients) c.Send(data);
		}

		static void Raise(string message, object arg)
		{
			foreach (MonoBehaviour mb in Engine.All<MonoBehaviour>().ToList()) Engine.Call(mb, message, arg, arg != null);
		}

		/// <summary>Calls the method on every component of the view's object that marks it [RPC]; an IEnumerator one runs as a coroutine.</summary>
		internal static void Call(NetworkView view, string name, object[] args, NetworkPlayer sender)
		{
			bool found = false;
			foreach (MonoBehaviour mb in view.GetComponents<MonoBehaviour>())
			{
				MethodInfo m = mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(x => x.Name == name && x.IsDefined(typeof(RPC), true));
				if (m == null) continue;
				found = true;
				object[] a = m.GetParameters().Length > args.Length ? args.Append(new NetworkMessageInfo { sender = sender, networkView = view }).ToArray() : args;
				try { if (m.Invoke(mb, a) is IEnumerator e) mb.StartCoroutine(e); }
				catch (Exception ex) { Debug.LogError("RPC " + name + ": " + ((ex as TargetInvocationException)?.InnerException ?? ex)); }
			}
			if (!found) Debug.LogError("RPC " + name + " is not an [RPC] method of any script on " + view.name);
		}

		static void Serialize(NetworkView v, BitStream stream, NetworkPlayer sender)
		{
			MethodInfo m = v.observed.GetType().GetMethod("OnSerializeNetworkView", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			m?.Invoke(v.observed, new object[] { stream, new NetworkMessageInfo { sender = sender, networkView = v } });
		}

		internal static void Write(BinaryWriter w, NetworkView v) { w.Write(v.viewID.id); w.Write(v.gameObject.name); }

		static NetworkView ReadView(BinaryReader r)
		{
			int id = r.ReadInt32();
			string name = r.ReadString();
			return Engine.All<NetworkView>().FirstOrDefault(v => v.viewID.id == id && (id != 0 || v.gameObject.name == name));
		}

		internal static void Write(BinaryWriter w, object a)
		{
			switch (a)
			{
				case int i: w.Write('i'); w.Write(i); break;
				case float f: w.Write('f'); w.Write(f); break;
				case bool b: w.Write('b'); w.Write(b); break;
				case string s: w.Write('s'); w.Write(s); break;
				case Vector3 v: w.Write('v'); w.Write(v.x); w.Write(v.y); w.Write(v.z); break;
				case Quaternion q: w.Write('q'); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); break;
				// Only these six types travel here; a NetworkPlayer or NetworkViewID argument,
				// which Unity's RPCs can carry, throws here instead.
				default: throw new ArgumentException("an RPC cannot carry " + a?.GetType());
			}
		}

		static object ReadValue(BinaryReader r)
		{
			switch (r.ReadChar())
			{
				case 'i': return r.ReadInt32();
				case 'f': return r.ReadSingle();
				case 'b': return r.ReadBoolean();
				case 's': return r.ReadString();
				case 'v': return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
				default: return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
			}
		}
	}
}
