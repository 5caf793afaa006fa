// Stands in for SQL Server, which can't be had here: one in-memory SQLite database per script
// <Catalog>.sql in the folder given as argument, served on 127.0.0.1:1433 over the part of TDS that
// Mono's System.Data.SqlClient sends. SQLite runs the SQL and computes every result.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

var databases = new Dictionary<string, SqliteConnection>(StringComparer.OrdinalIgnoreCase);
foreach (var script in Directory.GetFiles(args[0], "*.sql"))
{
    var db = new SqliteConnection("Data Source=:memory:");
    db.Open();
    new SqliteCommand(File.ReadAllText(script), db).ExecuteNonQuery();
    databases[Path.GetFileNameWithoutExtension(script)] = db;
}
var listener = new TcpListener(IPAddress.Loopback, 1433);
listener.Start();
while (true)
{
    var client = listener.AcceptTcpClient();
    new Thread(() => { try { Serve(client.GetStream()); } catch (Exception e) { if (e is not IOException) Console.Error.WriteLine(e); } client.Close(); }).Start();
}

void Serve(NetworkStream stream)
{
    SqliteConnection db = null;
    byte[] header = new byte[8];
    while (true)
    {
        var message = new MemoryStream();
        do
        {
            stream.ReadExactly(header);
            byte[] part = new byte[(header[2] << 8 | header[3]) - 8];
            stream.ReadExactly(part);
            message.Write(part);
        } while ((header[1] & 1) == 0); // end of message
        byte[] data = message.ToArray();
        var reply = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
        if (header[0] == 0x12) // PRELOGIN: version, encryption not supported
        {
            reply.Write([0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, 2]);
        }
        else if (header[0] == 0x10) // LOGIN7: the catalog's offset and length are at 68 and 70
        {
            string catalog = Encoding.Unicode.GetString(data, BitConverter.ToUInt16(data, 68), BitConverter.ToUInt16(data, 70) * 2);
            // The user name and password in the login are never read, so any login to a catalog
            // that has a script succeeds, where SQL Server would check them.
            if (!databases.TryGetValue(catalog, out db))
            {
                Error(reply, 4060, $"Cannot open database \"{catalog}\" requested by the login. The login failed.");
            }
            else
            {
                reply.Write([0xE3, 8, 0, 7, 5, 9, 4, 0xD0, 0, 0x34, 0, 0xAD, 30, 0, 1, 0x74, 0, 0, 4, 10]); // collation, LOGINACK
                reply.Write("SQL Server".ToCharArray());
                reply.Write(16);
                Done(reply, 0, 0, 0);
            }
        }
        else
        {
            lock (db) Request(db, header[0], data, BitConverter.ToInt32(data, 0), reply); // after ALL_HEADERS
        }
        byte[] body = ((MemoryStream)reply.BaseStream).ToArray();
        for (int at = 0; ; at += 4088)
        {
            int size = Math.Min(4088, body.Length - at);
            stream.Write([4, (byte)(at + size == body.Length ? 1 : 0), (byte)((size + 8) >> 8), (byte)(size + 8), 0, 0, 1, 0]);
            stream.Write(body, at, size);
            if (at + size == body.Length) break;
        }
    }
}

static void Request(SqliteConnection db, byte type, byte[] data, int at, BinaryWriter reply)
{
    var read = new BinaryReader(new MemoryStream(data, at, data.Length - at), Encoding.Unicode);
    var values = new List<(string, object)>();
    if (type == 1) // SQL batch
    {
        Execute(db, Encoding.Unicode.GetString(data, at, data.Length - at), values, reply);
    }
    else if (type == 0x0E) // transaction manager
    {
        // Any transaction request other than begin (5) or commit (7), such as a save point, runs a
        // plain ROLLBACK, where SQL Server would do what was asked.
        Execute(db, read.ReadUInt16() switch { 5 => "BEGIN", 7 => "COMMIT", _ => "ROLLBACK" }, values, reply);
    }
    else // RPC sp_executesql: name length 0xFFFF, proc id, options; @stmt, the declarations, the values
    {
        read.ReadBytes(6);
        while (read.BaseStream.Position < read.BaseStream.Length)
        {
            string name = new string(read.ReadChars(read.ReadByte()));
            read.ReadByte();
            values.Add((name, ReadValue(read)));
        }
        Execute(db, (string)values[0].Item2, values.Skip(2).ToList(), reply);
    }
}

static object ReadValue(BinaryReader read)
{
    byte type = read.ReadByte();
    if (type == 0x26 || type == 0x68) // int, bit
    {
        read.ReadByte();
        return read.ReadByte() switch { 0 => DBNull.Value, 1 => read.ReadByte(), 2 => read.ReadInt16(), 4 => read.ReadInt32(), _ => read.ReadInt64() };
    }
    // Only int, bit and nvarchar parameters are understood. Any other type throws, and the
    // connection is closed, whereas SQL Server accepts the other parameter types too.
    if (type != 0xE7) throw new NotSupportedException($"parameter type 0x{type:X2}");
    read.ReadBytes(7); // nvarchar: maximum length, collation
    int length = read.ReadUInt16();
    return length == 0xFFFF ? DBNull.Value : Encoding.Unicode.GetString(read.ReadBytes(length));
}

static void Execute(SqliteConnection db, string sql, List<(string, object)> values, BinaryWriter reply)
{
    // Entity Framework's T-SQL that SQLite doesn't take: the schema prefix and DELETE without FROM.
    sql = Regex.Replace(sql.Replace("[dbo].", ""), @"\bDELETE\s+(?!FROM\b)", "DELETE FROM ", RegexOptions.IgnoreCase);
    try
    {
        var command = new SqliteCommand(sql, db);
        foreach (var (name, value) in values) command.Parameters.AddWithValue(name, value);
        using var reader = command.ExecuteReader();
        do
        {
            if (reader.FieldCount == 0) continue;
            reply.Write((byte)0x81);
            reply.Write((ushort)reader.FieldCount);
            var kinds = Enumerable.Range(0, reader.FieldCount).Select(i => Column(db, reader, i, reply)).ToArray();
            long rows = 0;
            for (; reader.Read(); rows++)
            {
                reply.Write((byte)0xD1);
                for (int i = 0; i < kinds.Length; i++) Value(reply, kinds[i], reader.IsDBNull(i) ? null : reader.GetValue(i));
            }
            Done(reply, 0x11, 0xC1, rows);
        } while (reader.NextResult());
        Done(reply, reader.RecordsAffected < 0 ? 0 : 0x10, 0, reader.RecordsAffected);
    }
    catch (SqliteException e)
    {
        // Every failure is reported as error 50000 with SQLite's own message, unlike SQL Server,
        // which gives each error its own number and text.
        Error(reply, 50000, e.Message);
    }
}

// Writes a column's metadata from its declared type. Returns -1 for nvarchar, -2 int, -3 bigint,
// -4 bit, else a decimal's scale.
static int Column(SqliteConnection db, SqliteDataReader reader, int i, BinaryWriter reply)
{
    var schema = reader.GetSchemaTable().Rows[i];
    var find = new SqliteCommand("SELECT type FROM pragma_table_info($table) WHERE name = $column", db);
    find.Parameters.AddWithValue("$table", schema["BaseTableName"]);
    find.Parameters.AddWithValue("$column", schema["BaseColumnName"]);
    string declared = (find.ExecuteScalar() as string ?? reader.GetDataTypeName(i)).ToUpperInvariant();
    var size = Regex.Match(declared + "(18,0)", @"\((\d+)\s*,\s*(\d+)\)");
    // Any other declared type, such as DATETIME or FLOAT, is described and sent as nvarchar text,
    // whereas SQL Server sends such columns in their own type.
    int kind = declared.StartsWith("BIGINT") ? -3 : declared.StartsWith("INT") ? -2 : declared.StartsWith("BIT") ? -4
        : declared.StartsWith("DECIMAL") || declared.StartsWith("NUMERIC") ? int.Parse(size.Groups[2].Value) : -1;
    reply.Write(0);
    reply.Write((ushort)1); // nullable
    reply.Write(kind switch
    {
        -1 => [0xE7, 0x40, 0x1F, 9, 4, 0xD0, 0, 0x34],
        -2 => [0x26, 4],
        -3 => [0x26, 8],
        -4 => [0x68, 1],
        _ => new byte[] { 0x6C, 17, byte.Parse(size.Groups[1].Value), (byte)kind },
    });
    reply.Write((byte)reader.GetName(i).Length);
    reply.Write(reader.GetName(i).ToCharArray());
    return kind;
}

static void Value(BinaryWriter reply, int kind, object value)
{
    if (kind == -1)
    {
        string text = value == null ? null : Convert.ToString(value);
        reply.Write((ushort)(text == null ? 0xFFFF : text.Length * 2));
        reply.Write((text ?? "").ToCharArray());
    }
    else if (value == null) reply.Write((byte)0);
    else if (kind == -2) { reply.Write((byte)4); reply.Write(Convert.ToInt32(value)); }
    else if (kind == -3) { reply.Write((byte)8); reply.Write(Convert.ToInt64(value)); }
    else if (kind == -4) { reply.Write((byte)1); reply.Write(Convert.ToBoolean(value)); }
    else
    {
        decimal number = Convert.ToDecimal(value);
        int[] bits = decimal.GetBits(decimal.Round(Math.Abs(number) * (decimal)Math.Pow(10, kind)));
        reply.Write([17, (byte)(number < 0 ? 0 : 1)]);
        foreach (int part in new[] { bits[0], bits[1], bits[2], 0 }) reply.Write(part);
    }
}

static void Done(BinaryWriter reply, int status, int command, long rows)
{
    reply.Write((byte)0xFD);
    reply.Write((ushort)status);
    reply.Write((ushort)command);
    reply.Write(rows);
}

static void Error(BinaryWriter reply, int number, string message) // class 16, then DONE with the error flag
{
    reply.Write((byte)0xAA);
    reply.Write((ushort)(34 + message.Length * 2));
    reply.Write(number);
    reply.Write([1, 16]);
    reply.Write((ushort)message.Length);
    reply.Write(message.ToCharArray());
    reply.Write((byte)10);
    reply.Write("SQL Server".ToCharArray());
    reply.Write(new byte[5]);
    Done(reply, 2, 0, 0);
}
