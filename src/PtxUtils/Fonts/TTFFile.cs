using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace PtxUtils.Fonts
{
    // aggregates from several tables.
    public class TTFFile
    {
        /// <summary>
        /// Key for a pseudo entry; it is longer than four characters, so it cannot clash with a
        /// real table tag.
        /// </summary>
        private const string TABLE_DIRECTORY = "tableDirectory";
        private const string NAME = "name";

        /// <summary>
        /// Keyed by the four-character table tag decoded as Latin-1, plus the TABLE_DIRECTORY
        /// pseudo entry.
        /// </summary>
        private Dictionary<string, TTFDirTabEntry> _dirTabs;

		private string _notice;
		private string _postScriptName;

        [XmlIgnore]
		public string FullName { get; private set; }

        public List<string> FamilyNames { get; } = new List<string>();

        public List<string> PreferredFamilyNames { get; } = new List<string>();

        [XmlIgnore]
        public string SubFamilyName { get; private set; }

        [XmlIgnore]
        public string Version { get; private set; }

        public void ReadFont(FontFileReader reader)
        {
            ReadDirTabs(reader);
            ReadName(reader);
        }

        private void ReadDirTabs(FontFileReader reader)
        {
            reader.ReadTTFULong(); // Type of font for CFF (ie OTF) or TrueType font version (0x00010000 or 0x74727565)
            uint numTables = reader.ReadTTFUShort();

            // Skips the three 16-bit binary-search fields.
            reader.Skip(6); // searchRange, entrySelector, rangeShift

            // The extra slot holds the pseudo entry; Add throws if a tag appears twice.
            _dirTabs = new Dictionary<string, TTFDirTabEntry>((int)numTables + 1);
            for (var i = 0; i < numTables; i++)
            {
                var dir = new TTFDirTabEntry();
				string tag = dir.Read(reader);
                _dirTabs.Add(tag, dir);
            }
            // The pseudo entry has offset zero and length equal to the current position, so it
            // spans header and directory: 10 tables give 12 + 10 × 16 = 172 bytes.
            _dirTabs.Add(TABLE_DIRECTORY, new TTFDirTabEntry(0, reader.CurrentPos));
        }

        /// <summary>
        /// Returns false without moving the stream when the table is absent.
        /// </summary>
        private bool SeekTab(FontFileReader reader, string tableName)
        {
            TTFDirTabEntry ent;
            _dirTabs.TryGetValue(tableName, out ent);
            if (ent == null)
                return false;
            reader.SeekSet(ent.Offset);
            return true;
        }

        private void ReadName(FontFileReader reader)
        {
            // read name table records.
            SeekTab(reader, NAME);

            // The name table header is format (ignored), record count and string-storage offset
            // relative to the table start. A table at 1000 with offset 60 puts strings at 1060 and
            // the first record at 1006.
            uint tableOffset = reader.CurrentPos;
            reader.ReadTTFUShort();
            uint count = reader.ReadTTFUShort();
            uint stringOffset = reader.ReadTTFUShort() + tableOffset;
            tableOffset += 6;
            // Each record is 12 bytes. The loop seeks back to the record every pass, because
            // reading a string moves the stream.
            while (count-- > 0)
            {
                reader.SeekSet(tableOffset);
                uint platformID = reader.ReadTTFUShort();
                uint encodingID = reader.ReadTTFUShort();
                uint languageID = reader.ReadTTFUShort();
                uint nameID = reader.ReadTTFUShort();
                uint len = reader.ReadTTFUShort();

                if (platformID == (uint)PlatformId.ID_MAC || platformID == (uint)PlatformId.ID_MS)
                {
                    if (encodingID == (uint)EncodingId.DEFAULT_ENC || encodingID == (uint)EncodingId.V1_1)
                    {
                        // The record's last field, the string's offset within storage, is read
                        // only for accepted records.
                        reader.SeekSet(stringOffset + reader.ReadTTFUShort());

                        string value;
                        // Microsoft strings are decoded as UTF-16BE; Mac strings use the
                        // first-byte check.
                        if (platformID == (uint)PlatformId.ID_MS)
                            value = reader.ReadTTFString(len, encodingID);
                        else
                            value = reader.ReadTTFString(len);

                        switch (nameID)
                        {
                            case (uint)NameId.COPYRIGHT:
                                if (string.IsNullOrEmpty(_notice))
                                    _notice = value;
                                break;
                            case (uint)NameId.FONT_FAM:
                                if (!FamilyNames.Contains(value))
                                    FamilyNames.Add(value);
                                break;
                            case (uint)NameId.PREF_FAM:
                                if (!PreferredFamilyNames.Contains(value))
                                    PreferredFamilyNames.Add(value);
                                break;
                            case (uint)NameId.FONT_SUBFAM:
                                if (string.IsNullOrEmpty(SubFamilyName))
                                    SubFamilyName = value;
                                break;
                            case (uint)NameId.FULL_NAME:
                                // MS has two full names - US language is preferred for labeling the EBDT table
                                if (string.IsNullOrEmpty(FullName) ||
                                    (platformID == (uint)PlatformId.ID_MS && languageID == 1033 /*US-English*/))
                                    FullName = value;
                                break;
                            case (uint)NameId.VERSION:
                                if (string.IsNullOrEmpty(Version))
                                    Version = value;
                                break;
                            case (uint)NameId.PS_NAME:
                                if (string.IsNullOrEmpty(_postScriptName))
                                    _postScriptName = value;
                                break;
                            default:
                                break;
                        }
                    }
                }

                tableOffset += 12;
            }
        }

        /// <summary>
        /// One 16-byte directory record: a four-byte tag, a skipped checksum, then offset and
        /// length.
        /// </summary>
        private sealed class TTFDirTabEntry
        {
            private readonly byte[] tag = new byte[4];
            private ulong _offset;
            private ulong _length;

            public TTFDirTabEntry()
            {
            }

            public TTFDirTabEntry(ulong offset, ulong length)
            {
                _offset = offset;
                _length = length;
            }

            public ulong Length { get { return _length; } }
            public ulong Offset { get { return _offset; } }

            public string Read(FontFileReader reader)
            {
                tag[0] = reader.ReadTTFByte();
                tag[1] = reader.ReadTTFByte();
                tag[2] = reader.ReadTTFByte();
                tag[3] = reader.ReadTTFByte();
                reader.Skip(4); // TTF checksum
                _offset = reader.ReadTTFULong();
                _length = reader.ReadTTFULong();
                return Encoding.GetEncoding("ISO-8859-1").GetString(tag);
            }
            public override string ToString()
            {
                return "Read dir tab [" + tag[0] + " " + tag[1] + " " + tag[2] + " " + tag[3] + "] offset: " +
                        _offset + " bytesToUpload: " + _length + " name: " + tag;
            }
        }

        /// <summary>
        /// Values match the numeric IDs stored in name records; only some of them are used.
        /// </summary>
        private enum EncodingId { DEFAULT_ENC = 0, V1_1 = 1, ISO10646 = 2, UNICODE2_BMP = 3, UNICODE2_NONBMP = 4, UNICODE_VAR = 5, FULL_UNICODE = 6 };
        private enum NameId { COPYRIGHT = 0, FONT_FAM = 1, FONT_SUBFAM = 2, UNIQUE_SUBFAM = 3, FULL_NAME = 4, VERSION = 5, PS_NAME = 6, TRADEMARK = 7,
            MFG_NAME = 8, DESIGNER = 9, DESC = 10, VENDOR_URL = 11, DESIGNER_URL = 12, LICENSE_DESC = 13, LICENSE_URL = 14, NAME_RSVD = 15, 
            PREF_FAM = 16, PREF_SUBFAM = 17, COMPAT_FULL_NAME = 18, SAMPLE_TXT = 19 };
        private enum PlatformId { ID_UNICODE = 0, ID_MAC = 1, ID_RESERVED = 2, ID_MS = 3 };

    }
}
