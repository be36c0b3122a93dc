/*
 * Compresses and decompresses data with SharpZipLib. Deflate data goes through Deflater and
 * Inflater into caller-sized arrays. Gzip streams are read into a growing buffer and returned as
 * bytes or as an ISO-8859-1 string. Each method builds its own compressor or stream, so the class
 * keeps no state between calls and needs no call order. Every method catches all exceptions, logs
 * them through MessageLogger, and reports failure as false or null instead of throwing.
 */
using BrameVan.Portable.Utils;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BrameVan.Common.GridAPI
{
    struct ABCDStruct
    {
        public uint A;
        public uint B;
        public uint C;
        public uint D;

    }
    public class ZipHelper
    {
        public ZipHelper()
        {
        }



        /// <summary>
        /// Success means the whole compressed form fit in outputData. The number of bytes written
        /// is not returned, so outputData must be large enough to hold the output.
        /// </summary>
        public bool Compress(byte[] inputData, byte[] outputData)
        {
            try
            {
                ICSharpCode.SharpZipLib.Zip.Compression.Deflater compressor = new ICSharpCode.SharpZipLib.Zip.Compression.Deflater();
                compressor.SetInput(inputData);
                // Finish must come before Deflate so that the single Deflate call flushes all
                // input and ends the stream; without it IsFinished would not become true.
                compressor.Finish();
                // Output that does not fit in outputData is reported as false, and the caller
                // is never told how many bytes were written.
                compressor.Deflate(outputData);
                if (!compressor.IsFinished)
                {
                    return false;
                }
            }
            catch (Exception exc)
            {
                string error = "Caught exception while decompressing the data. Error Message = ";
                error += exc.Message;

                MessageLogger.Instance.LogException(MessageLogTypes.Error, "Exception at ZipHelper.Compress: ", exc);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Expects data in the format a default Deflater writes, as Compress produces. Returns true
        /// only when at least one byte came out and nothing remains beyond outputData. The
        /// decompressed length itself is not returned.
        /// </summary>
        public bool Decompress(byte[] inputData, byte[] outputData)
        {
            try
            {
                ICSharpCode.SharpZipLib.Zip.Compression.Inflater decompressor = new ICSharpCode.SharpZipLib.Zip.Compression.Inflater();
                decompressor.SetInput(inputData);
                int decompressedSize = 0;

                decompressedSize = decompressor.Inflate(outputData);
                // Zero output, for example from empty input, counts as failure.
                if (decompressedSize == 0)
                {
                    return false;
                }
                // Output that does not fit in outputData is reported as failure.
                if (decompressor.Inflate(new byte[1]) > 0)
                {
                    return false;
                }
            }
            catch (Exception exc)
            {
                string error = "Caught exception while decompressing the data. Error Message = ";
                error += exc.Message;
                MessageLogger.Instance.LogException(MessageLogTypes.Error, "Exception at ZipHelper.Decompress: ", exc);
                return false;
            }


            return true;
        }

        /// <summary>
        /// On success outputString holds the gzip payload decoded as ISO-8859-1, which maps each
        /// byte to one char, so every byte value 0 to 255 survives. On failure outputString keeps
        /// its previous value.
        /// </summary>
        public bool Decompress(Stream responseStream, long outputLen, ref string outputString)
        {
            try
            {
                Stream decompressedStream = new ICSharpCode.SharpZipLib.GZip.GZipInputStream(responseStream);

                System.Text.Encoding responseEncoding = System.Text.Encoding.GetEncoding("ISO-8859-1");

                int bufferSize = 1024;
                byte[] buffer = new byte[bufferSize];
                int totalDataSize = 0;
                int curReadSize = 0;

                // Read stream in a loop to make sure it got decompressed
                while ((curReadSize = decompressedStream.Read(buffer, totalDataSize, (buffer.Length - totalDataSize))) > 0)
                {
                    totalDataSize += curReadSize;
                    if (totalDataSize == buffer.Length)
                    {
                        // A full buffer does not show whether data remains, so one byte is probed.
                        // A result of -1 means the payload was exactly buffer.Length bytes, such
                        // as 1024, and the whole buffer is decoded without a copy.
                        int lastByteRead = decompressedStream.ReadByte();
                        if (lastByteRead == -1)
                        {
                            outputString = responseEncoding.GetString(buffer, 0, buffer.Length);
                            return true;
                        }

                        // Create a new buffer to hold 2x the previous content
                        byte[] newBuffer = new byte[buffer.Length * 2];
                        Array.Copy(buffer, newBuffer, buffer.Length); // Copy the previous byte[] to the new one;
                        // Write the extra byte to the new buffer
                        newBuffer[totalDataSize] = (byte)lastByteRead;
                        buffer = newBuffer;
                        totalDataSize++;
                    }
                }
                // Trims the buffer to the bytes actually read, so an empty gzip payload yields an
                // empty string.
                byte[] dataBytes = new byte[totalDataSize];
                Array.Copy(buffer, dataBytes, totalDataSize);

                outputString = responseEncoding.GetString(dataBytes, 0, dataBytes.Length);
                return true;
            }
            catch (Exception exc)
            {
                string error = "Caught exception while decompressing the data. Error Message = ";
                error += exc.Message;

                MessageLogger.Instance.LogException(MessageLogTypes.Error, "Exception at ZipHelper.Decompress2: ", exc);
                return false;
            }
        }

        /// <summary>
        /// Same growth loop as the string overload, but returns the raw bytes. Null signals
        /// failure, while an empty gzip payload gives an empty array.
        /// </summary>
        public byte[] Decompress(Stream responseStream, long outputLen)
        {
            try
            {

                // This class imports data using Content-Encoding: gzip
                Stream decompressedStream = new ICSharpCode.SharpZipLib.GZip.GZipInputStream(responseStream);

                int bufferSize = 1024;
                byte[] buffer = new byte[bufferSize];
                int totalDataSize = 0;
                int curReadSize = 0;

                // Read stream in a loop to make sure it got decompressed
                while ((curReadSize = decompressedStream.Read(buffer, totalDataSize, (buffer.Length - totalDataSize))) > 0)
                {
                    totalDataSize += curReadSize;
                    if (totalDataSize == buffer.Length)
                    {
                        int lastByteRead = decompressedStream.ReadByte();
                        if (lastByteRead == -1)
                        {
                            // The buffer is exactly filled here, so it is returned as it is and
                            // its length equals the payload length.
                            return buffer;
                        }

                        // Create a new buffer to hold 2x the previous content
                        byte[] newBuffer = new byte[buffer.Length * 2];
                        Array.Copy(buffer, newBuffer, buffer.Length); // Copy the previous byte[] to the new one;
                        // Write the extra byte to the new buffer
                        newBuffer[totalDataSize] = (byte)lastByteRead;
                        buffer = newBuffer;
                        totalDataSize++;
                    }
                }
                byte[] dataBytes = new byte[totalDataSize];
                Array.Copy(buffer, dataBytes, totalDataSize);

                return dataBytes;
            }
            catch (Exception exc)
            {
                string error = "Caught exception while decompressing the data. Error Message = ";
                error += exc.Message;

                MessageLogger.Instance.LogException(MessageLogTypes.Error, "Exception at ZipHelper.Decompress3: ", exc);
                return null;
            }
        }

    }
}
