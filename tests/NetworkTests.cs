using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using Xunit;

/// <summary>The rules the connection rests on: sealed frames, the account's password, unique names.</summary>
public class NetworkTests
{
    static UserManager User => UserManager.GetInstance();

    /// <summary>A raw connection to the server after the key agreement.</summary>
    sealed class Connection : IDisposable
    {
        readonly TcpClient Client;
        public readonly NetworkStream Stream;
        public readonly GAPacket.Cipher Cipher;

        public Connection(int port)
        {
            Client = new TcpClient("127.0.0.1", port);
            Client.ReceiveTimeout = 10000;
            Stream = Client.GetStream();
            Cipher = GAPacket.Handshake(Stream, false);
        }

        public byte[] Seal(object command)
        {
            return Cipher.Seal(GAPacket.Pack(command, GAPacket.Type.LOGIN_TYPE));
        }

        /// <summary>The next message, or null once the server has closed the connection.</summary>
        public object Read()
        {
            try
            {
                byte[] frame = GAPacket.ReadFrame(Stream);
                return frame == null ? null : GAPacket.Unpack(Cipher.Open(frame), "S", out byte _);
            }
            catch (IOException)
            {
                return null;
            }
        }

        public T Read<T>() where T : class
        {
            object message;
            while ((message = Read()) != null && !(message is T))
            {
            }
            return message as T;
        }

        public void Dispose()
        {
            Client.Close();
        }
    }

    [Fact]
    public void ServerRejectsATamperedFrame()
    {
        using var game = new Game(false);
        using var connection = new Connection(game.Server.Port);
        byte[] frame = connection.Seal(new CRegister(12345));
        frame[frame.Length / 2] ^= 0x10;
        GAPacket.WriteFrame(connection.Stream, frame);

        Assert.Null(connection.Read());
        Assert.Empty(game.Server.State.Accounts);
    }

    [Fact]
    public void GameRejectsAForeignFrame()
    {
        using var game = new Game(false);
        var fake = new TcpListener(IPAddress.Loopback, 0);
        fake.Start();
        try
        {
            Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:" + ((IPEndPoint)fake.LocalEndpoint).Port);
            game.Start();
            var accept = fake.AcceptTcpClientAsync();
            game.Until(() => accept.IsCompleted, "the game's connection");
            using TcpClient client = accept.Result;
            NetworkStream stream = client.GetStream();
            GAPacket.Handshake(stream, true);
            var foreign = new GAPacket.Cipher(RandomNumberGenerator.GetBytes(32), 1);
            var answer = new SRegistrationData { Status = QueryStatusCode.Ok, Name = "Intruder", Id = 4321 };
            GAPacket.WriteFrame(stream, foreign.Seal(GAPacket.Pack(answer, GAPacket.Type.LOGIN_TYPE)));

            game.Until(() => game.Shows(Game.Text("CONNECTION_ERROR_MESSAGE")), "the reconnect box");
            Assert.NotEqual(4321, User.GetId());
            Assert.False(File.Exists(Path.Combine(game.ClientDir, "user.xml")));
        }
        finally
        {
            fake.Stop();
        }
    }

    [Fact]
    public void ServerRefusesAWrongPassword()
    {
        using var game = new Game(false);
        using var player = new Player(game.Server.Port);
        using var connection = new Connection(game.Server.Port);
        GAPacket.WriteFrame(connection.Stream, connection.Seal(new CLogin(player.Id, player.Password + 1)));

        Assert.Equal(QueryStatusCode.Fail, connection.Read<SLogged>().Status);
        GAPacket.WriteFrame(connection.Stream, connection.Seal(new CLogin(player.Id, player.Password)));
        Assert.Equal(QueryStatusCode.Ok, connection.Read<SLogged>().Status);
    }

    [Fact]
    public void ServerRefusesATakenName()
    {
        using var game = new Game();
        game.ToHangar();
        using var other = Player.Named(game.Server.Port, "Maverick");
        string mine = User.GetName();
        QueryStatusCode? status = null;
        User.OnNameChanged += code => status = code;

        User.ChangeUserName("Maverick");
        game.Until(() => status != null, "the rename answer");
        Assert.Equal(QueryStatusCode.UniqueConstraintFail, status);
        Assert.Equal(mine, User.GetName());
        Assert.Equal(mine, game.Server.State.Accounts[User.GetId()].Name);
    }
}
