using System;
using System.IO;
using System.Threading.Tasks;
using Utilities;

namespace App.Core
{
    /// <summary>
    /// File helpers (static) and one open file (instance): a binary stream, a text reader or a
    /// text writer. Failures are logged when asked and reported through the result.
    /// </summary>
    public class FileStore : IDisposable
    {
        private FileStream stream;
        private StreamReader reader;
        private StreamWriter writer;

        #region Open file

        public bool Open(string path, bool logErrors)
        {
            return OpenStream(path, FileMode.Open, FileAccess.Read, logErrors);
        }

        public bool Create(string path, bool logErrors)
        {
            return OpenStream(path, FileMode.Create, FileAccess.Write, logErrors);
        }

        public bool OpenText(string path, bool logErrors)
        {
            if (!OpenStream(path, FileMode.Open, FileAccess.Read, logErrors)) return false;
            reader = new StreamReader(stream);
            return true;
        }

        public bool c(string path, bool logErrors) => OpenText(path, logErrors);

        public bool b(string path, bool logErrors) => Create(path, logErrors);

        public bool a(string path)
        {
            return OpenStream(path, FileMode.Append, FileAccess.Write, true);
        }

        private bool OpenStream(string path, FileMode mode, FileAccess access, bool logErrors)
        {
            End();
            return Try(() => stream = new FileStream(path, mode, access), logErrors, "Could not open file " + path);
        }

        public bool PrepareForWrite()
        {
            if (stream == null || !stream.CanWrite) return false;
            writer ??= new StreamWriter(stream);
            return true;
        }

        public bool b() => PrepareForWrite();

        public string ReadLine()
        {
            if (reader == null && stream != null && stream.CanRead) reader = new StreamReader(stream);
            if (reader == null) return null;
            return reader.ReadLine();
        }

        public string C() => ReadLine();

        public bool WriteLine(string text)
        {
            if (!PrepareForWrite()) return false;
            writer.WriteLine(text);
            return true;
        }

        public bool C(string text) => WriteLine(text);

        public bool Write(byte[] data, int offset, int? length)
        {
            if (data == null || stream == null || !stream.CanWrite) return false;
            try
            {
                writer?.Flush();
                stream.Write(data, offset, length ?? data.Length - offset);
                return true;
            }
            catch (Exception e)
            {
                Log2.LogException(e, null);
                return false;
            }
        }

        /// <summary>Reads exactly 'length' bytes from the current position; null when fewer remain.</summary>
        public byte[] ReadAllBytes(int length)
        {
            if (stream == null || length < 0) return null;
            byte[] data = new byte[length];
            return Try(() => { stream.ReadExactly(data, 0, length); return data; }, "Could not read " + length + " bytes");
        }

        public async Task<byte[]> ReadAllBytesAsync(int length)
        {
            if (stream == null || length < 0) return null;
            byte[] data = new byte[length];
            try
            {
                await stream.ReadExactlyAsync(data, 0, length);
                return data;
            }
            catch (Exception e)
            {
                Log2.LogStep("Could not read " + length + " bytes: " + e.Message);
                return null;
            }
        }

        public void End()
        {
            writer?.Dispose();
            reader?.Dispose();
            stream?.Dispose();
            writer = null;
            reader = null;
            stream = null;
        }

        public void F() => End();

        public void Close() => End();

        public void Dispose() => End();

        #endregion

        #region Files and folders

        public static bool FileExists(string path, bool logErrors = false)
        {
            if (File.Exists(path)) return true;
            if (logErrors) Log2.LogStep("File does not exist: " + path);
            return false;
        }

        public static bool Exists(string path, bool logErrors = false) => FileExists(path, logErrors);

        public static bool h(string path, bool logErrors = false) => FileExists(path, logErrors);

        public static bool DirectoryExists(string path, bool logErrors = false)
        {
            if (Directory.Exists(path)) return true;
            if (logErrors) Log2.LogStep("Directory does not exist: " + path);
            return false;
        }

        public static bool I(string path, bool logErrors) => DirectoryExists(path, logErrors);

        public static bool CreateDirectory(string path, bool logErrors)
        {
            return Try(() => Directory.CreateDirectory(path), logErrors, "Could not create directory " + path);
        }

        public static bool e(string path, bool logErrors) => CreateDirectory(path, logErrors);

        /// <summary>Deletes a file. A file that is not there counts as deleted.</summary>
        public static bool Delete(string path, bool logErrors)
        {
            return Try(() => File.Delete(path), logErrors, "Could not delete " + path);
        }

        public static bool DeleteFile(string path, bool logErrors) => Delete(path, logErrors);

        public static bool DeletePath(string path, bool logErrors) => Delete(path, logErrors);

        public static bool G(string path, bool logErrors) => Delete(path, logErrors);

        public static bool g(string path, bool logErrors) => Delete(path, logErrors);

        /// <summary>Deletes a folder and everything in it. A folder that is not there counts as deleted.</summary>
        public static bool DeleteFolder(string path, bool logErrors)
        {
            return Try(() => { if (Directory.Exists(path)) Directory.Delete(path, true); }, logErrors, "Could not delete folder " + path);
        }

        public static bool DeleteDirectory(string path) => DeleteFolder(path, true);

        public static bool M(string path) => DeleteFolder(path, true);

        public static bool Move(string source, string target)
        {
            return Try(() => File.Move(source, target, true), true, "Could not move " + source);
        }

        public static bool a(string source, string target) => Move(source, target);

        public static bool CopyFile(string source, string target, bool overwrite = true, bool logErrors = true)
        {
            return Try(() => File.Copy(source, target, overwrite), logErrors, "Could not copy " + source);
        }

        public static DateTime? GetLastWriteTime(string path)
        {
            if (!File.Exists(path)) return null;
            return File.GetLastWriteTimeUtc(path);
        }

        public static DateTime? L(string path) => GetLastWriteTime(path);

        public static long? GetSize(string path, bool logErrors)
        {
            if (FileExists(path, logErrors)) return new FileInfo(path).Length;
            return null;
        }

        public static long? f(string path, bool logErrors) => GetSize(path, logErrors);

        public static bool IsWritable(string path, bool logErrors)
        {
            return Try(() => new FileStream(path, FileMode.Open, FileAccess.Write).Dispose(), logErrors, "File is not writable " + path);
        }

        #endregion

        #region Whole files

        public static byte[] LoadBytes(string path)
        {
            return Try(() => File.ReadAllBytes(path), "Could not read " + path);
        }

        public static byte[] ReadAllBytes(string path) => LoadBytes(path);

        public static byte[] H(string path) => LoadBytes(path);

        public static async Task<byte[]> LoadBytesAsync(string path)
        {
            try
            {
                return await File.ReadAllBytesAsync(path);
            }
            catch (Exception e)
            {
                Log2.LogStep("Could not read " + path + ": " + e.Message);
                return null;
            }
        }

        public static bool WriteAllBytes(string path, byte[] data, bool logErrors = true)
        {
            return Try(() => File.WriteAllBytes(path, data), logErrors, "Could not write " + path);
        }

        public static bool A(string path, byte[] data, bool logErrors) => WriteAllBytes(path, data, logErrors);

        public static async Task<bool> WriteAllBytesAsync(string path, byte[] data)
        {
            try
            {
                await File.WriteAllBytesAsync(path, data);
                return true;
            }
            catch (Exception e)
            {
                Log2.LogStep("Could not write " + path + ": " + e.Message);
                return false;
            }
        }

        public static string ReadText(string path)
        {
            return Try(() => File.ReadAllText(path), "Could not read " + path);
        }

        public static string c(string path) => ReadText(path);

        public static string[] E(string path) => ReadText(path)?.Split('\n');

        public static bool WriteText(string path, string text)
        {
            return Try(() => File.WriteAllText(path, text), true, "Could not write " + path);
        }

        public static bool A(string path, string text) => WriteText(path, text);

        public static bool Read(string path, ref int value)
        {
            byte[] data = LoadBytes(path);
            if (data == null || data.Length < sizeof(int)) return false;
            value = BitConverter.ToInt32(data, 0);
            return true;
        }

        public static bool Write(string path, in int value) => WriteAllBytes(path, BitConverter.GetBytes(value), true);

        #endregion

        #region Objects

        public static class JsonCodec
        {
            public static string Serialize<T>(T obj) => DataHelpers.ToJson(obj);

            public static T Deserialize<T>(string text, out bool ok) => DataHelpers.TryFromJson<T>(text, out ok);
        }

        public static T Load<T>(string path, bool logErrors)
        {
            if (!FileExists(path, logErrors)) return default(T);
            string text = ReadText(path);
            return text == null ? default(T) : JsonCodec.Deserialize<T>(text, out bool _);
        }

        public static T E<T>(string path, bool logErrors) => Load<T>(path, logErrors);

        public static bool Save<T>(string path, T data)
        {
            string text = JsonCodec.Serialize(data);
            return text != null && WriteText(path, text);
        }

        public static T K<T>(string path) where T : new()
        {
            byte[] data = LoadBytes(path);
            return data == null ? default(T) : DataHelpers.TryDeserializeProto<T>(data, out bool _);
        }

        public static bool a<T>(string path, T data) where T : new()
        {
            byte[] bytes = DataHelpers.SerializeProto(data);
            return bytes != null && WriteAllBytes(path, bytes, true);
        }

        /// <summary>Reads a protobuf file; sizeMatch tells whether the object writes back to the file's own size.</summary>
        public static T a<T>(string folder, string name, out bool sizeMatch) where T : new()
        {
            sizeMatch = false;
            byte[] data = LoadBytes(Join(folder, name));
            if (data == null) return default(T);
            T result = DataHelpers.TryDeserializeProto<T>(data, out bool ok);
            if (!ok) return default(T);
            sizeMatch = DataHelpers.SerializeProto(result)?.Length == data.Length;
            return result;
        }

        public static bool a<T>(string folder, string name, T data) where T : new() => a(Join(folder, name), data);

        public static bool b(string folder, string name, bool logErrors) => FileExists(Join(folder, name), logErrors);

        public static bool A(string folder, string name, bool logErrors) => Delete(Join(folder, name), logErrors);

        private static bool Try(Action action, bool logErrors, string failure)
        {
            return Try(() => { action(); return true; }, failure, logErrors);
        }

        private static T Try<T>(Func<T> action, string failure, bool logErrors = true)
        {
            try
            {
                return action();
            }
            catch (Exception e)
            {
                if (logErrors) Log2.LogStep(failure + ": " + e.Message);
                return default(T);
            }
        }

        private static string Join(string folder, string name) => StringUtil.A(folder) ? name : folder + "/" + name;

        #endregion
    }
}
