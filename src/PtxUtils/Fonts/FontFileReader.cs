/*
 * Wraps a read-only file stream with big-endian readers for the integer and string fields of a
 * font file. ReadTTF opens the file, lets TTFFile pull its tables through these methods, then
 * closes the stream.
 */
using System;
using System.IO;
using System.Text;

namespace PtxUtils.Fonts
{
    public class FontFileReader : IDisposable
    {
        private readonly FileStream _stream;

        private FontFileReader(string fileName)
        {
            _stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
        }

        public void Dispose()
        {
            _stream.Dispose();
        }

        public static TTFFile ReadTTF(string path)
        {
            TTFFile ttf = new TTFFile();
            using (FontFileReader reader = new FontFileReader(path))
            {
                ttf.ReadFont(reader);
            }
            return ttf;
        }

        public byte ReadTTFByte()
        {
            // At end of stream ReadByte's -1 casts to 255.
            return (byte)_stream.ReadByte();
        }

        public uint ReadTTFUByte()
        {
            return (uint)_stream.ReadByte();
        }

        public void SeekSet(ulong offset)
        {
            _stream.Seek((long)offset, SeekOrigin.Begin);
        }

        public void Skip(uint add)
        {
            SeekSet((ulong)_stream.Position + add);
        }

        public ulong ReadTTFULong()
        {
            // Addition binds tighter than shift, so each byte is added and then shifted: bytes 00
            // 01 00 00 give 0x00010000.
            return ((((ulong)ReadTTFUByte() << 8) + ReadTTFUByte() << 8) + ReadTTFUByte() << 8) + ReadTTFUByte();			
        }

        public uint ReadTTFUShort()
        {
            // Bytes 01 02 give 258.
            return (ReadTTFUByte() << 8) + ReadTTFUByte();
        }

        public uint CurrentPos
        {
            get { return (uint)_stream.Position; }
        }

        public string ReadTTFString(uint len)
        {
            byte[] bytes = new byte[len];
            _stream.Read(bytes, 0, (int)len);
            // A leading zero byte is taken as UTF-16BE, so 00 41 reads "A"; otherwise the bytes
            // are read as Latin-1.
            string encodingName = (bytes.Length > 0 && bytes[0] == 0) ? "UTF-16BE" : "ISO-8859-1";
            return Encoding.GetEncoding(encodingName).GetString(bytes);
        }

        public string ReadTTFString(uint len, uint encodingID)
        {
            byte[] bytes = new byte[len];
            _stream.Read(bytes, 0, (int)len);
            // Decodes as UTF-16BE whatever encodingID holds.
            return Encoding.GetEncoding("UTF-16BE").GetString(bytes);
        }
    }
}
