// Stand-in for the game's server: one client connection.
using System;
using System.Net.Sockets;

namespace GameServer
{
    /// <summary>
    /// One client: the key agreement, then a loop reading commands for Server.Dispatch.
    /// AccountId is 0 until a login or registration succeeds.
    /// </summary>
    public class Session
    {
        private readonly Server Owner;
        private readonly TcpClient Client;
        private NetworkStream Stream;
        private GAPacket.Cipher Cipher;
        private readonly object SendLock = new object();

        public int AccountId;
        public volatile bool IsClosed = false;

        public Session(Server owner, TcpClient client)
        {
            Owner = owner;
            Client = client;
        }

        internal void Run()
        {
            try
            {
                Stream = Client.GetStream();
                GAPacket.Cipher cipher = GAPacket.Handshake(Stream, true);
                lock (SendLock)
                {
                    Cipher = cipher;
                }
                while (!IsClosed)
                {
                    byte[] frame = GAPacket.ReadFrame(Stream);
                    if (frame == null)
                    {
                        break;
                    }
                    // A frame that fails the tag throws and ends the session.
                    byte[] plain = Cipher.Open(frame);
                    byte type;
                    object command = GAPacket.Unpack(plain, "C", out type);
                    if (command == null)
                    {
                        Server.Log("unknown command ignored");
                        continue;
                    }
                    Owner.Dispatch(this, command, type);
                }
            }
            catch (Exception ex)
            {
                if (!IsClosed)
                {
                    Server.Log("session " + AccountId + " dropped: " + ex.Message);
                }
            }
            Close();
            Owner.SessionClosed(this);
        }

        /// <summary>
        /// Sends one S* message; a failed write closes the session.
        /// </summary>
        public void Send(object message)
        {
            byte[] plain = GAPacket.Pack(message, GAPacket.Type.COMMAND_TYPE);
            lock (SendLock)
            {
                if (IsClosed || Cipher == null)
                {
                    return;
                }
                try
                {
                    GAPacket.WriteFrame(Stream, Cipher.Seal(plain));
                }
                catch (Exception)
                {
                    Close();
                }
            }
        }

        public void Close()
        {
            IsClosed = true;
            try
            {
                Client.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
