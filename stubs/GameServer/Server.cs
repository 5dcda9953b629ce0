// Stand-in for the game's server: listener, sessions, command dispatch and the saved state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// The game server stand-in.
    ///
    /// Protocol: GAPacket in the game assembly (ECDH P-256 key agreement, then AES-GCM frames of a
    /// type byte and the JSON of { "type": class name, fields... }). Clients send C* commands, the
    /// server answers with S* messages (Session.Send).
    ///
    /// Adding handlers: write a partial file stubs/GameServer/Server.Area.cs with
    ///     public partial class Server { void Handle(Session s, CSomething cmd) { ... } }
    /// Every method named Handle with the parameters (Session, C*) in any partial file is found by
    /// reflection at start; a command with no handler is logged and ignored. Handlers run one at a
    /// time under the server's lock (Sync), so they can read and change Accounts freely; call
    /// Save() after a change (it is also called after each handled command). A handler may send to
    /// other sessions with SendTo(account_id, message) or FindSession(account_id).
    /// Hooks, also found by reflection: every method whose name starts with "OnSessionClosed" and
    /// takes (Session) runs under the lock when a logged-in session ends (e.g.
    /// OnSessionClosedSocial, OnSessionClosedBattle); every method whose name starts with
    /// "OnLoggedIn" and takes (Session) runs after a login or registration has sent its data.
    ///
    /// Rules: type 255 is accepted only for CRegister, CLogin and CLoginWithGoogle; other commands
    /// must come with GAPacket.Type.COMMAND_TYPE from a logged-in session; anything else is ignored.
    /// A frame that fails decryption closes the session.
    ///
    /// Helpers for other handlers: FindAccount, SendBalance, SendLoot, SendUserShip,
    /// AddExperience (levels and their rewards), SetAchievementProgress / AddAchievementProgress,
    /// RankedAccounts, FindSquad / BroadcastSquadMember (Server.Social.cs); tables in Catalogue.
    ///
    /// State: one JSON file (state.json) in the data folder, loaded in the constructor and written
    /// after every change. Other developers add fields in their own partial class Account files.
    /// </summary>
    public partial class Server
    {
        public const string StateFileName = "state.json";
        public const int FirstAccountId = 1000;

        /// <summary>
        /// Oldest client version accepted (NetworkManager.CLIENT_VERSION is what clients send).
        /// </summary>
        public int MinClientVersion = 1;

        public readonly object Sync = new object();

        private readonly string DataDir;
        private readonly int RequestedPort;
        private TcpListener Listener;
        private Thread AcceptThread;
        private volatile bool IsRunning = false;

        private readonly List<Session> Sessions = new List<Session>();
        private readonly Dictionary<System.Type, MethodInfo> Handlers = new Dictionary<System.Type, MethodInfo>();

        public ServerState State = new ServerState();
        private readonly List<MethodInfo> SessionClosedHooks = new List<MethodInfo>();
        private readonly List<MethodInfo> LoggedInHooks = new List<MethodInfo>();

        public Server(int port, string dataDir)
        {
            RequestedPort = port;
            DataDir = dataDir;
            Directory.CreateDirectory(DataDir);
            FindHandlers();
            Load();
        }

        /// <summary>
        /// The port listened on (the chosen one when the constructor got 0); valid after Start.
        /// </summary>
        public int Port { get; private set; }

        public void Start()
        {
            Listener = new TcpListener(IPAddress.Loopback, RequestedPort);
            Listener.Start();
            Port = ((IPEndPoint)Listener.LocalEndpoint).Port;
            IsRunning = true;
            AcceptThread = new Thread(AcceptLoop);
            AcceptThread.IsBackground = true;
            AcceptThread.Name = "GameServer.Accept";
            AcceptThread.Start();
        }

        public void Stop()
        {
            IsRunning = false;
            try
            {
                if (Listener != null)
                {
                    Listener.Stop();
                }
            }
            catch (Exception)
            {
            }
            List<Session> sessions;
            lock (Sync)
            {
                sessions = new List<Session>(Sessions);
            }
            foreach (Session session in sessions)
            {
                session.Close();
            }
            lock (Sync)
            {
                Save();
            }
        }

        private void AcceptLoop()
        {
            while (IsRunning)
            {
                TcpClient client;
                try
                {
                    client = Listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    break;
                }
                client.NoDelay = true;
                Session session = new Session(this, client);
                lock (Sync)
                {
                    Sessions.Add(session);
                }
                Thread thread = new Thread(session.Run);
                thread.IsBackground = true;
                thread.Name = "GameServer.Session";
                thread.Start();
            }
        }

        //==============================
        // Dispatch
        //==============================

        private void FindHandlers()
        {
            foreach (MethodInfo method in typeof(Server).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                ParameterInfo[] parameters = method.GetParameters();
                if (parameters.Length == 1 && parameters[0].ParameterType == typeof(Session))
                {
                    if (method.Name.StartsWith("OnSessionClosed", StringComparison.Ordinal))
                    {
                        SessionClosedHooks.Add(method);
                    }
                    else if (method.Name.StartsWith("OnLoggedIn", StringComparison.Ordinal))
                    {
                        LoggedInHooks.Add(method);
                    }
                }
                if (method.Name == "Handle" && parameters.Length == 2 && parameters[0].ParameterType == typeof(Session))
                {
                    Handlers[parameters[1].ParameterType] = method;
                }
            }
        }

        private static bool IsLoginCommand(object command)
        {
            return command is CRegister || command is CLogin || command is CLoginWithGoogle;
        }

        /// <summary>
        /// Called by a session's thread for each decrypted command.
        /// </summary>
        internal void Dispatch(Session session, object command, byte type)
        {
            bool is_login = IsLoginCommand(command);
            if (type == GAPacket.Type.LOGIN_TYPE)
            {
                if (!is_login)
                {
                    Log("refused " + command.GetType().Name + " sent as 255");
                    return;
                }
            }
            else if (type == GAPacket.Type.COMMAND_TYPE)
            {
                if (is_login || session.AccountId == 0)
                {
                    Log("refused " + command.GetType().Name + " from a session not logged in");
                    return;
                }
            }
            else
            {
                Log("refused message type " + type);
                return;
            }

            MethodInfo handler;
            if (!Handlers.TryGetValue(command.GetType(), out handler))
            {
                Log("no handler for " + command.GetType().Name);
                return;
            }
            lock (Sync)
            {
                try
                {
                    handler.Invoke(this, new object[] { session, command });
                }
                catch (TargetInvocationException ex)
                {
                    Log("handler " + command.GetType().Name + " failed: " + (ex.InnerException != null ? ex.InnerException : ex));
                }
                Save();
            }
        }

        internal void SessionClosed(Session session)
        {
            lock (Sync)
            {
                Sessions.Remove(session);
                if (session.AccountId != 0)
                {
                    RunHooks(SessionClosedHooks, session);
                    // A stopped server has saved already (its folder may be gone).
                    if (IsRunning)
                    {
                        Save();
                    }
                }
            }
        }

        private void RunHooks(List<MethodInfo> hooks, Session session)
        {
            foreach (MethodInfo hook in hooks)
            {
                try
                {
                    hook.Invoke(this, new object[] { session });
                }
                catch (TargetInvocationException ex)
                {
                    Log(hook.Name + " failed: " + (ex.InnerException != null ? ex.InnerException : ex));
                }
            }
        }

        internal void RunLoggedInHooks(Session session)
        {
            RunHooks(LoggedInHooks, session);
        }

        /// <summary>
        /// The logged-in session of an account, or null when it is offline.
        /// </summary>
        public Session FindSession(int account_id)
        {
            lock (Sync)
            {
                foreach (Session session in Sessions)
                {
                    if (session.AccountId == account_id && !session.IsClosed)
                    {
                        return session;
                    }
                }
                return null;
            }
        }

        public bool IsOnline(int account_id)
        {
            return FindSession(account_id) != null;
        }

        /// <summary>
        /// Sends to the account's session when it is online; returns whether it was.
        /// </summary>
        public bool SendTo(int account_id, object message)
        {
            Session session = FindSession(account_id);
            if (session == null)
            {
                return false;
            }
            session.Send(message);
            return true;
        }

        public static void Log(string text)
        {
            Console.WriteLine("[server] " + text);
        }

        //==============================
        // State
        //==============================

        public Account FindAccount(int id)
        {
            Account account;
            State.Accounts.TryGetValue(id, out account);
            return account;
        }

        public Account FindAccountByName(string name)
        {
            foreach (Account account in State.Accounts.Values)
            {
                if (string.Equals(account.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return account;
                }
            }
            return null;
        }

        private string StatePath()
        {
            return Path.Combine(DataDir, StateFileName);
        }

        private void Load()
        {
            string path = StatePath();
            if (!File.Exists(path))
            {
                return;
            }
            ServerState state = JsonSerializer.Deserialize<ServerState>(File.ReadAllText(path), GAPacket.JsonOptions);
            if (state != null)
            {
                State = state;
            }
        }

        /// <summary>
        /// Writes the whole state (to a temporary file first, then moved over the old one).
        /// </summary>
        public void Save()
        {
            lock (Sync)
            {
                string path = StatePath();
                string temp = path + ".tmp";
                File.WriteAllText(temp, JsonSerializer.Serialize(State, new JsonSerializerOptions { IncludeFields = true, WriteIndented = true }));
                File.Move(temp, path, true);
            }
        }

        public static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
    }

    /// <summary>
    /// Everything the server keeps: accounts by id and the next id to give.
    /// </summary>
    public class ServerState
    {
        public int NextId = Server.FirstAccountId;
        public Dictionary<int, Account> Accounts = new Dictionary<int, Account>();
    }
}
