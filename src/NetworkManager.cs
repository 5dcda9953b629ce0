/*
 * Keeps one encrypted TCP connection per instance, and all of its state is shared between the
 * receive thread and the callers of Send. SendLock guards the socket, the cipher, the flags and
 * the queue of early commands. Send seals and writes the frame under that lock, or queues it while
 * the connection is not yet encrypted. Run does the handshake, raises OnConnectionEncrypted,
 * flushes the queue and then loops over incoming frames until they end or fail. ConnectionLost
 * closes the socket and reports the loss once, and Stop turns the report off for good.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;

/// <summary>
/// The client's connection to the game server. InitSecureConnection connects on a background
/// thread to GAME_SERVER ("host:port", default 127.0.0.1:7777), agrees a key (GAPacket.Handshake)
/// and raises OnConnectionEncrypted; nothing is sent before that. The same thread then reads the
/// server's frames and runs each S* message's Execute. A lost connection shows the reconnect box,
/// except after Stop.
/// </summary>
public class NetworkManager
{
    /// <summary>
    /// The type byte that Send passes on to GAPacket.Pack.
    /// </summary>
    public enum ConnectionType : byte
    {
        Control = 3,
        Login = 255
    }

    /// <summary>
    /// Version sent with registration and login; the server refuses versions below its minimum.
    /// </summary>
    public const int CLIENT_VERSION = 1;

    public delegate void ConnectionEncrypted();
    public event ConnectionEncrypted OnConnectionEncrypted;

    private static NetworkManager Instance = null;
    private static readonly object InstanceLock = new object();

    /// <summary>
    /// Guards Client, Stream, Cipher, IsEncrypted, IsLostReported and PendingSends, and makes each
    /// frame's sealing and writing one step, so frames from different threads are written whole and
    /// in sealing order.
    /// </summary>
    private readonly object SendLock = new object();
    private TcpClient Client = null;
    private NetworkStream Stream = null;
    private GAPacket.Cipher Cipher = null;
    private Thread ReceiveThread = null;
    /// <summary>
    /// The receive loop reads IsStopped without taking the lock.
    /// </summary>
    private volatile bool IsStopped = false;
    private volatile bool IsEncrypted = false;
    /// <summary>
    /// Never reset once set, so after a loss this instance drops commands instead of queueing them.
    /// </summary>
    private bool IsLostReported = false;
    private readonly List<byte[]> PendingSends = new List<byte[]>();

    /// <summary>
    /// The current instance; a new one is made on the first call and after Stop.
    /// </summary>
    public static NetworkManager GetInstance()
    {
        lock (InstanceLock)
        {
            if (Instance == null)
            {
                Instance = new NetworkManager();
            }
            return Instance;
        }
    }

    public static void ParseAddress(string setting, out string host, out int port)
    {
        host = "127.0.0.1";
        port = 7777;
        if (string.IsNullOrEmpty(setting))
        {
            return;
        }
        int colon = setting.LastIndexOf(':');
        if (colon < 0)
        {
            host = setting;
            return;
        }
        // A colon at index 0 leaves the default host.
        if (colon > 0)
        {
            host = setting.Substring(0, colon);
        }
        int parsed;
        if (int.TryParse(setting.Substring(colon + 1), out parsed))
        {
            port = parsed;
        }
    }

    public void InitSecureConnection()
    {
        // A second call on the same instance returns at once, even after the connection is lost;
        // only a new instance, made after Stop, connects again.
        if (ReceiveThread != null)
        {
            return;
        }
        ReceiveThread = new Thread(Run);
        ReceiveThread.IsBackground = true;
        ReceiveThread.Name = "NetworkManager";
        ReceiveThread.Start();
    }

    private void Run()
    {
        string host;
        int port;
        ParseAddress(Environment.GetEnvironmentVariable("GAME_SERVER"), out host, out port);
        try
        {
            TcpClient client = new TcpClient();
            client.NoDelay = true;
            client.Connect(host, port);
            lock (SendLock)
            {
                // Stop may have run while Connect blocked; the new socket is then closed instead
                // of kept.
                if (IsStopped)
                {
                    client.Close();
                    return;
                }
                Client = client;
                Stream = client.GetStream();
            }
            // The handshake runs outside the lock, so a Send during it finds IsEncrypted false and
            // queues its command.
            GAPacket.Cipher cipher = GAPacket.Handshake(Stream, false);
            lock (SendLock)
            {
                Cipher = cipher;
                IsEncrypted = true;
            }
            Debug.Log("NetworkManager: connection encrypted " + host + ":" + port);
            // IsEncrypted is already true here, so a handler that sends goes straight out, ahead
            // of the queued commands flushed next.
            if (OnConnectionEncrypted != null)
            {
                OnConnectionEncrypted();
            }
            FlushPending();

            while (!IsStopped)
            {
                byte[] frame = GAPacket.ReadFrame(Stream);
                if (frame == null)
                {
                    break;
                }
                // A frame that fails the tag throws here and drops the connection.
                byte[] plain = Cipher.Open(frame);
                byte type;
                object message = GAPacket.Unpack(plain, "S", out type);
                // A message Unpack does not know is skipped, and the loop reads on.
                if (message == null)
                {
                    Debug.LogWarning("NetworkManager: unknown server message");
                    continue;
                }
                Execute(message);
            }
        }
        catch (Exception ex)
        {
            if (!IsStopped)
            {
                Debug.Log("NetworkManager: connection error " + ex.GetType().Name + ": " + ex.Message);
            }
        }
        // Reached when the stream ends, after a read or decrypt error, and after Stop closes the
        // socket.
        ConnectionLost();
    }

    /// <summary>
    /// Runs on the receive thread. An exception inside a handler is logged and does not end the
    /// read loop.
    /// </summary>
    private static void Execute(object message)
    {
        MethodInfo execute = message.GetType().GetMethod("Execute", BindingFlags.Public | BindingFlags.Instance, null, System.Type.EmptyTypes, null);
        if (execute == null)
        {
            Debug.LogWarning("NetworkManager: " + message.GetType().Name + " has no Execute");
            return;
        }
        try
        {
            execute.Invoke(message, null);
        }
        catch (TargetInvocationException ex)
        {
            Debug.LogException(ex.InnerException != null ? ex.InnerException : ex);
        }
    }

    private void ConnectionLost()
    {
        bool report;
        lock (SendLock)
        {
            IsEncrypted = false;
            // Reports at most once per instance and never after Stop.
            report = !IsStopped && !IsLostReported;
            IsLostReported = true;
            CloseStream();
        }
        if (report)
        {
            Debug.Log("NetworkManager: connection lost");
            UserManager user_manager = UserManager.GetInstance();
            if (user_manager != null)
            {
                user_manager.ShowReconnectMb();
            }
        }
    }

    /// <summary>
    /// type: 255 for registration and login, ConnectionType.Control for the rest. A command sent
    /// before the connection is encrypted waits until it is.
    /// </summary>
    public void Send(object command, byte type)
    {
        if (command == null)
        {
            return;
        }
        // Packing runs outside the lock; only sealing and writing need it.
        byte[] plain = GAPacket.Pack(command, type);
        bool failed = false;
        lock (SendLock)
        {
            if (IsStopped)
            {
                return;
            }
            if (!IsEncrypted)
            {
                if (!IsLostReported)
                {
                    PendingSends.Add(plain);
                }
                return;
            }
            try
            {
                GAPacket.WriteFrame(Stream, Cipher.Seal(plain));
            }
            catch (Exception ex)
            {
                Debug.Log("NetworkManager: send failed " + ex.Message);
                failed = true;
                CloseStream();
            }
        }
        if (failed)
        {
            // The receive thread ends on the closed stream and reports the loss.
            return;
        }
    }

    /// <summary>
    /// Copies and clears the queue under the lock. If one write fails, the socket is closed and the
    /// rest of the copied commands are lost.
    /// </summary>
    private void FlushPending()
    {
        List<byte[]> pending;
        lock (SendLock)
        {
            pending = new List<byte[]>(PendingSends);
            PendingSends.Clear();
            try
            {
                foreach (byte[] plain in pending)
                {
                    GAPacket.WriteFrame(Stream, Cipher.Seal(plain));
                }
            }
            catch (Exception ex)
            {
                Debug.Log("NetworkManager: send failed " + ex.Message);
                CloseStream();
            }
        }
    }

    /// <summary>
    /// Callers hold SendLock. Client and Stream stay set after closing, and close errors are
    /// ignored.
    /// </summary>
    private void CloseStream()
    {
        try
        {
            if (Client != null)
            {
                Client.Close();
            }
        }
        catch (Exception)
        {
        }
    }

    private void Close()
    {
        lock (SendLock)
        {
            // Set before the socket closes, so the receive thread's error and ConnectionLost stay
            // silent.
            IsStopped = true;
            IsEncrypted = false;
            PendingSends.Clear();
            CloseStream();
        }
    }

    /// <summary>
    /// Closes the connection quietly (no reconnect box); the next GetInstance makes a new manager.
    /// </summary>
    public void Stop()
    {
        Close();
        lock (InstanceLock)
        {
            // Clears the singleton only if it is still this one, so stopping an older manager
            // leaves a newer one in place.
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
