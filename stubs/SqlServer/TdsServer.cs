// Stand-in for SQL Server, not Microsoft's server: it speaks as much TDS as Mono's SqlClient needs
// (shared/notes/tds.md) on 127.0.0.1 and runs, in memory, what SQLMigrationUtility sends (Database.cs).
// Usage: SqlServer.exe PORT [DATABASE=script.sql ...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServer;

/// <summary>
/// Only user name and database are read from the login, and the password is never checked, unlike
/// SQL Server, which refuses a wrong one.
/// </summary>
public class TdsServer
{
    static readonly byte[] PreloginReply = { 0, 0, 0x1A, 0, 6, 1, 0, 0x20, 0, 1, 2, 0, 0x21, 0, 1, 3, 0, 0x22, 0, 0, 4, 0, 0x22, 0, 1, 0xFF, 0x0F, 0, 7, 0xD0, 0, 0, 2, 0, 0 };
    static readonly byte[] Collation = { 9, 4, 0xD0, 0, 0x34 };
    readonly TcpListener listener;
    readonly Dictionary<string, Database> databases = new Dictionary<string, Database>(StringComparer.OrdinalIgnoreCase);

    public TdsServer(int port)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(() => { while (true) { var client = listener.AcceptTcpClient(); new Thread(() => Serve(client)) { IsBackground = true }.Start(); } }) { IsBackground = true }.Start();
    }

    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    public static void Main(string[] args)
    {
        var server = new TdsServer(int.Parse(args[0]));
        for (int i = 1; i < args.Length; i++)
            server.Run(args[i].Split('=')[0], File.ReadAllText(args[i].Split('=')[1]));
        Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + server.Port);
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>Runs a script into a database, batch by batch at the lines holding only GO.</summary>
    public void Run(string database, string script)
    {
        foreach (string batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            if (batch.Trim() != "")
                Execute(database, batch, new Dictionary<string, object>(), "sa");
    }

    Database.Result Execute(string name, string sql, Dictionary<string, object> parameters, string user)
    {
        lock (databases)
            return Get(name).Execute(sql, parameters, user);
    }

    // A database is made, empty, when it is first named.
    Database Get(string name)
    {
        // A database that does not exist is made, empty, on first use, including at login, while
        // SQL Server rejects a login to a database it does not have.
        if (!databases.TryGetValue(name, out var db))
            databases[name] = db = new Database(name);
        return db;
    }

    void Serve(TcpClient client)
    {
        string user = null, database = null;
        using var stream = client.GetStream();
        var reader = new BinaryReader(stream);
        try
        {
            while (true)
            {
                // A message is its packets up to the one whose status has bit 0x01.
                var data = new MemoryStream();
                byte[] header;
                do
                {
                    header = reader.ReadBytes(8);
                    if (header.Length < 8)
                        return;
                    byte[] body = reader.ReadBytes((header[2] << 8 | header[3]) - 8);
                    data.Write(body, 0, body.Length);
                } while ((header[1] & 1) == 0);
                byte[] message = data.ToArray();
                var w = new BinaryWriter(new MemoryStream());
                if (header[0] == 0x12)
                    w.Write(PreloginReply);
                else if (header[0] == 0x10)
                {
                    user = LoginString(message, 40);
                    database = LoginString(message, 68);
                    lock (databases)
                        Get(database);
                    w.Write(new byte[] { 0xAD, 0x1E, 0, 1, 0x74, 0, 0, 4 });
                    BVarChar(w, "TdsStandIn");
                    w.Write(new byte[] { 0x0F, 0, 7, 0xD0, 0xE3 });
                    w.Write((ushort)(3 + 2 * database.Length));
                    w.Write((byte)1);
                    BVarChar(w, database);
                    w.Write(new byte[] { 0, 0xE3, 8, 0, 7, 5 });
                    w.Write(Collation);
                    w.Write((byte)0);
                    Done(w, 0, 0, 0);
                }
                else
                    Answer(w, message, header[0], database, user);
                Send(stream, ((MemoryStream)w.BaseStream).ToArray());
            }
        }
        catch (IOException) { }
    }

    void Answer(BinaryWriter w, byte[] data, byte type, string database, string user)
    {
        var parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        string sql = null;
        try
        {
            int start = BitConverter.ToInt32(data, 0);
            sql = type == 1 ? Encoding.Unicode.GetString(data, start, data.Length - start)
                : ReadRpc(new BinaryReader(new MemoryStream(data, start + 6, data.Length - start - 6)), parameters);
            var result = Execute(database, sql, parameters, user);
            if (result.Columns != null)
            {
                w.Write((byte)0x81);
                w.Write((ushort)result.Columns.Count);
                foreach (string column in result.Columns)
                {
                    w.Write(new byte[] { 0, 0, 0, 0, 1, 0, 0xE7, 0xFF, 0xFF });
                    w.Write(Collation);
                    BVarChar(w, column);
                }
                // Every column is declared with the same type, and every value is sent as the text
                // Database.Text makes of it, while SQL Server sends each column in its own type.
                foreach (object[] row in result.Rows)
                {
                    w.Write((byte)0xD1);
                    foreach (object value in row)
                        Plp(w, Database.Text(value));
                }
            }
            Done(w, result.Count < 0 ? 0 : 0x10, result.Command, result.Count);
        }
        catch (Exception ex)
        {
            // Any exception becomes one error with the same number every time and the statement
            // appended to its text, while SQL Server reports each error with its own number.
            w.BaseStream.SetLength(0);
            string message = ex.Message + " Statement: " + sql;
            w.Write((byte)0xAA);
            w.Write((ushort)(14 + 2 * message.Length));
            w.Write(50000);
            w.Write(new byte[] { 1, 16 });
            w.Write((ushort)message.Length);
            w.Write(Encoding.Unicode.GetBytes(message));
            w.Write(new byte[] { 0, 0, 1, 0, 0, 0 });
            Done(w, 2, 0, 0);
        }
    }

    // sp_executesql: the statement, the declarations, then the named parameters.
    static string ReadRpc(BinaryReader r, Dictionary<string, object> parameters)
    {
        var values = new List<object>();
        while (r.BaseStream.Position < r.BaseStream.Length)
        {
            string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
            r.ReadByte();
            byte type = r.ReadByte();
            object value;
            if (type == 0x26)
                value = r.ReadBytes(2)[1] == 0 ? null : (decimal)r.ReadInt32();
            else if (type == 0x63)
            {
                r.ReadBytes(9);
                value = Unicode(r.ReadInt32(), r);
            }
            else if (type != 0xE7)
                throw new NotSupportedException("parameter type " + type);
            else if (r.ReadUInt16() != 0xFFFF)
            {
                r.ReadBytes(5);
                value = Unicode((short)r.ReadUInt16(), r);
            }
            else
            {
                r.ReadBytes(5);
                value = r.ReadUInt64() == ulong.MaxValue ? null : Chunks(r);
            }
            values.Add(value);
            if (values.Count > 2)
                parameters[name] = value;
        }
        return (string)values[0];
    }

    static string Chunks(BinaryReader r)
    {
        var text = new MemoryStream();
        for (int length; (length = r.ReadInt32()) != 0;)
            text.Write(r.ReadBytes(length), 0, length);
        return Encoding.Unicode.GetString(text.ToArray());
    }

    static string Unicode(int length, BinaryReader r) => length < 0 ? null : Encoding.Unicode.GetString(r.ReadBytes(length));

    static void Plp(BinaryWriter w, string value)
    {
        if (value == null)
        {
            w.Write(ulong.MaxValue);
            return;
        }
        byte[] bytes = Encoding.Unicode.GetBytes(value);
        w.Write((ulong)bytes.Length);
        if (bytes.Length > 0)
        {
            w.Write(bytes.Length);
            w.Write(bytes);
        }
        w.Write(0);
    }

    static void Done(BinaryWriter w, int status, int command, long count)
    {
        w.Write((byte)0xFD);
        w.Write((ushort)status);
        w.Write((ushort)command);
        w.Write(Math.Max(count, 0));
    }

    static void BVarChar(BinaryWriter w, string value)
    {
        w.Write((byte)value.Length);
        w.Write(Encoding.Unicode.GetBytes(value));
    }

    static string LoginString(byte[] data, int at) => Encoding.Unicode.GetString(data, BitConverter.ToUInt16(data, at), 2 * BitConverter.ToUInt16(data, at + 2));

    static void Send(Stream stream, byte[] data)
    {
        for (int offset = 0, id = 1; offset == 0 || offset < data.Length; offset += 4088, id++)
        {
            int length = Math.Min(4088, data.Length - offset);
            byte[] packet = new byte[8 + length];
            packet[0] = 4;
            packet[1] = (byte)(offset + length == data.Length ? 1 : 0);
            packet[2] = (byte)((length + 8) >> 8);
            packet[3] = (byte)(length + 8);
            packet[6] = (byte)id;
            Array.Copy(data, offset, packet, 8, length);
            stream.Write(packet, 0, packet.Length);
        }
    }
}
