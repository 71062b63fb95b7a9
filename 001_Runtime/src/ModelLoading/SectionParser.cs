/*
 * Parses a model container held fully in memory, in two steps. ReadHeader checks the magic and
 * reads the fixed 40-byte header (4 + 4 + 16 + 8 + 8). ReadSectionsAsync then walks the section
 * table that the header points to. The header must be read first, because its table offset and
 * length bound the walk. The walk runs through ModelLoader.RunAsync with the caller's token. It
 * returns the entries in file order, each numbered by its place in the list.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ModelLoading
{
    /// <summary>
    /// Reads a model container (little-endian):
    /// header = "XRGC", uint32 version, 16 ASCII checksum characters, int64 section table offset, int64 section table length;
    /// section table entry = uint16 name length, UTF-8 name, int64 offset, int64 length, byte flags (1 = deflate-compressed).
    /// </summary>
    internal static class SectionParser
    {
        public const int HeaderSize = 40;
        public const byte CompressedFlag = 1;
        public static readonly byte[] Magic = Encoding.ASCII.GetBytes("XRGC");

        public static ModelHeader ReadHeader(byte[] data)
        {
            // Data shorter than 40 bytes, or a wrong magic, fails before any field is read, so the
            // fixed reads at 4, 8, 24 and 32 stay in bounds.
            if (data.Length < HeaderSize || !data.AsSpan(0, 4).SequenceEqual(Magic))
            {
                throw new InvalidDataException("[SectionParser][ReadHeader] Not a model container");
            }
            return new ModelHeader
            {
                Version = BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(4)),
                Checksum = Encoding.ASCII.GetString(data, 8, 16),
                SectionTableOffset = BinaryPrimitives.ReadInt64LittleEndian(data.AsSpan(24)),
                SectionTableLength = BinaryPrimitives.ReadInt64LittleEndian(data.AsSpan(32))
            };
        }

        public static Task<List<ModelSection>> ReadSectionsAsync(ModelHeader header, byte[] data, CancellationToken token)
        {
            return ModelLoader.RunAsync(() =>
            {
                List<ModelSection> sections = new List<ModelSection>();
                // Offset and length are cast to int, so the walk works only for tables whose
                // offset and end fit in an int. For example, offset 40 with length 60 walks
                // positions 40 up to 100.
                int position = (int) header.SectionTableOffset;
                int end = position + (int) header.SectionTableLength;
                // On cancellation, the loop stops between entries and returns the entries read so
                // far.
                while (position < end && !token.IsCancellationRequested)
                {
                    int nameLength = BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(position));
                    ModelSection section = new ModelSection();
                    section.Index = sections.Count;
                    section.Name = Encoding.UTF8.GetString(data, position + 2, nameLength);
                    // An entry takes 2 + name length + 17 bytes: a 5-byte name advances 7 bytes
                    // here and 17 below, 24 in total.
                    position += 2 + nameLength;
                    section.Offset = BinaryPrimitives.ReadInt64LittleEndian(data.AsSpan(position));
                    section.Length = BinaryPrimitives.ReadInt64LittleEndian(data.AsSpan(position + 8));
                    // Only the low bit of the flags byte is tested; the other bits are ignored.
                    section.IsCompressed = (data[position + 16] & CompressedFlag) != 0;
                    position += 17;
                    sections.Add(section);
                }
                return sections;
            }, token);
        }
    }
}
