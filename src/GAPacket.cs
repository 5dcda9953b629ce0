using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

/// <summary>
/// The wire format shared by the client (NetworkManager) and the server stand-in.
/// A frame is a 4-byte big-endian length followed by that many bytes. The first frame each side
/// sends is its ECDH P-256 public key (SubjectPublicKeyInfo, in the clear); both sides derive the
/// AES-256 key with DeriveKeyFromHash(SHA-256). Every later frame is AES-GCM ciphertext followed
/// by the 16-byte tag. The 12-byte nonce is not sent: it is the sender's direction byte (0 client,
/// 1 server) and its frame counter, so a replayed, reordered or foreign frame fails the tag. The
/// plaintext is one type byte (255 for registration and login, Type.COMMAND_TYPE otherwise) and
/// the UTF-8 JSON of { "type": class name, fields... }.
/// </summary>
public class GAPacket
{
    public static class Type
    {
        public const byte COMMAND_TYPE = (byte)NetworkManager.ConnectionType.Control;
        public const byte LOGIN_TYPE = (byte)NetworkManager.ConnectionType.Login;
    }

    public const int MaxFrameLength = 4 * 1024 * 1024;
    private const int TagSize = 16;

    public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true };

    //==============================
    // Frames
    //==============================

    public static void WriteFrame(Stream stream, byte[] payload)
    {
        byte[] frame = new byte[4 + payload.Length];
        frame[0] = (byte)(payload.Length >> 24);
        frame[1] = (byte)(payload.Length >> 16);
        frame[2] = (byte)(payload.Length >> 8);
        frame[3] = (byte)payload.Length;
        Buffer.BlockCopy(payload, 0, frame, 4, payload.Length);
        stream.Write(frame, 0, frame.Length);
        stream.Flush();
    }

    /// <summary>
    /// Returns null when the stream ends; throws on a frame longer than MaxFrameLength.
    /// </summary>
    public static byte[] ReadFrame(Stream stream)
    {
        byte[] header = new byte[4];
        if (!ReadExactly(stream, header))
        {
            return null;
        }
        int length = (header[0] << 24) | (header[1] << 16) | (header[2] << 8) | header[3];
        if (length < 0 || length > MaxFrameLength)
        {
            throw new InvalidDataException("Bad frame length " + length);
        }
        byte[] payload = new byte[length];
        if (!ReadExactly(stream, payload))
        {
            return null;
        }
        return payload;
    }

    private static bool ReadExactly(Stream stream, byte[] buffer)
    {
        int read = 0;
        while (read < buffer.Length)
        {
            int n = stream.Read(buffer, read, buffer.Length - read);
            if (n <= 0)
            {
                return false;
            }
            read += n;
        }
        return true;
    }

    //==============================
    // Key agreement and encryption
    //==============================

    /// <summary>
    /// Sends this side's public key, reads the peer's and returns the cipher for the rest of the
    /// connection. Both sides run the same steps; is_server picks the nonce directions.
    /// </summary>
    public static Cipher Handshake(Stream stream, bool is_server)
    {
        using (ECDiffieHellman ecdh = ECDiffieHellman.Create(ECCurve.NamedCurves.nistP256))
        {
            WriteFrame(stream, ecdh.ExportSubjectPublicKeyInfo());
            byte[] peer_key_data = ReadFrame(stream);
            if (peer_key_data == null)
            {
                throw new IOException("Connection closed during key agreement");
            }
            using (ECDiffieHellman peer = ECDiffieHellman.Create())
            {
                int read;
                peer.ImportSubjectPublicKeyInfo(peer_key_data, out read);
                byte[] key = ecdh.DeriveKeyFromHash(peer.PublicKey, HashAlgorithmName.SHA256);
                return new Cipher(key, is_server ? (byte)1 : (byte)0);
            }
        }
    }

    /// <summary>
    /// AES-GCM with a per-frame nonce made of the direction byte and a counter. Seal and Open keep
    /// their own counters and their own AesGcm (it is not safe to share between threads), so the
    /// sending side (under its lock) and the reading thread never meet.
    /// </summary>
    public class Cipher : IDisposable
    {
        private readonly AesGcm SealAes;
        private readonly AesGcm OpenAes;
        private readonly byte SendDirection;
        private readonly byte ReceiveDirection;
        private ulong SendCounter = 0;
        private ulong ReceiveCounter = 0;

        public Cipher(byte[] key, byte send_direction)
        {
            SealAes = new AesGcm(key, TagSize);
            OpenAes = new AesGcm(key, TagSize);
            SendDirection = send_direction;
            ReceiveDirection = (byte)(1 - send_direction);
        }

        private static byte[] MakeNonce(byte direction, ulong counter)
        {
            byte[] nonce = new byte[12];
            nonce[0] = direction;
            for (int i = 0; i < 8; ++i)
            {
                nonce[4 + i] = (byte)(counter >> (8 * (7 - i)));
            }
            return nonce;
        }

        public byte[] Seal(byte[] plain)
        {
            byte[] nonce = MakeNonce(SendDirection, SendCounter++);
            byte[] result = new byte[plain.Length + TagSize];
            Span<byte> cipher_text = new Span<byte>(result, 0, plain.Length);
            Span<byte> tag = new Span<byte>(result, plain.Length, TagSize);
            SealAes.Encrypt(nonce, plain, cipher_text, tag);
            return result;
        }

        /// <summary>
        /// Throws CryptographicException when the tag does not match (tampered, replayed or
        /// foreign frame); the caller drops the connection.
        /// </summary>
        public byte[] Open(byte[] frame)
        {
            if (frame.Length < TagSize)
            {
                throw new CryptographicException("Frame too short");
            }
            byte[] nonce = MakeNonce(ReceiveDirection, ReceiveCounter);
            byte[] plain = new byte[frame.Length - TagSize];
            OpenAes.Decrypt(nonce,
                new ReadOnlySpan<byte>(frame, 0, plain.Length),
                new ReadOnlySpan<byte>(frame, plain.Length, TagSize),
                plain);
            ReceiveCounter++;
            return plain;
        }

        public void Dispose()
        {
            SealAes.Dispose();
            OpenAes.Dispose();
        }
    }

    //==============================
    // Messages
    //==============================

    /// <summary>
    /// Type byte followed by the UTF-8 JSON of { "type": class name, fields... }.
    /// </summary>
    public static byte[] Pack(object message, byte type)
    {
        JsonObject body = new JsonObject();
        body["type"] = message.GetType().Name;
        JsonObject fields = JsonSerializer.SerializeToNode(message, message.GetType(), JsonOptions) as JsonObject;
        if (fields != null)
        {
            List<KeyValuePair<string, JsonNode>> items = new List<KeyValuePair<string, JsonNode>>(fields);
            fields.Clear();
            foreach (KeyValuePair<string, JsonNode> item in items)
            {
                if (item.Key != "type")
                {
                    body[item.Key] = item.Value;
                }
            }
        }
        byte[] json = Encoding.UTF8.GetBytes(body.ToJsonString());
        byte[] result = new byte[json.Length + 1];
        result[0] = type;
        Buffer.BlockCopy(json, 0, result, 1, json.Length);
        return result;
    }

    private static readonly Dictionary<string, System.Type> MessageTypes = new Dictionary<string, System.Type>();

    /// <summary>
    /// Finds a public class of the game assembly by name, only when it starts with prefix ("S" on
    /// the client, "C" on the server). Null when there is none.
    /// </summary>
    public static System.Type FindMessageType(string name, string prefix)
    {
        if (string.IsNullOrEmpty(name) || !name.StartsWith(prefix, StringComparison.Ordinal))
        {
            return null;
        }
        lock (MessageTypes)
        {
            System.Type type;
            if (!MessageTypes.TryGetValue(name, out type))
            {
                type = typeof(GAPacket).Assembly.GetType(name, false);
                if (type != null && (!type.IsClass || !type.IsPublic || type.IsAbstract))
                {
                    type = null;
                }
                MessageTypes[name] = type;
            }
            return type;
        }
    }

    /// <summary>
    /// Reads a plaintext made by Pack. Returns null (with the type byte still set) when the class
    /// named in "type" is unknown or does not start with prefix; throws on malformed JSON.
    /// </summary>
    public static object Unpack(byte[] plain, string prefix, out byte type)
    {
        if (plain.Length < 1)
        {
            throw new InvalidDataException("Empty message");
        }
        type = plain[0];
        string json = Encoding.UTF8.GetString(plain, 1, plain.Length - 1);
        JsonObject body = JsonNode.Parse(json) as JsonObject;
        if (body == null)
        {
            throw new InvalidDataException("Message is not a JSON object");
        }
        JsonNode name_node = body["type"];
        string name = name_node != null ? name_node.GetValue<string>() : null;
        System.Type message_type = FindMessageType(name, prefix);
        if (message_type == null)
        {
            return null;
        }
        body.Remove("type");
        return body.Deserialize(message_type, JsonOptions);
    }
}
