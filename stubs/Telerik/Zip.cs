// Stand-in for the outside UI control library: its zip archive types, handing the work to
// System.IO.Compression.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Compression = System.IO.Compression;

namespace Telerik.Windows.Zip
{
    public enum ZipArchiveMode
    {
        Read,
        Create,
        Update
    }

    public class ZipArchive : IDisposable
    {
        private readonly Compression.ZipArchive archive;

        public ZipArchive(Stream stream) : this(stream, ZipArchiveMode.Read, false, null) { }

        public ZipArchive(Stream stream, ZipArchiveMode mode, bool leaveOpen, Encoding entryNameEncoding)
        {
            archive = new Compression.ZipArchive(stream, (Compression.ZipArchiveMode)(int)mode, leaveOpen, entryNameEncoding);
        }

        public IEnumerable<ZipArchiveEntry> Entries
        {
            get { return archive.Entries.Select(e => new ZipArchiveEntry(e)).ToList(); }
        }

        public ZipArchiveEntry CreateEntry(string entryName) { return new ZipArchiveEntry(archive.CreateEntry(entryName)); }

        public void Dispose() { archive.Dispose(); }
    }

    /// <summary>One file in the archive. Disposing it closes the stream that Open returned.</summary>
    public class ZipArchiveEntry : IDisposable
    {
        private readonly Compression.ZipArchiveEntry entry;
        private Stream opened;

        internal ZipArchiveEntry(Compression.ZipArchiveEntry entry) { this.entry = entry; }

        public string FullName { get { return entry.FullName; } }
        public string Name { get { return entry.Name; } }

        public Stream Open() { return opened = entry.Open(); }

        public void Dispose()
        {
            if (opened != null) opened.Dispose();
            opened = null;
        }
    }
}
