// STAND-IN for Microsoft SQL Server, which can't be had here. It speaks just enough TDS on a
// loopback port for System.Data.SqlClient (clsDbUtil) to log in, run SQL batches, run
// sp_executesql with parameters and begin, commit or roll back a transaction. Every statement is
// handed to SQLite (Microsoft.Data.Sqlite); one SQLite file a database name, in the data folder.
// It checks no login, and knows only the T-SQL that the project sends and SQLite lacks.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

sealed class SqlServerStandIn
{
    const int PacketSize = 4096;
    // Latin1_General_CI_AS, the collation that is announced and written into string types.
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    readonly string dataFolder;
    readonly Dictionary<string, bool> newAtStart = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

    public SqlServerStandIn(string dataFolder)
    {
        this.dataFolder = dataFolder;
        Directory.CreateDirectory(dataFolder);
    }

    string DatabaseFile(string database) => Path.Combine(dataFolder, database + ".db");

    string ConnectionString(string database) => "Data Source=" + DatabaseFile(database);

    /// <summary>Runs a script into a database, but only into one that did not exist when the
    /// stand-in started, so a restart on the same data folder keeps what is there.</summary>
    public void RunScript(string database, string file)
    {
        if (!newAtStart.ContainsKey(database))
            newAtStart[database] = !File.Exists(DatabaseFile(database));
        if (!newAtStart[database])
            return;
        using var connection = new SqliteConnection(ConnectionString(database));
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = ToSqlite(File.ReadAllText(file));
        command.ExecuteNonQuery();
    }

    public void Start(int port)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }) { IsBackground = true }.Start();
    }

    /// <summary>Rewrites the T-SQL that SQLite can't run as written: CONVERT(VARCHAR, x, 112) and
    /// 108, GETDATE() and + beside a string literal.</summary>
    public static string ToSqlite(string sql)
    {
        sql = Regex.Replace(sql, @"CONVERT\s*\(\s*N?VARCHAR\s*(\(\s*\d+\s*\))?\s*,\s*(.+?)\s*,\s*(112|108)\s*\)",
            m => "strftime('" + (m.Groups[3].Value == "112" ? "%Y%m%d" : "%H:%M:%S") + "'," + m.Groups[2].Value + ")",
            RegexOptions.IgnoreCase);
        // SQLite's datetime() gives local time as text to the second, so these values carry no
        // fraction of a second, unlike SQL Server's GETDATE.
        sql = Regex.Replace(sql, @"GETDATE\s*\(\s*\)", "datetime('now','localtime')", RegexOptions.IgnoreCase);
        // Only a + with a quoted literal on one side becomes ||, so a + between two text columns
        // stays SQLite's numeric addition, where SQL Server would join the two strings.
        return Regex.Replace(sql, @"(?<='[^']*'\s*)\+|\+(?=\s*'[^']*')", "||");
    }

    void Serve(TcpClient client)
    {
        using (client)
        using (var stream = client.GetStream())
        {
            SqliteConnection db = null;
            SqliteTransaction transaction = null;
            try
            {
                while (true)
                {
                    byte[] message = ReadMessage(stream, out byte type);
                    if (message == null)
                        break;
                    var reply = new MemoryStream();
                    var w = new BinaryWriter(reply);
                    switch (type)
                    {
                        case 0x12: // PRELOGIN
                            Send(stream, PreLoginReply());
                            continue;
                        case 0x10: // LOGIN7
                            // The database named at login is opened as a SQLite file, and SQLite
                            // creates an empty file when none exists, so an unknown database name
                            // logs in to an empty database here, where SQL Server refuses a login
                            // to a database it does not have.
                            string database = Utf16(message, BitConverter.ToUInt16(message, 68), BitConverter.ToUInt16(message, 70));
                            if (database.Length == 0)
                                database = "master";
                            db = new SqliteConnection(ConnectionString(database));
                            db.Open();
                            WriteEnvChange(w, 1, database, "master");
                            w.Write((byte)0xE3); w.Write((ushort)8); w.Write((byte)7);
                            w.Write((byte)5); w.Write(Collation); w.Write((byte)0);
                            // The packet size is announced as 4096 whatever size the login asked
                            // for, where SQL Server takes the size the client asks for within its
                            // limits.
                            WriteEnvChange(w, 4, PacketSize.ToString(), PacketSize.ToString());
                            WriteLoginAck(w);
                            WriteDone(w, 0xFD, 0, 0, 0);
                            break;
                        case 0x01: // SQL batch
                            int skip = BitConverter.ToInt32(message, 0);
                            Execute(w, db, transaction, Utf16(message, skip, (message.Length - skip) / 2), new List<SqliteParameter>(), false);
                            break;
                        case 0x03: // RPC
                            ExecuteRpc(w, db, transaction, message);
                            break;
                        case 0x0E: // transaction manager
                            int at = BitConverter.ToInt32(message, 0);
                            ushort request = BitConverter.ToUInt16(message, at);
                            byte[] descriptor = BitConverter.GetBytes(1L);
                            w.Write((byte)0xE3); w.Write((ushort)11);
                            if (request == 5)
                            {
                                transaction = db.BeginTransaction();
                                w.Write((byte)8); w.Write((byte)8); w.Write(descriptor); w.Write((byte)0);
                            }
                            else
                            {
                                if (request == 7) transaction.Commit(); else transaction.Rollback();
                                transaction = null;
                                w.Write((byte)(request == 7 ? 9 : 10)); w.Write((byte)0); w.Write((byte)8); w.Write(descriptor);
                            }
                            WriteDone(w, 0xFD, 0, 0, 0);
                            break;
                        case 0x06: // attention
                            WriteDone(w, 0xFD, 0x0020, 0, 0);
                            break;
                        default:
                            WriteError(w, "Request type " + type + " is not served by the stand-in");
                            WriteDone(w, 0xFD, 0x0002, 0, 0);
                            break;
                    }
                    Send(stream, reply.ToArray());
                }
            }
            catch (Exception) { } // a broken or unexpected exchange ends this connection only
            finally
            {
                transaction?.Dispose();
                db?.Dispose();
            }
        }
    }

    /// <summary>RPC: only sp_executesql (procedure id 10, or by name). Its first parameter is the
    /// statement, the second the declarations, and the rest the named values.</summary>
    void ExecuteRpc(BinaryWriter w, SqliteConnection db, SqliteTransaction transaction, byte[] m)
    {
        var values = new List<SqliteParameter>();
        string statement = null;
        try
        {
            int at = BitConverter.ToInt32(m, 0);
            ushort nameLength = BitConverter.ToUInt16(m, at);
            at += 2;
            string procedure = "sp_executesql";
            if (nameLength == 0xFFFF)
            {
                if (BitConverter.ToUInt16(m, at) != 10)
                    procedure = "procedure id " + BitConverter.ToUInt16(m, at);
                at += 2;
            }
            else
            {
                procedure = Utf16(m, at, nameLength);
                at += nameLength * 2;
            }
            if (!procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException(procedure + " is not served by the stand-in");
            at += 2; // option flags
            for (int index = 0; at < m.Length; index++)
            {
                string name = Utf16(m, at + 1, m[at]);
                at += 1 + m[at] * 2 + 1;
                object value = ReadValue(m, ref at);
                if (index == 0)
                    statement = (string)value;
                else if (index > 1)
                    values.Add(new SqliteParameter(name, value ?? DBNull.Value));
            }
        }
        catch (Exception ex)
        {
            WriteError(w, ex.Message);
            WriteDone(w, 0xFE, 0x0002, 0, 0);
            return;
        }
        Execute(w, db, transaction, statement, values, true);
    }

    /// <summary>Reads one parameter's TYPE_INFO and value: the string types and INTN.</summary>
    static object ReadValue(byte[] m, ref int at)
    {
        byte type = m[at++];
        switch (type)
        {
            case 0xE7: case 0xEF: case 0xA7: case 0xAF:
                ushort max = BitConverter.ToUInt16(m, at);
                at += 2 + 5;
                Encoding encoding = type == 0xE7 || type == 0xEF ? Encoding.Unicode : Encoding.Latin1;
                if (max != 0xFFFF)
                {
                    ushort length = BitConverter.ToUInt16(m, at);
                    at += 2;
                    if (length == 0xFFFF)
                        return null;
                    at += length;
                    return encoding.GetString(m, at - length, length);
                }
                ulong total = BitConverter.ToUInt64(m, at);
                at += 8;
                if (total == ulong.MaxValue)
                    return null;
                var text = new MemoryStream();
                for (int chunk; (chunk = BitConverter.ToInt32(m, at)) != 0; at += chunk)
                {
                    at += 4;
                    text.Write(m, at, chunk);
                }
                at += 4;
                return encoding.GetString(text.ToArray());
            case 0x26:
                at++;
                byte size = m[at++];
                at += size;
                return size == 0 ? null : size == 8 ? BitConverter.ToInt64(m, at - 8)
                    : size == 4 ? BitConverter.ToInt32(m, at - 4) : size == 2 ? BitConverter.ToInt16(m, at - 2) : m[at - 1];
            default:
                throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not served by the stand-in");
        }
    }

    enum Column { Text, Integer, Real, Date }

    /// <summary>Runs the statement on SQLite and writes its result sets and row counts, or one
    /// ERROR token when SQLite refuses it.</summary>
    static void Execute(BinaryWriter w, SqliteConnection db, SqliteTransaction transaction, string sql,
        List<SqliteParameter> values, bool rpc)
    {
        byte done = rpc ? (byte)0xFF : (byte)0xFD;
        var output = new MemoryStream();
        var o = new BinaryWriter(output);
        int affected;
        try
        {
            using var command = db.CreateCommand();
            command.Transaction = transaction;
            command.CommandText = ToSqlite(sql);
            command.Parameters.AddRange(values);
            using var reader = command.ExecuteReader();
            var sets = new List<(string[] names, Column[] types, List<object[]> rows)>();
            do
            {
                if (reader.FieldCount == 0)
                    continue;
                var names = new string[reader.FieldCount];
                var declared = new string[reader.FieldCount];
                for (int i = 0; i < names.Length; i++)
                {
                    names[i] = reader.GetName(i);
                    try { declared[i] = reader.GetDataTypeName(i).ToUpperInvariant(); } catch (Exception) { declared[i] = ""; }
                }
                var rows = new List<object[]>();
                while (reader.Read())
                {
                    var row = new object[names.Length];
                    reader.GetValues(row);
                    rows.Add(row);
                }
                // Types come from SQLite's declared type, or else from the first non-null value,
                // so every integer column goes out as an 8-byte integer and every text column as
                // nvarchar(max), where SQL Server reports each column's own type, such as a 4-byte
                // int.
                var types = new Column[names.Length];
                for (int i = 0; i < names.Length; i++)
                {
                    object first = rows.Select(r => r[i]).FirstOrDefault(v => v != DBNull.Value);
                    types[i] = declared[i].Contains("INT") ? Column.Integer
                        : declared[i].Contains("DATE") || declared[i].Contains("TIME") ? Column.Date
                        : declared[i].Contains("REAL") || declared[i].Contains("FLOA") || declared[i].Contains("DOUB") ? Column.Real
                        : declared[i].Contains("CHAR") || declared[i].Contains("TEXT") ? Column.Text
                        : first is long ? Column.Integer : first is double ? Column.Real : Column.Text;
                }
                sets.Add((names, types, rows));
            } while (reader.NextResult());
            affected = reader.RecordsAffected;
            for (int s = 0; s < sets.Count; s++)
            {
                WriteResult(o, sets[s].names, sets[s].types, sets[s].rows);
                bool more = s < sets.Count - 1 || affected >= 0 || rpc;
                WriteDone(o, done, (ushort)(0x0010 | (more ? 0x0001 : 0)), 0xC1, sets[s].rows.Count);
            }
            if (affected >= 0 || sets.Count == 0)
                WriteDone(o, done, (ushort)((affected >= 0 ? 0x0010 : 0) | (rpc ? 0x0001 : 0)), 0, Math.Max(affected, 0));
        }
        catch (Exception ex)
        {
            output.SetLength(0);
            WriteError(o, ex.Message);
            WriteDone(o, rpc ? (byte)0xFE : (byte)0xFD, 0x0002, 0, 0);
            w.Write(output.ToArray());
            return;
        }
        w.Write(output.ToArray());
        if (rpc)
        {
            w.Write((byte)0x79); w.Write(0); // RETURNSTATUS
            WriteDone(w, 0xFE, 0, 0, 0);
        }
    }

    static void WriteResult(BinaryWriter w, string[] names, Column[] types, List<object[]> rows)
    {
        w.Write((byte)0x81); w.Write((ushort)names.Length);
        for (int i = 0; i < names.Length; i++)
        {
            w.Write(0); w.Write((ushort)0x0001); // user type, nullable
            switch (types[i])
            {
                case Column.Text: w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(Collation); break;
                case Column.Integer: w.Write((byte)0x26); w.Write((byte)8); break;
                case Column.Real: w.Write((byte)0x6D); w.Write((byte)8); break;
                case Column.Date: w.Write((byte)0x6F); w.Write((byte)8); break;
            }
            WriteBVarChar(w, names[i]);
        }
        foreach (object[] row in rows)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < row.Length; i++)
            {
                object value = row[i];
                bool isNull = value == DBNull.Value;
                switch (types[i])
                {
                    case Column.Text:
                        if (isNull) { w.Write(ulong.MaxValue); break; }
                        byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
                        w.Write((ulong)text.Length);
                        if (text.Length > 0) { w.Write(text.Length); w.Write(text); }
                        w.Write(0);
                        break;
                    case Column.Integer:
                        if (isNull) w.Write((byte)0); else { w.Write((byte)8); w.Write(Convert.ToInt64(value)); }
                        break;
                    case Column.Real:
                        if (isNull) w.Write((byte)0); else { w.Write((byte)8); w.Write(Convert.ToDouble(value)); }
                        break;
                    case Column.Date:
                        if (isNull) { w.Write((byte)0); break; }
                        DateTime date = DateTime.Parse(Convert.ToString(value), System.Globalization.CultureInfo.InvariantCulture);
                        TimeSpan since = date - new DateTime(1900, 1, 1);
                        w.Write((byte)8); w.Write(since.Days); w.Write((uint)Math.Round(since.Subtract(TimeSpan.FromDays(since.Days)).TotalMilliseconds * 0.3));
                        break;
                }
            }
        }
    }

    static byte[] PreLoginReply()
    {
        // VERSION, ENCRYPTION = 2 (not supported), INSTOPT, MARS = 0; then the terminator.
        byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
        var reply = new List<byte>();
        int offset = options.Length * 5 + 1;
        for (int i = 0; i < options.Length; i++)
        {
            reply.AddRange(new[] { (byte)(i == 3 ? 4 : i), (byte)(offset >> 8), (byte)offset, (byte)0, (byte)options[i].Length });
            offset += options[i].Length;
        }
        reply.Add(0xFF);
        foreach (byte[] option in options)
            reply.AddRange(option);
        return reply.ToArray();
    }

    static void WriteLoginAck(BinaryWriter w)
    {
        const string program = "SQL Server stand-in";
        w.Write((byte)0xAD); w.Write((ushort)(1 + 4 + 1 + program.Length * 2 + 4));
        w.Write((byte)1);
        w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 }); // TDS 7.4
        WriteBVarChar(w, program);
        w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
    }

    static void WriteEnvChange(BinaryWriter w, byte type, string value, string old)
    {
        w.Write((byte)0xE3); w.Write((ushort)(3 + (value.Length + old.Length) * 2));
        w.Write(type);
        WriteBVarChar(w, value);
        WriteBVarChar(w, old);
    }

    static void WriteError(BinaryWriter w, string message)
    {
        const string server = "stand-in";
        w.Write((byte)0xAA); w.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4));
        // Every error goes out as number 50000, state 1, severity 16, carrying SQLite's message
        // text, where SQL Server sends each error with its own number and severity.
        w.Write(50000); w.Write((byte)1); w.Write((byte)16);
        w.Write((ushort)message.Length); w.Write(Encoding.Unicode.GetBytes(message));
        WriteBVarChar(w, server);
        WriteBVarChar(w, "");
        w.Write(1);
    }

    static void WriteDone(BinaryWriter w, byte token, ushort status, ushort command, long count)
    {
        w.Write(token); w.Write(status); w.Write(command); w.Write(count);
    }

    static void WriteBVarChar(BinaryWriter w, string text)
    {
        w.Write((byte)text.Length); w.Write(Encoding.Unicode.GetBytes(text));
    }

    static string Utf16(byte[] data, int offset, int chars) => Encoding.Unicode.GetString(data, offset, chars * 2);

    static byte[] ReadMessage(Stream stream, out byte type)
    {
        var message = new MemoryStream();
        var header = new byte[8];
        type = 0;
        while (true)
        {
            if (stream.ReadAtLeast(header, 8, false) < 8)
                return null;
            type = header[0];
            var body = new byte[((header[2] << 8) | header[3]) - 8];
            if (stream.ReadAtLeast(body, body.Length, false) < body.Length)
                return null;
            message.Write(body);
            if ((header[1] & 0x01) != 0)
                return message.ToArray();
        }
    }

    static void Send(Stream stream, byte[] data)
    {
        int offset = 0;
        byte packet = 1;
        do
        {
            int length = Math.Min(PacketSize - 8, data.Length - offset);
            bool last = offset + length == data.Length;
            stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packet++, 0 });
            stream.Write(data, offset, length);
            offset += length;
        } while (offset < data.Length);
    }
}
