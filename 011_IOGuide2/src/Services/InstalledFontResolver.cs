/*
 * Maps PDFsharp font requests to TrueType files found under a set of folders. On first use, every
 * .ttf file below those folders is read once for its family name and macStyle bits and stored
 * under a face name of "family|" plus "B" and/or "I". ResolveTypeface picks a family, falling back
 * to a sans-serif one, then looks for the nearest listed face and flags the styles PDFsharp must
 * simulate. GetFont then reads the file behind a face name returned earlier.
 */
using System.Text;
using PdfSharp.Fonts;

namespace IOGuide2.Services
{
    /// <summary>
    /// Resolves the fonts of PDF documents to the TrueType files installed in the given folders: by family name, else
    /// the plainest sans-serif family there is; bold and italic are simulated where the family has no such face.
    /// </summary>
    internal class InstalledFontResolver : IFontResolver
    {
        private readonly Lazy<Dictionary<string, string>> _faces;

        public InstalledFontResolver(params string[] directories)
        {
            // The scan waits for the first resolve or font read, so building the resolver touches
            // no disk. Lazy's default mode runs it once even when first calls race.
            _faces = new Lazy<Dictionary<string, string>>(() => FindFaces(directories));
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            var faces = _faces.Value;
            // A family counts as present only if its regular face "Name|" exists, so a family
            // listed with only bold faces also falls back.
            if (!faces.ContainsKey(GetFaceName(familyName, false, false)))
            {
                // Regular faces whose family contains "Sans" (case-sensitive) come first, then the
                // shortest name. For example, "DejaVu Sans" is picked before "Arial", and "Noto
                // Sans" before "DejaVu Sans".
                familyName = faces.Keys.Where(x => x.EndsWith("|")).Select(x => x.TrimEnd('|'))
                    .OrderBy(x => x.Contains("Sans") ? 0 : 1).ThenBy(x => x.Length).FirstOrDefault();
            }

            // Tries the exact style, then drops italic, then bold, then both. A bold-italic
            // request for a family with only regular and italic faces ends at "Family|I", with
            // bold simulated.
            foreach (var (faceBold, faceItalic) in new[] { (bold, italic), (bold, false), (false, italic), (false, false) })
            {
                var faceName = GetFaceName(familyName, faceBold, faceItalic);
                if (faces.ContainsKey(faceName))
                {
                    // Simulation is asked only for a style that was requested but is missing from
                    // the face found.
                    return new FontResolverInfo(faceName, bold && !faceBold, italic && !faceItalic);
                }
            }
            // Null when the chosen family has no face in any of the four styles.
            return null;
        }

        /// <summary>
        /// faceName must be a key of the scan; the file is read from disk on every call.
        /// </summary>
        public byte[] GetFont(string faceName) => File.ReadAllBytes(_faces.Value[faceName]);

        /// <summary>
        /// ("Arial", true, false) gives "Arial|B"; the dictionary compares keys ignoring case.
        /// </summary>
        private static string GetFaceName(string familyName, bool bold, bool italic) => $"{familyName}|{(bold ? "B" : "")}{(italic ? "I" : "")}";

        private static Dictionary<string, string> FindFaces(string[] directories)
        {
            // Ignoring case lets "arial" match a face read as "Arial".
            var faces = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Missing folders are skipped and subfolders are searched.
            foreach (var file in directories.Where(Directory.Exists).SelectMany(x => Directory.EnumerateFiles(x, "*.ttf", SearchOption.AllDirectories)))
            {
                try
                {
                    var faceName = ReadFaceName(file);
                    // The first file found for a face wins. Later duplicates are ignored, in
                    // folder order and then enumeration order.
                    if (!faces.ContainsKey(faceName))
                    {
                        faces[faceName] = file;
                    }
                }
                catch (Exception)
                {
                    // Not a TrueType file this reader knows: the font is left out.
                }
            }
            return faces;
        }

        /// <summary>
        /// The family name (name table, name 1) and the style (head table, macStyle) of a TrueType file.
        /// </summary>
        private static string ReadFaceName(string file)
        {
            // TrueType stores numbers big-endian, so both helpers assemble bytes high byte first.
            using var reader = new BinaryReader(File.OpenRead(file));
            ushort ReadUInt16() => (ushort)(reader.ReadByte() << 8 | reader.ReadByte());
            uint ReadUInt32() => (uint)ReadUInt16() << 16 | ReadUInt16();

            // Offset 4 of the offset table holds the number of tables.
            reader.BaseStream.Position = 4;
            int tableCount = ReadUInt16();
            var tables = new Dictionary<string, uint>();
            for (int i = 0; i < tableCount; i++)
            {
                // Table records start at byte 12 and are 16 bytes each: the tag, a checksum
                // (skipped), the offset, then the length.
                reader.BaseStream.Position = 12 + 16 * i;
                var tag = Encoding.ASCII.GetString(reader.ReadBytes(4));
                reader.ReadBytes(4);
                tables[tag] = ReadUInt32();
            }

            // macStyle lies 44 bytes into the head table; bit 0 is bold and bit 1 is italic.
            reader.BaseStream.Position = tables["head"] + 44;
            var macStyle = ReadUInt16();

            var name = tables["name"];
            // The name table header holds format, count and a string offset relative to the table
            // start.
            reader.BaseStream.Position = name + 2;
            int count = ReadUInt16();
            long strings = name + ReadUInt16();
            string family = null;
            for (int i = 0; i < count && family is null; i++)
            {
                // Name records follow the 6-byte header, 12 bytes each: platform, encoding,
                // language, name ID, length and offset.
                reader.BaseStream.Position = name + 6 + 12 * i;
                var (platform, _, _, nameId, length, offset) = (ReadUInt16(), ReadUInt16(), ReadUInt16(), ReadUInt16(), ReadUInt16(), ReadUInt16());
                // Takes the first name ID 1 on the Unicode or Windows platform, whose strings are
                // UTF-16 big-endian; Macintosh records are passed over.
                if (nameId == 1 && (platform == 3 || platform == 0))
                {
                    reader.BaseStream.Position = strings + offset;
                    family = Encoding.BigEndianUnicode.GetString(reader.ReadBytes(length));
                }
            }
            // A missing head or name table throws KeyNotFoundException, and a missing family
            // throws InvalidDataException; FindFaces catches both and leaves the file out.
            return GetFaceName(family ?? throw new InvalidDataException(file), (macStyle & 1) != 0, (macStyle & 2) != 0);
        }
    }
}
