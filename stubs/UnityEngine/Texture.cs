// Stand-in for Unity's engine: textures, sprites and fonts (blank placeholders with sizes and names).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture : Object
    {
        protected int _width;
        protected int _height;

        public virtual int width => _width;
        public virtual int height => _height;
    }

    // Its pixels are always blank (transparent black): nothing renders here.
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// The textureFormat and mipChain arguments are ignored here. Unity allocates the texture
        /// in that format, and with mipmaps when mipChain is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            _width = width;
            _height = height;
        }

        // Copies screen pixels; the screen is as blank as the texture.
        public void ReadPixels(Rect source, int destX, int destY) { }

        // A real 8-bit RGBA PNG of the (blank) pixels.
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            using (var zlib = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                // Each row: filter byte 0, then width * 4 zero bytes.
                var row = new byte[1 + _width * 4];
                for (int y = 0; y < _height; y++) zlib.Write(row, 0, row.Length);
            }

            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var header = new byte[13];
            writeBigEndian(header, 0, (uint)_width);
            writeBigEndian(header, 4, (uint)_height);
            header[8] = 8;  // bit depth
            header[9] = 6;  // colour type RGBA
            writeChunk(png, "IHDR", header);
            writeChunk(png, "IDAT", raw.ToArray());
            writeChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        // Reads the size from a PNG's header; the pixels stay blank.
        public bool LoadImage(byte[] data)
        {
            // Only PNG data is accepted, and only its size is read. Unity's LoadImage also takes
            // JPG data and decodes the pixels into the texture.
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != 0x50 || data[2] != 0x4E || data[3] != 0x47) return false;
            if (data[12] != 'I' || data[13] != 'H' || data[14] != 'D' || data[15] != 'R') return false;
            _width = (int)readBigEndian(data, 16);
            _height = (int)readBigEndian(data, 20);
            return true;
        }

        private static void writeChunk(Stream stream_, string type_, byte[] data_)
        {
            var length = new byte[4];
            writeBigEndian(length, 0, (uint)data_.Length);
            stream_.Write(length, 0, 4);
            var typeBytes = new byte[] { (byte)type_[0], (byte)type_[1], (byte)type_[2], (byte)type_[3] };
            stream_.Write(typeBytes, 0, 4);
            stream_.Write(data_, 0, data_.Length);
            uint crc = Crc32.update(0xFFFFFFFFu, typeBytes);
            crc = Crc32.update(crc, data_) ^ 0xFFFFFFFFu;
            var crcBytes = new byte[4];
            writeBigEndian(crcBytes, 0, crc);
            stream_.Write(crcBytes, 0, 4);
        }

        private static void writeBigEndian(byte[] buffer_, int offset_, uint value_)
        {
            buffer_[offset_] = (byte)(value_ >> 24);
            buffer_[offset_ + 1] = (byte)(value_ >> 16);
            buffer_[offset_ + 2] = (byte)(value_ >> 8);
            buffer_[offset_ + 3] = (byte)value_;
        }

        private static uint readBigEndian(byte[] buffer_, int offset_)
            => (uint)(buffer_[offset_] << 24 | buffer_[offset_ + 1] << 16 | buffer_[offset_ + 2] << 8 | buffer_[offset_ + 3]);

        // CRC-32 (ISO 3309) that PNG chunks carry.
        private static class Crc32
        {
            private static readonly uint[] _table = makeTable();

            private static uint[] makeTable()
            {
                var table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                return table;
            }

            public static uint update(uint crc_, byte[] data_)
            {
                foreach (byte b in data_) crc_ = _table[(crc_ ^ b) & 0xFF] ^ (crc_ >> 8);
                return crc_;
            }
        }
    }

    public class Sprite : Object
    {
        private Sprite() { }

        public static Sprite Create(Texture2D texture_, Rect rect_, Vector2 pivot_)
        {
            // All three arguments are dropped, so the sprite keeps no texture, rect or pivot,
            // unlike Unity's sprites.
            return new Sprite();
        }
    }

    public class Font : Object
    {
        public Font(string name_)
        {
            name = name_;
        }
    }
}
