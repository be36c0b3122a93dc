/*
 * Builds and reads zip archives entirely in memory with Telerik's ZipArchive. CompressFiles takes
 * a map from path to optional text. An entry with an empty value is read from disk; otherwise the
 * value itself is written as UTF-8. Each entry is stored under the part of its path after the last
 * backslash. DecompressFiles turns an archive back into a map of entry name to bytes, and
 * DecompressConfigFiles decodes those bytes as UTF-8 text. Failures are logged instead of thrown,
 * so callers get an empty array or a partly filled dictionary rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Telerik.Windows.Zip;

namespace BrameVan.Common.Utils
{
    public static class CompressionHelper
    {
        public static byte[] CompressFiles(Dictionary<string, string> Files)
        {
            // Starts empty so that an exception before the archive is complete yields zero bytes
            // rather than partial data.
            byte[] ZippedData = new byte[0];
            try
            {
                using (MemoryStream OutputStream = new MemoryStream())
                {
                    // The third argument keeps OutputStream open once the archive is disposed at
                    // the end of this block, so its bytes can still be read below.
                    using (ZipArchive ZippedFilesArchive = new ZipArchive(OutputStream, ZipArchiveMode.Create, true, null))
                    {
                        foreach (KeyValuePair<string, string> OneFile in Files)
                        {
                            // An empty value means the key is a file path to read. A missing file
                            // yields null, and the entry is then skipped.
                            MemoryStream DataStream = string.IsNullOrEmpty(OneFile.Value) ? GetFileContentStream(OneFile.Key) : GetContentStream(OneFile.Value);
                            // Entries with an empty key are skipped even when text content was
                            // supplied.
                            if (string.IsNullOrEmpty(OneFile.Key) == false && DataStream != null)
                            {
                                string ZipFileName = OneFile.Key;
                                // "C:\logs\app.cfg" becomes "app.cfg", so equal file names from
                                // different folders give entries with the same name.
                                if (ZipFileName.Contains("\\"))
                                {
                                    ZipFileName = ZipFileName.Substring(ZipFileName.LastIndexOf("\\") + 1);
                                }
                                using (ZipArchiveEntry ZippedFileStream = ZippedFilesArchive.CreateEntry(ZipFileName))
                                {
                                    Stream ZippedFileStreamObj = ZippedFileStream.Open();
                                    DataStream.CopyTo(ZippedFileStreamObj);
                                }
                            }
                        }
                    }
                    OutputStream.Flush();
                    OutputStream.Seek(0, SeekOrigin.Begin);
                    ZippedData = OutputStream.ToArray();
                }
            }
            catch (Exception Ex)
            {
                Portable.Utils.MessageLogger.Instance.LogException(Portable.Utils.MessageLogTypes.ERROR, "Exception at CompressionHelper.CompressFiles", Ex);
            }
            return ZippedData;
        }

        /// <summary>
        /// Every path maps to null, so every entry is read from disk. A path listed twice collapses
        /// into one entry because the indexer overwrites.
        /// </summary>
        public static byte[] CompressFiles(List<string> Files)
        {
            Dictionary<string, string> filesMap = new Dictionary<string, string>();
            foreach (var file in Files)
            {
                filesMap[file] = null;
            }
            return CompressFiles(filesMap);
        }

        /// <summary>
        /// An empty input gives an empty dictionary. If decoding stops partway, the entries decoded
        /// so far are returned.
        /// </summary>
        public static Dictionary<string, string> DecompressConfigFiles(byte[] Input)
        {
            Dictionary<string, string> DecompressedConfigFiles = new Dictionary<string, string>();
            Dictionary<string, byte[]> DecompressedFiles = DecompressFiles(Input);
            if (DecompressedFiles == null)
            {
                return DecompressedConfigFiles;
            }
            try
            {
                UTF8Encoding DecompressedUTFEncoder = new UTF8Encoding();
                foreach (KeyValuePair<string, byte[]> OneFile in DecompressedFiles)
                {
                    string DecompFileContent = DecompressedUTFEncoder.GetString(OneFile.Value, 0, OneFile.Value.Length);
                    DecompressedConfigFiles.Add(OneFile.Key, DecompFileContent);
                }
            }
            catch (Exception Ex)
            {
                Portable.Utils.MessageLogger.Instance.LogException(Portable.Utils.MessageLogTypes.ERROR, "Exception at CompressionHelper.DecompressConfigFiles", Ex);
            }
            return DecompressedConfigFiles;
        }

        public static Dictionary<string, byte[]> DecompressFiles(byte[] Input)
        {
            // A zero-length array returns null rather than an empty dictionary, which
            // DecompressConfigFiles checks for.
            if (Input.Length == 0)
            {
                return null;
            }
            Dictionary<string, byte[]> DecompressedFiles = new Dictionary<string, byte[]>();
            try
            {
                using (Stream UnzipFileStreamObj = new MemoryStream(Input))
                {
                    using (ZipArchive TempZipObj = new ZipArchive(UnzipFileStreamObj))
                    {
                        foreach (ZipArchiveEntry ZippedObj in TempZipObj.Entries)
                        {
                            using (MemoryStream DecompMemStreamObj = new MemoryStream())
                            {
                                ZippedObj.Open().CopyTo(DecompMemStreamObj);
                                // Entries are keyed by Name. A repeated name makes Add throw, and
                                // the catch then leaves only the entries read before it.
                                DecompressedFiles.Add(ZippedObj.Name, DecompMemStreamObj.ToArray());
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                Portable.Utils.MessageLogger.Instance.LogException(Portable.Utils.MessageLogTypes.ERROR, "Exception at CompressionHelper.DecompressFiles", Ex);

            }
            return DecompressedFiles;
        }

        /// <summary>
        /// Copies a readable stream into a byte array in 16 KB chunks until Read returns 0. A 40 KB
        /// stream is read as 16, 16 and 8 KB. A null or unreadable stream gives an empty array.
        /// </summary>
        private static byte[] GetContent(Stream StreamObj)
        {
            if (StreamObj == null || StreamObj.CanRead == false)
            {
                return new byte[0];
            }
            byte[] readBuffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int bytesRead;
                while ((bytesRead = StreamObj.Read(readBuffer, 0, readBuffer.Length)) > 0)
                {
                    ms.Write(readBuffer, 0, bytesRead);
                }
                readBuffer = new byte[ms.Length];
                readBuffer = ms.ToArray();
            }
            return readBuffer;
        }
        /// <summary>
        /// Re-encodes a file's text as UTF-8 into a memory stream positioned at its start.
        /// FileShare.ReadWrite lets the file be read while another process has it open for writing.
        /// A missing file returns null, but a failed read returns an empty stream, which
        /// CompressFiles still stores as a zero-byte entry.
        /// </summary>
        private static MemoryStream GetFileContentStream(string FileName)
        {
            if (string.IsNullOrEmpty(FileName) || File.Exists(FileName) == false)
            {
                return null;
            }
            MemoryStream DataStream = new MemoryStream();
            // The parameterless UTF8Encoding emits no byte-order mark, so the entry holds only the
            // text bytes.
            StreamWriter StreamWriterObj = new StreamWriter(DataStream, new UTF8Encoding());
            FileStream UnlockFStream = null;
            
            try
            {
                UnlockFStream = File.Open(FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                using (StreamReader StreamReaderObj = new StreamReader(UnlockFStream))
                {
                    // The reader now owns the file stream, so clearing the local stops the finally
                    // block from disposing it too. The finally only acts when File.Open succeeded
                    // but the StreamReader constructor threw.
                    UnlockFStream = null;
                    StreamWriterObj.Write(StreamReaderObj.ReadToEnd());
                    StreamWriterObj.Flush();
                    // Rewinding is required because the caller's CopyTo reads from the current
                    // position, which after writing is the end.
                    DataStream.Seek(0, SeekOrigin.Begin);
                }
            }
            catch (Exception Ex)
            {
                Portable.Utils.MessageLogger.Instance.LogException(Portable.Utils.MessageLogTypes.ERROR, "Exception at CompressionHelper.GetFileContentStream, FileName: " + FileName, Ex);
            }
            finally
            {
                if (UnlockFStream != null) { UnlockFStream.Dispose(); }
            }
            
            return DataStream;
        }

        /// <summary>
        /// Same UTF-8 stream as GetFileContentStream, but built from in-memory text; empty text
        /// returns null.
        /// </summary>
        private static MemoryStream GetContentStream(string Content)
        {
            if (string.IsNullOrEmpty(Content))
            {
                return null;
            }
            MemoryStream DataStream = new MemoryStream();
            StreamWriter StreamWriterObj = new StreamWriter(DataStream, new UTF8Encoding());
            StringReader StringReaderObj = new StringReader(Content);
            StreamWriterObj.Write(StringReaderObj.ReadToEnd());
            StreamWriterObj.Flush();
            DataStream.Seek(0, SeekOrigin.Begin);
            return DataStream;
        }
    }
}
