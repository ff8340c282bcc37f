// Stand-in for Java.Lang and Java.IO of Mono.Android: the Java base object, the exceptions the app
// catches or throws, Runnable, and the file classes the app calls.
using System;
using Android.Runtime;

namespace Java.Lang
{
    /// <summary>Base of the Java-bound types; a plain object here.</summary>
    public class Object : IDisposable
    {
        public Object() { }
        public Object(IntPtr handle, JniHandleOwnership transfer) { Handle = handle; }
        public IntPtr Handle { get; protected set; }
        public virtual void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }
    }

    public interface IRunnable { void Run(); }

    public class Runnable : Object, IRunnable
    {
        readonly Action action;
        public Runnable(Action action) { this.action = action; }
        public virtual void Run() => action?.Invoke();
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception inner) : base(message, inner) { }
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
        public Exception(string message, System.Exception inner) : base(message, inner) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
        public RuntimeException(string message, System.Exception inner) : base(message, inner) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException() { }
        public IllegalArgumentException(string message) : base(message) { }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException() { }
        public IllegalStateException(string message) : base(message) { }
    }

    public class NullPointerException : RuntimeException
    {
        public NullPointerException() { }
        public NullPointerException(string message) : base(message) { }
    }
}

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
        public FileNotFoundException() { }
        public FileNotFoundException(string message) : base(message) { }
    }

    /// <summary>A path on the device's file system.</summary>
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }
        public File(File parent, string child) { Path = System.IO.Path.Combine(parent.Path, child); }
        public File(string parent, string child) { Path = System.IO.Path.Combine(parent, child); }
        public string Path { get; }
        /// <summary>
        /// GetFullPath also resolves dot segments, which Java's getAbsolutePath leaves in place.
        /// </summary>
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public string Name => System.IO.Path.GetFileName(Path);
        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);
        public bool IsDirectory => System.IO.Directory.Exists(Path);
        /// <summary>
        /// A path that is an existing file makes CreateDirectory throw here, where Java's mkdirs
        /// returns false.
        /// </summary>
        public bool Mkdirs() { if (IsDirectory) return false; System.IO.Directory.CreateDirectory(Path); return true; }
        public bool Delete()
        {
            if (System.IO.File.Exists(Path)) { System.IO.File.Delete(Path); return true; }
            // A non-empty directory throws an IOException here, where Java's delete returns false.
            if (System.IO.Directory.Exists(Path)) { System.IO.Directory.Delete(Path); return true; }
            return false;
        }
        public override string ToString() => Path;
    }

    /// <summary>Writes bytes to a file; a missing folder fails as on Java.</summary>
    public class FileOutputStream : Java.Lang.Object
    {
        readonly System.IO.FileStream stream;

        public FileOutputStream(string path) : this(path, false) { }
        public FileOutputStream(File file) : this(file.Path, false) { }
        public FileOutputStream(string path, bool append)
        {
            try { stream = new System.IO.FileStream(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create); }
            catch (System.Exception e) { throw new FileNotFoundException(path + ": " + e.Message); }
        }

        public void Write(byte[] buffer) => Write(buffer, 0, buffer.Length);
        public void Write(byte[] buffer, int offset, int count)
        {
            try { stream.Write(buffer, offset, count); }
            catch (System.Exception e) { throw new IOException(e.Message, e); }
        }
        public void Flush() => stream.Flush();
        public void Close() => stream.Dispose();
        protected override void Dispose(bool disposing) { if (disposing) stream.Dispose(); }
    }
}
