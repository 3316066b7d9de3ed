// The SQL Server stand-in: SQL Server can't be had here, so this program speaks as much of the
// TDS protocol as Mono's SqlClient needs for the handlers' queries, and runs the SQL it receives,
// unchanged, on a SQLite database file with the parameters bound by their @names.
// Usage: SqlServer <database file> [port, default 1433]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Data.Sqlite;

/// <summary>
/// Serves each loopback client on its own thread and SQLite connection, reassembling TDS packets
/// into messages, dispatching on message type, and splitting each token reply into packets.
/// </summary>
class Program
{
    const int PacketSize = 4096;
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    static string database;

    static void Main(string[] args)
    {
        database = args[0];
        var listener = new TcpListener(IPAddress.Loopback, args.Length > 1 ? int.Parse(args[1]) : 1433);
        listener.Start();
        Console.WriteLine("SQL Server stand-in on " + listener.LocalEndpoint + ", database " + database);
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)).Start();
        }
    }

    // Each client keeps its socket open between requests (connection pooling): one thread each.
    static void Serve(TcpClient client)
    {
        using (client)
        using (var db = new SqliteConnection("Data Source=" + database))
        {
            try
            {
                var stream = client.GetStream();
                db.Open();
                byte type;
                byte[] message;
                while ((message = Receive(stream, out type)) != null)
                {
                    var answer = new MemoryStream();
                    var w = new BinaryWriter(answer);
                    switch (type)
                    {
                        case 0x12: PreLogin(w); break;
                        case 0x10: Login(w); break;
                        case 0x01: Batch(w, db, message); break;
                        case 0x03: Rpc(w, db, message); break;
                        default: throw new NotSupportedException("TDS message type " + type);
                    }
                    Send(stream, answer.ToArray());
                }
            }
            catch (Exception e)
            {
                // Any failure here ends the connection after printing the message, whereas SQL
                // Server answers with an ERROR token and keeps the connection open.
                Console.Error.WriteLine(e.Message);
            }
        }
    }

    // A message may span packets: 8-byte header (type, status, big-endian length, ...), status bit 1 ends it.
    static byte[] Receive(Stream stream, out byte type)
    {
        var message = new MemoryStream();
        var header = new byte[8];
        do
        {
            if (stream.ReadAtLeast(header, 8, false) < 8)
            {
                type = 0;
                return null;
            }
            var body = new byte[(header[2] << 8 | header[3]) - 8];
            stream.ReadExactly(body);
            message.Write(body);
        } while ((header[1] & 1) == 0);
        type = header[0];
        return message.ToArray();
    }

    static void Send(Stream stream, byte[] data)
    {
        int offset = 0;
        do
        {
            int length = Math.Min(data.Length - offset, PacketSize - 8);
            bool last = offset + length == data.Length;
            stream.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, 1, 0 });
            stream.Write(data, offset, length);
            offset += length;
        } while (offset < data.Length);
    }

    // Options VERSION and ENCRYPTION (2: not supported, so the client does no TLS), then the terminator.
    static void PreLogin(BinaryWriter w)
    {
        w.Write(new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, 2 });
    }

    static void Login(BinaryWriter w)
    {
        // The login message is never read, so any credentials are accepted, unlike SQL Server,
        // which rejects an unknown login or wrong password.
        EnvChange(w, 1, BVarChar(Path.GetFileNameWithoutExtension(database)), BVarChar(""));
        EnvChange(w, 7, [5, .. Collation], [0]);
        EnvChange(w, 4, BVarChar(PacketSize.ToString()), BVarChar(PacketSize.ToString()));
        var name = BVarChar("SQL Server stand-in");
        w.Write((byte)0xAD);
        w.Write((ushort)(1 + 4 + name.Length + 4));
        w.Write(new byte[] { 1, 0x74, 0x00, 0x00, 0x04 });
        w.Write(name);
        w.Write(new byte[] { 16, 0, 0, 0 });
        Done(w, 0xFD, 0, 0, 0);
    }

    // SQL batch: ALL_HEADERS, whose first DWORD is its whole length, then the UTF-16 text.
    static void Batch(BinaryWriter w, SqliteConnection db, byte[] message)
    {
        int headers = BitConverter.ToInt32(message, 0);
        var cmd = db.CreateCommand();
        cmd.CommandText = Encoding.Unicode.GetString(message, headers, message.Length - headers);
        // The count is rows read, so INSERT, UPDATE and DELETE report zero, whereas SQL Server
        // reports the rows they affected.
        long rows = Rows(w, cmd);
        Done(w, 0xFD, 0x10, 0xC1, rows);
    }

    // RPC to sp_executesql (proc id 10): @stmt, @params, then each @name, all as NVARCHAR.
    static void Rpc(BinaryWriter w, SqliteConnection db, byte[] message)
    {
        int headers = BitConverter.ToInt32(message, 0);
        var r = new BinaryReader(new MemoryStream(message, headers, message.Length - headers));
        // Any procedure but sp_executesql throws here, unlike SQL Server, which runs any procedure
        // that exists.
        if (r.ReadUInt16() != 0xFFFF || r.ReadUInt16() != 10)
            throw new NotSupportedException("only sp_executesql is served");
        r.ReadUInt16();
        var values = new List<(string Name, string Value)>();
        while (r.BaseStream.Position < r.BaseStream.Length)
        {
            string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
            r.ReadByte();
            if (r.ReadByte() != 0xE7)
                throw new NotSupportedException("only NVARCHAR parameters are served");
            r.ReadBytes(2 + Collation.Length);
            int length = r.ReadUInt16();
            values.Add((name, length == 0xFFFF ? null : Encoding.Unicode.GetString(r.ReadBytes(length))));
        }
        var cmd = db.CreateCommand();
        cmd.CommandText = values[0].Value;
        for (int i = 2; i < values.Count; i++)
            cmd.Parameters.AddWithValue(values[i].Name, (object)values[i].Value ?? DBNull.Value);
        long rows = Rows(w, cmd);
        Done(w, 0xFF, 0x10, 0xC1, rows);
        w.Write((byte)0x79);
        w.Write(0);
        Done(w, 0xFE, 0, 0, 0);
    }

    // COLMETADATA, then a ROW each: binary columns as varbinary(max), others as nvarchar(max), values as PLP.
    static long Rows(BinaryWriter w, SqliteCommand cmd)
    {
        using var reader = cmd.ExecuteReader();
        var binary = new bool[reader.FieldCount];
        w.Write((byte)0x81);
        w.Write((ushort)reader.FieldCount);
        for (int i = 0; i < reader.FieldCount; i++)
        {
            // Every column goes out as nvarchar(max) or varbinary(max), whereas SQL Server sends
            // each column's own type.
            string type = reader.GetDataTypeName(i).ToLowerInvariant();
            binary[i] = type == "image" || type == "blob" || type.Contains("binary");
            w.Write(0);
            w.Write((ushort)1);
            w.Write(binary[i] ? (byte)0xA5 : (byte)0xE7);
            w.Write((ushort)0xFFFF);
            if (!binary[i])
                w.Write(Collation);
            w.Write(BVarChar(reader.GetName(i)));
        }
        long rows = 0;
        for (; reader.Read(); rows++)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < reader.FieldCount; i++)
            {
                if (reader.IsDBNull(i))
                {
                    w.Write(ulong.MaxValue);
                    continue;
                }
                var value = binary[i] ? reader.GetFieldValue<byte[]>(i) : Encoding.Unicode.GetBytes(reader.GetString(i));
                w.Write((ulong)value.Length);
                if (value.Length > 0)
                {
                    w.Write(value.Length);
                    w.Write(value);
                }
                w.Write(0);
            }
        }
        return rows;
    }

    static void Done(BinaryWriter w, byte token, ushort status, ushort command, long rows)
    {
        w.Write(token);
        w.Write(status);
        w.Write(command);
        w.Write(rows);
    }

    static void EnvChange(BinaryWriter w, byte type, byte[] newValue, byte[] oldValue)
    {
        w.Write((byte)0xE3);
        w.Write((ushort)(1 + newValue.Length + oldValue.Length));
        w.Write(type);
        w.Write(newValue);
        w.Write(oldValue);
    }

    static byte[] BVarChar(string text)
    {
        return [(byte)text.Length, .. Encoding.Unicode.GetBytes(text)];
    }
}
