using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// A second player: a protocol client in the test process (GAPacket's codec) that registers or
/// logs in, sends C* commands and keeps every S* message it receives. Waits run the game's frames.
/// </summary>
public sealed class Player : IDisposable
{
    public int Id;
    public string Name;
    public readonly long Password;

    readonly TcpClient Client;
    readonly NetworkStream Stream;
    readonly GAPacket.Cipher Cipher;
    readonly object SendLock = new object();
    readonly List<object> Received = new List<object>();

    /// <summary>Registers a new account (id 0) or logs in with id and password.</summary>
    public Player(int port, int id = 0, long password = 0)
    {
        Password = id == 0 ? DateTime.UtcNow.Ticks : password;
        Client = new TcpClient("127.0.0.1", port);
        Stream = Client.GetStream();
        Cipher = GAPacket.Handshake(Stream, false);
        new Thread(Receive) { IsBackground = true }.Start();
        if (id == 0)
        {
            Send(new CRegister(Password), GAPacket.Type.LOGIN_TYPE);
            SRegistrationData data = WaitFor<SRegistrationData>();
            Id = data.Id;
            Name = data.Name;
        }
        else
        {
            Id = id;
            Send(new CLogin(id, Password), GAPacket.Type.LOGIN_TYPE);
            Assert.Equal(QueryStatusCode.Ok, WaitFor<SLogged>().Status);
        }
    }

    /// <summary>Registers and takes the given name.</summary>
    public static Player Named(int port, string name)
    {
        var player = new Player(port);
        player.Send(new CChangeUserName(name));
        Assert.Equal(QueryStatusCode.Ok, player.WaitFor<SUpdateName>().Status);
        player.Name = name;
        return player;
    }

    public void Send(object command, byte type = GAPacket.Type.COMMAND_TYPE)
    {
        byte[] frame = Cipher.Seal(GAPacket.Pack(command, type));
        lock (SendLock)
            GAPacket.WriteFrame(Stream, frame);
    }

    void Receive()
    {
        try
        {
            GAPacket.Cipher cipher = Cipher;
            while (true)
            {
                byte[] frame = GAPacket.ReadFrame(Stream);
                if (frame == null)
                    return;
                byte type;
                object message = GAPacket.Unpack(cipher.Open(frame), "S", out type);
                if (message != null)
                    lock (Received)
                        Received.Add(message);
            }
        }
        catch (Exception)
        {
        }
    }

    public T Find<T>(Func<T, bool> match = null) where T : class
    {
        lock (Received)
            return Received.OfType<T>().FirstOrDefault(m => match == null || match(m));
    }

    public int Count<T>()
    {
        lock (Received)
            return Received.OfType<T>().Count();
    }

    /// <summary>The first received T that matches, running frames until it comes (bounded).</summary>
    public T WaitFor<T>(Func<T, bool> match = null, float seconds = 10) where T : class
    {
        T found = null;
        Engine.RunUntil(() => (found = Find(match)) != null, seconds);
        Assert.True(found != null, Name + " got no " + typeof(T).Name);
        return found;
    }

    /// <summary>Forgets what was received so far (a later wait sees only new messages).</summary>
    public void Clear()
    {
        lock (Received)
            Received.Clear();
    }

    public void Dispose()
    {
        Client.Close();
    }
}
