// Stand-in for SQL Server, not a server: it speaks just enough TDS for PerformanceLogging's
// SqlConnection. It answers the pre-login (no encryption) and any login, runs each parameterized
// statement (sp_executesql) on a SQLite file with its parameters and answers with the row count.
// Usage: mono SqlServerStandIn.exe <loopback port> <SQLite file>
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    class Program
    {
        static string _databaseFile;

        static void Main(string[] args)
        {
            _databaseFile = args[1];
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("Listening on 127.0.0.1:" + args[0] + ", writing to " + _databaseFile);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        static void Serve(TcpClient client)
        {
            try
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    byte type;
                    byte[] message;
                    while (ReadMessage(stream, out type, out message))
                    {
                        // A message of any type other than the three handled here ends the
                        // connection, where SQL Server would answer other requests such as plain
                        // SQL batches.
                        if (type == 0x12)
                            Send(stream, PreLoginResponse());
                        else if (type == 0x10)
                            Send(stream, LoginResponse());
                        else if (type == 0x03)
                            Send(stream, Done(0xFE, Execute(message)));
                        else
                            return;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Joins the packets of one message: 8-byte headers, the last one with status bit 1.
        /// </summary>
        static bool ReadMessage(Stream stream, out byte type, out byte[] message)
        {
            MemoryStream body = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!ReadFully(stream, header, 8))
                {
                    message = null;
                    return false;
                }
                type = header[0];
                byte[] data = new byte[(header[2] << 8 | header[3]) - 8];
                ReadFully(stream, data, data.Length);
                body.Write(data, 0, data.Length);
            } while ((header[1] & 1) == 0);
            message = body.ToArray();
            return true;
        }

        static bool ReadFully(Stream stream, byte[] buffer, int count)
        {
            for (int read = 0, n; read < count; read += n)
                if ((n = stream.Read(buffer, read, count - read)) == 0)
                    return false;
            return true;
        }

        static void Send(Stream stream, byte[] payload)
        {
            int length = payload.Length + 8;
            byte[] header = { 0x04, 0x01, (byte)(length >> 8), (byte)length, 0, 0, 1, 0 };
            stream.Write(header, 0, 8);
            stream.Write(payload, 0, payload.Length);
        }

        static byte[] PreLoginResponse()
        {
            // VERSION at offset 11 (6 bytes), ENCRYPTION at 17 (1 byte: 2, not supported), end.
            return new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, 0x02 };
        }

        static byte[] LoginResponse()
        {
            MemoryStream tokens = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(tokens);
            byte[] programName = BVarChar("SqlServerStandIn");
            writer.Write((byte)0xAD);
            writer.Write((short)(1 + 4 + programName.Length + 4));
            writer.Write(new byte[] { 1, 0x74, 0, 0, 4 });
            writer.Write(programName);
            writer.Write(new byte[] { 16, 0, 0, 0 });
            // The database name sent back is fixed, whatever database the login asked for, where
            // SQL Server would switch to the requested one or refuse the login.
            byte[] database = BVarChar("ORMDatabase");
            writer.Write((byte)0xE3);
            writer.Write((short)(1 + database.Length + 1));
            writer.Write((byte)1);
            writer.Write(database);
            writer.Write((byte)0);
            // The SQL collation (Latin1_General_CI_AS); the client needs it for string parameters.
            writer.Write((byte)0xE3);
            writer.Write((short)8);
            writer.Write(new byte[] { 7, 5, 0x09, 0x04, 0xD0, 0x00, 0x34, 0 });
            writer.Write(Done(0xFD, 0));
            return tokens.ToArray();
        }

        static byte[] Done(byte token, long rowCount)
        {
            MemoryStream done = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(done);
            writer.Write(token);
            writer.Write((short)(token == 0xFE ? 0x10 : 0));
            writer.Write((short)0);
            writer.Write(rowCount);
            return done.ToArray();
        }

        static byte[] BVarChar(string text)
        {
            byte[] bytes = Encoding.Unicode.GetBytes(text);
            byte[] result = new byte[bytes.Length + 1];
            result[0] = (byte)text.Length;
            bytes.CopyTo(result, 1);
            return result;
        }

        /// <summary>
        /// Reads an sp_executesql RPC: the statement, the parameter declarations, then each
        /// parameter (NVARCHAR, INTN or DATETIMN), and runs the statement on the SQLite file.
        /// </summary>
        static int Execute(byte[] message)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(message));
            reader.ReadBytes(reader.ReadInt32() - 4);
            reader.ReadBytes(6);
            // Each statement opens its own SQLite connection, so statements share no session or
            // transaction state as they would on one SQL Server connection.
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + _databaseFile))
            using (SqliteCommand command = connection.CreateCommand())
            {
                for (int index = 0; reader.BaseStream.Position < message.Length; index++)
                {
                    string name = Encoding.Unicode.GetString(reader.ReadBytes(reader.ReadByte() * 2));
                    reader.ReadByte();
                    object value = ReadValue(reader);
                    // The second RPC parameter, the declaration list, is read but ignored, and
                    // SQLite binds each value with the type it arrived in, whereas SQL Server
                    // types the parameters by those declarations.
                    if (index == 0)
                        command.CommandText = (string)value;
                    else if (index > 1)
                        command.Parameters.AddWithValue(name, value);
                }
                connection.Open();
                return command.ExecuteNonQuery();
            }
        }

        static object ReadValue(BinaryReader reader)
        {
            byte type = reader.ReadByte();
            if (type == 0xE7)
            {
                reader.ReadBytes(2 + 5);
                ushort length = reader.ReadUInt16();
                return length == 0xFFFF ? null : Encoding.Unicode.GetString(reader.ReadBytes(length));
            }
            reader.ReadByte();
            int size = reader.ReadByte();
            if (size == 0)
                return null;
            if (type == 0x26)
                return size == 8 ? reader.ReadInt64() : size == 4 ? reader.ReadInt32() : size == 2 ? reader.ReadInt16() : (long)reader.ReadByte();
            if (type == 0x6F && size == 8)
                return new DateTime(1900, 1, 1).AddDays(reader.ReadInt32()).AddMilliseconds(reader.ReadUInt32() * 10 / 3.0);
            throw new NotSupportedException("TDS type 0x" + type.ToString("X2"));
        }
    }
}
