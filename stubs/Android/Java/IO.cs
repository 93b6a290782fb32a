// Stand-in for java.io bindings (Java.IO): File, writers and readers over the device's file system.
using System.IO;
using System.Text;

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException() { }
        public IOException(string message) : base(message) { }
        public IOException(string message, System.Exception inner) : base(message, inner) { }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message) { }
    }

    public class File : Java.Lang.Object
    {
        /// <summary>
        /// The path is made absolute at once, so Path never holds a relative path as
        /// java.io.File.getPath can; CanonicalPath equals it without resolving symbolic links.
        /// </summary>
        public File(string path) { Path = System.IO.Path.GetFullPath(path); }
        public File(string parent, string child) { Path = System.IO.Path.GetFullPath(System.IO.Path.Combine(parent ?? "", child)); }
        public File(File parent, string child) : this(parent?.Path, child) { }

        public string Path { get; }
        public string AbsolutePath => Path;
        public string CanonicalPath => Path;
        public string Name => System.IO.Path.GetFileName(Path);
        public string Parent => System.IO.Path.GetDirectoryName(Path);
        public File ParentFile => Parent == null ? null : new File(Parent);
        public bool IsDirectory => Directory.Exists(Path);
        public bool IsFile => System.IO.File.Exists(Path);

        public bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);

        public bool Mkdir()
        {
            if (Exists()) return false;
            var parent = Parent;
            if (parent != null && !Directory.Exists(parent)) return false;
            Directory.CreateDirectory(Path);
            return true;
        }

        public bool Mkdirs()
        {
            if (Exists()) return false;
            Directory.CreateDirectory(Path);
            return true;
        }

        public bool Delete()
        {
            if (System.IO.File.Exists(Path)) { System.IO.File.Delete(Path); return true; }
            if (Directory.Exists(Path)) { try { Directory.Delete(Path); return true; } catch { return false; } }
            return false;
        }

        public long Length() => System.IO.File.Exists(Path) ? new FileInfo(Path).Length : 0;

        public override string ToString() => Path;

        internal static FileStream Open(string path, FileMode mode, FileAccess access)
        {
            try
            {
                var dir = System.IO.Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir) && mode != FileMode.Open)
                    throw new FileNotFoundException(path + " (No such file or directory)");
                return new FileStream(path, mode, access, FileShare.ReadWrite | FileShare.Delete);
            }
            catch (System.IO.IOException e) when (!(e is System.IO.FileNotFoundException))
            {
                throw new IOException(e.Message, e);
            }
            catch (System.IO.FileNotFoundException e)
            {
                throw new FileNotFoundException(e.Message);
            }
            catch (System.UnauthorizedAccessException e)
            {
                throw new IOException(e.Message, e);
            }
        }
    }

    public abstract class Writer : Java.Lang.Object
    {
        public abstract Writer Append(string text);
        public virtual Writer Append(Java.Lang.ICharSequence text) => Append(text?.ToString() ?? "null");
        /// <summary>
        /// A null string is written as "null"; Java's Writer.write(String) throws
        /// NullPointerException.
        /// </summary>
        public virtual void Write(string text) => Append(text);
        public abstract void Flush();
        public abstract void Close();
    }

    public class FileWriter : Writer
    {
        private StreamWriter _writer;

        public FileWriter(File file) : this(file.Path, false) { }
        public FileWriter(File file, bool append) : this(file.Path, append) { }
        public FileWriter(string path) : this(path, false) { }
        public FileWriter(string path, bool append)
        {
            var stream = File.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write);
            _writer = new StreamWriter(stream, new UTF8Encoding(false));
        }

        public override Writer Append(string text)
        {
            Ensure().Write(text ?? "null");
            return this;
        }

        public override void Flush() => Ensure().Flush();

        public override void Close()
        {
            _writer?.Dispose();
            _writer = null;
        }

        private StreamWriter Ensure()
        {
            if (_writer == null) throw new IOException("Stream closed");
            return _writer;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
        }
    }

    public abstract class InputStream : Java.Lang.Object
    {
        public abstract int Read();
        public virtual void Close() { }
    }

    public class FileInputStream : InputStream
    {
        private FileStream _stream;
        public FileInputStream(File file) : this(file.Path) { }
        public FileInputStream(string path)
        {
            if (!System.IO.File.Exists(path)) throw new FileNotFoundException(path + " (No such file or directory)");
            _stream = File.Open(path, FileMode.Open, FileAccess.Read);
        }

        /// <summary>
        /// After Close this returns -1, where Java's FileInputStream throws IOException; the
        /// readers below likewise give -1 or null after Close.
        /// </summary>
        public override int Read() => _stream?.ReadByte() ?? -1;

        public override void Close()
        {
            _stream?.Dispose();
            _stream = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
        }
    }

    public abstract class Reader : Java.Lang.Object
    {
        internal abstract TextReader TextReader { get; }
        public virtual int Read() => TextReader?.Read() ?? -1;
        public virtual void Close() { }
    }

    public class FileReader : Reader
    {
        private StreamReader _reader;
        public FileReader(File file) : this(file.Path) { }
        public FileReader(string path)
        {
            if (!System.IO.File.Exists(path)) throw new FileNotFoundException(path + " (No such file or directory)");
            _reader = new StreamReader(File.Open(path, FileMode.Open, FileAccess.Read));
        }

        internal override TextReader TextReader => _reader;

        public override void Close()
        {
            _reader?.Dispose();
            _reader = null;
        }
    }

    public class BufferedReader : Reader
    {
        private readonly Reader _inner;
        public BufferedReader(Reader reader) { _inner = reader; }
        internal override TextReader TextReader => _inner?.TextReader;
        public string ReadLine() => TextReader?.ReadLine();
        public override void Close() => _inner?.Close();
    }
}
