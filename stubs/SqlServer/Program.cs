// Stand-in for SQL Server, which can't be had on this machine: a server that speaks enough TDS 7.4
// for Mono's System.Data.SqlClient and hands the statements on to SQLite, one file a database.
// Start: dotnet SqlServer.dll PORT DATA_FOLDER (it listens on 127.0.0.1 only).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServer
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            string folder = Path.GetFullPath(args[1]);
            Directory.CreateDirectory(folder);
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Listening on 127.0.0.1,{0}; databases in {1}", port, folder);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Session session = new Session(client.GetStream(), folder);
                new Thread(() => { using (client) session.Run(); }) { IsBackground = true }.Start();
            }
        }
    }

    /// <summary>
    /// One client connection: reads its TDS messages and answers each with a message of tokens.
    /// </summary>
    internal sealed class Session
    {
        private const int PacketSize = 4096;

        private readonly Stream _stream;
        private readonly string _folder;
        private string _database = "master";
        private byte _packetId;

        public Session(Stream stream, string folder)
        {
            _stream = stream;
            _folder = folder;
        }

        public void Run()
        {
            try
            {
                byte type;
                byte[] data;
                while (Receive(out type, out data))
                {
                    TokenWriter reply = new TokenWriter();
                    switch (type)
                    {
                        case 0x12: // PRELOGIN: VERSION 15.0.2000, ENCRYPTION not supported
                            reply.Bytes(0x00, 0x00, 0x0B, 0x00, 0x06, 0x01, 0x00, 0x11, 0x00, 0x01, 0xFF,
                                        0x0F, 0x00, 0x07, 0xD0, 0x00, 0x00, 0x02);
                            break;
                        case 0x10:
                            Login(data, reply);
                            break;
                        case 0x01: // SQL batch, after its ALL_HEADERS
                            int start = BitConverter.ToInt32(data, 0);
                            Execute(Encoding.Unicode.GetString(data, start, data.Length - start), new Dictionary<string, string>(), reply, 0xFD);
                            break;
                        case 0x03:
                            Rpc(data, reply);
                            break;
                        default:
                            throw new InvalidDataException("TDS message type " + type + " is not served");
                    }
                    Send(reply.ToArray());
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Connection closed: " + ex.Message);
            }
        }

        /// <summary>
        /// Reads the packets of one message, up to the one marked end of message.
        /// </summary>
        private bool Receive(out byte type, out byte[] data)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (_stream.ReadAtLeast(header, 8, false) < 8)
                {
                    data = null;
                    return false;
                }
                type = header[0];
                byte[] body = new byte[(header[2] << 8 | header[3]) - 8];
                _stream.ReadExactly(body);
                message.Write(body);
            }
            while ((header[1] & 0x01) == 0);
            data = message.ToArray();
            return true;
        }

        private void Send(byte[] data)
        {
            int offset = 0;
            do
            {
                int length = Math.Min(PacketSize - 8, data.Length - offset);
                bool last = offset + length == data.Length;
                // The SPID field is 0x0033 on every connection, whereas SQL Server gives each
                // session its own.
                byte[] header = { 0x04, (byte)(last ? 0x01 : 0x00), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0x33, ++_packetId, 0 };
                _stream.Write(header);
                _stream.Write(data, offset, length);
                offset += length;
            }
            while (offset < data.Length);
            _stream.Flush();
        }

        /// <summary>
        /// LOGIN7: the user name and password are taken as they come; the login's database must exist.
        /// </summary>
        private void Login(byte[] data, TokenWriter reply)
        {
            string user = LoginField(data, 40);
            string database = LoginField(data, 68);
            if (database.Length == 0)
            {
                database = "master";
            }
            Console.WriteLine("Login of {0} to {1}", user, database);
            if (!Exists(database))
            {
                reply.Error(4060, 11, string.Format("Cannot open database \"{0}\" requested by the login. The login failed.", database));
                reply.Done(0xFD, 0x02, 0);
                return;
            }
            _database = database;
            reply.EnvChange(1, database, "master");
            reply.Byte(0xE3).UShort(8).Byte(7).Byte(5).Bytes(TokenWriter.Collation).Byte(0);
            // The LOGINACK always claims TDS 7.4, since the version in the client's LOGIN7 is
            // never read, whereas SQL Server answers with the version it agrees on.
            TokenWriter ack = new TokenWriter().Byte(1).Bytes(0x74, 0x00, 0x00, 0x04).BVarChar("SqlServer stand-in").Bytes(15, 0, 0x07, 0xD0);
            reply.Byte(0xAD).UShort(ack.Length).Bytes(ack.ToArray());
            reply.Done(0xFD, 0x00, 0);
        }

        private static string LoginField(byte[] data, int at)
        {
            return Encoding.Unicode.GetString(data, BitConverter.ToUInt16(data, at), BitConverter.ToUInt16(data, at + 2) * 2);
        }

        /// <summary>
        /// An RPC call of sp_executesql: the statement, the parameters' declaration, then the
        /// parameters, all NVARCHAR.
        /// </summary>
        private void Rpc(byte[] data, TokenWriter reply)
        {
            int at = BitConverter.ToInt32(data, 0);
            ushort nameLength = BitConverter.ToUInt16(data, at);
            // The procedure name or id is skipped unread, so any RPC is run as sp_executesql,
            // whereas SQL Server runs the procedure the request names.
            at += nameLength == 0xFFFF ? 4 : 2 + nameLength * 2;
            at += 2;
            List<KeyValuePair<string, string>> values = new List<KeyValuePair<string, string>>();
            while (at < data.Length)
            {
                string name = Encoding.Unicode.GetString(data, at + 1, data[at] * 2);
                at += 1 + data[at] * 2 + 1;
                if (data[at] != 0xE7)
                {
                    // Only NVARCHAR parameters are served; any other type gets no ERROR token but
                    // ends the connection, whereas SQL Server accepts every parameter type.
                    throw new InvalidDataException("RPC parameter type " + data[at] + " is not served");
                }
                bool plp = BitConverter.ToUInt16(data, at + 1) == 0xFFFF;
                at += 1 + 2 + TokenWriter.Collation.Length;
                MemoryStream value = new MemoryStream();
                bool isNull;
                if (plp)
                {
                    isNull = BitConverter.ToUInt64(data, at) == ulong.MaxValue;
                    at += 8;
                    for (int chunk = isNull ? 0 : BitConverter.ToInt32(data, at); chunk > 0; chunk = BitConverter.ToInt32(data, at))
                    {
                        value.Write(data, at + 4, chunk);
                        at += 4 + chunk;
                    }
                    at += isNull ? 0 : 4;
                }
                else
                {
                    int length = BitConverter.ToUInt16(data, at);
                    isNull = length == 0xFFFF;
                    value.Write(data, at + 2, isNull ? 0 : length);
                    at += 2 + (isNull ? 0 : length);
                }
                values.Add(new KeyValuePair<string, string>(name, isNull ? null : Encoding.Unicode.GetString(value.ToArray())));
            }
            Dictionary<string, string> parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 2; i < values.Count; i++)
            {
                parameters[values[i].Key] = values[i].Value;
            }
            Execute(values[0].Value, parameters, reply, 0xFE);
        }

        /// <summary>
        /// Runs one request and closes it with a DONE (batch) or DONEPROC (RPC) token.
        /// </summary>
        private void Execute(string sql, Dictionary<string, string> parameters, TokenWriter reply, byte done)
        {
            Console.WriteLine("{0}: {1}", _database, sql.Trim());
            Match match;
            try
            {
                if ((match = Regex.Match(sql, @"^\s*CREATE\s+DATABASE\s+\[?(\w+)\]?\s*$", RegexOptions.IgnoreCase)).Success)
                {
                    if (Exists(match.Groups[1].Value))
                    {
                        throw new SqlError(1801, string.Format("Database '{0}' already exists. Choose a different database name.", match.Groups[1].Value));
                    }
                    Create(match.Groups[1].Value);
                    reply.Done(done, 0x00, 0);
                }
                else if ((match = Regex.Match(sql, @"^\s*USE\s+\[?(\w+)\]?\s*$", RegexOptions.IgnoreCase)).Success)
                {
                    if (!Exists(match.Groups[1].Value))
                    {
                        throw new SqlError(911, string.Format("Database '{0}' does not exist. Make sure that the name is entered correctly.", match.Groups[1].Value));
                    }
                    reply.EnvChange(1, match.Groups[1].Value, _database);
                    _database = match.Groups[1].Value;
                    reply.Done(done, 0x00, 0);
                }
                else if ((match = Regex.Match(sql, @"FROM\s+master\.dbo\.sysdatabases\s+WHERE\s+name\s*=\s*(@\w+)", RegexOptions.IgnoreCase)).Success)
                {
                    string name;
                    parameters.TryGetValue(match.Groups[1].Value, out name);
                    bool found = name != null && Exists(name);
                    reply.ColumnMetadata(new[] { "name" });
                    if (found)
                    {
                        reply.Row(new[] { name });
                    }
                    reply.Done(done, 0x10, found ? 1 : 0);
                }
                else
                {
                    // Any other statement reaches SQLite unchanged, so T-SQL that SQLite cannot
                    // parse fails here though SQL Server would run it.
                    RunOnSqlite(sql, parameters, reply, done);
                }
            }
            catch (SqlError ex)
            {
                reply.Error(ex.Number, 16, ex.Message);
                reply.Done(done, 0x02, 0);
            }
            catch (SqliteException ex)
            {
                // Every SQLite failure carries number 50000 and SQLite's own message, not the
                // number SQL Server gives that fault.
                reply.Error(50000, 16, ex.Message);
                reply.Done(done, 0x02, 0);
            }
        }

        private void RunOnSqlite(string sql, Dictionary<string, string> parameters, TokenWriter reply, byte done)
        {
            using (SqliteConnection connection = Open(_database))
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                foreach (KeyValuePair<string, string> parameter in parameters)
                {
                    command.Parameters.AddWithValue(parameter.Key, (object)parameter.Value ?? DBNull.Value);
                }
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    do
                    {
                        if (reader.FieldCount > 0)
                        {
                            string[] names = new string[reader.FieldCount];
                            for (int i = 0; i < names.Length; i++)
                            {
                                names[i] = reader.GetName(i);
                            }
                            reply.ColumnMetadata(names);
                            while (reader.Read())
                            {
                                string[] row = new string[names.Length];
                                for (int i = 0; i < row.Length; i++)
                                {
                                    // Values are sent as text whatever their SQLite type, e.g. an
                                    // integer 5 as the string "5", where SQL Server sends each
                                    // column's own type.
                                    row[i] = reader.IsDBNull(i) ? null : Convert.ToString(reader.GetValue(i));
                                }
                                reply.Row(row);
                            }
                        }
                    }
                    while (reader.NextResult());
                    // One DONE closes the whole request, and a count of -1 (as after a SELECT)
                    // becomes 0, whereas SQL Server sends a DONE after each statement.
                    reply.Done(done, 0x10, Math.Max(reader.RecordsAffected, 0));
                }
            }
        }

        private string PathOf(string database)
        {
            return Path.Combine(_folder, database + ".db");
        }

        /// <summary>
        /// master always exists; its file is made when a statement first runs on it.
        /// </summary>
        private bool Exists(string database)
        {
            // tempdb, model and msdb, which SQL Server always has, exist here only as files made
            // by CREATE DATABASE; and since names are file names, case may matter where the file
            // system is case-sensitive.
            return database.Equals("master", StringComparison.OrdinalIgnoreCase) || File.Exists(PathOf(database));
        }

        private void Create(string database)
        {
            using (SqliteConnection connection = Open(database))
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = "PRAGMA user_version = 1";
                command.ExecuteNonQuery();
            }
        }

        private SqliteConnection Open(string database)
        {
            SqliteConnection connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = PathOf(database), Pooling = false }.ToString());
            connection.Open();
            return connection;
        }
    }

    /// <summary>
    /// A statement's failure with SQL Server's error number, sent as an ERROR token.
    /// </summary>
    internal sealed class SqlError : Exception
    {
        public SqlError(int number, string message) : base(message)
        {
            Number = number;
        }

        public int Number { get; }
    }

    /// <summary>
    /// Writes TDS tokens, little-endian, into one message.
    /// </summary>
    internal sealed class TokenWriter
    {
        /// <summary>
        /// Latin1_General_CI_AS, the collation of every database and NVARCHAR column.
        /// </summary>
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private readonly MemoryStream _buffer = new MemoryStream();

        public int Length => (int)_buffer.Length;

        public byte[] ToArray() => _buffer.ToArray();

        public TokenWriter Byte(byte value)
        {
            _buffer.WriteByte(value);
            return this;
        }

        public TokenWriter Bytes(params byte[] values)
        {
            _buffer.Write(values);
            return this;
        }

        public TokenWriter UShort(int value) => Bytes(BitConverter.GetBytes((ushort)value));

        public TokenWriter BVarChar(string value) => Byte((byte)value.Length).Bytes(Encoding.Unicode.GetBytes(value));

        public TokenWriter UsVarChar(string value) => UShort(value.Length).Bytes(Encoding.Unicode.GetBytes(value));

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            Byte(0xE3).UShort(3 + 2 * (newValue.Length + oldValue.Length)).Byte(type).BVarChar(newValue).BVarChar(oldValue);
        }

        public void Error(int number, byte severity, string message)
        {
            TokenWriter error = new TokenWriter().Bytes(BitConverter.GetBytes(number)).Byte(1).Byte(severity)
                .UsVarChar(message).BVarChar("SqlServer").BVarChar("").Bytes(BitConverter.GetBytes(1));
            Byte(0xAA).UShort(error.Length).Bytes(error.ToArray());
        }

        /// <summary>
        /// Every column is sent as a nullable NVARCHAR(4000).
        /// </summary>
        public void ColumnMetadata(string[] names)
        {
            Byte(0x81).UShort(names.Length);
            foreach (string name in names)
            {
                Bytes(0, 0, 0, 0).UShort(0x0001).Byte(0xE7).UShort(8000).Bytes(Collation).BVarChar(name);
            }
        }

        public void Row(string[] values)
        {
            Byte(0xD1);
            foreach (string value in values)
            {
                if (value == null)
                {
                    UShort(0xFFFF);
                }
                else
                {
                    UShort(value.Length * 2).Bytes(Encoding.Unicode.GetBytes(value));
                }
            }
        }

        public void Done(byte token, int status, long count)
        {
            Byte(token).UShort(status).UShort(0).Bytes(BitConverter.GetBytes(count));
        }
    }
}
