// Builds model containers, mesh sections and textures in the format that SectionParser and ColliderLoader read.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using BitMiracle.LibJpeg;

namespace Tests.Runtime.Model
{
    /// <summary>
    /// Every helper returns a new array; only WriteTemp writes anything to disk.
    /// </summary>
    internal static class ModelFiles
    {
        /// <summary>The header checksum that ModelLoader expects for a hash code.</summary>
        public static string Checksum(string hashCode)
        {
            // Lower-case hex of the MD5 of the UTF-8 hash code, 32 characters long.
            string hash = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(hashCode))).ToLowerInvariant();
            // Keeps characters 0–3, 6–7, 10–13, 18–21 and 24–25 of that hex: 4 + 2 + 4 + 4 + 2 =
            // 16 characters, which exactly fill the header's checksum field.
            return hash.Substring(0, 4) + hash.Substring(6, 2) + hash.Substring(10, 4) + hash.Substring(18, 4) + hash.Substring(24, 2);
        }

        /// <summary>A container: header, section table, then the sections in order; compressed ones are deflated.</summary>
        public static byte[] Container(string checksum, params (string Name, byte[] Data, bool Compress)[] sections)
        {
            List<byte[]> bodies = new List<byte[]>();
            MemoryStream table = new MemoryStream();
            BinaryWriter tableWriter = new BinaryWriter(table);
            foreach ((string name, byte[] data, bool compress) in sections)
            {
                // Bodies are deflated first, because the table records each body's stored length
                // and the offsets follow from those lengths.
                bodies.Add(compress ? Deflate(data) : data);
            }
            int tableLength = 0;
            foreach ((string name, byte[] data, bool compress) in sections)
            {
                // Each table entry is a 2-byte name length, the UTF-8 name, an 8-byte offset, an
                // 8-byte length and a 1-byte compressed flag, so 2 + name + 17 bytes. For
                // root.json that is 2 + 9 + 17 = 28.
                tableLength += 2 + Encoding.UTF8.GetByteCount(name) + 17;
            }
            // The header is 4 (magic) + 4 (version) + 16 (checksum) + 8 (table offset) + 8 (table
            // length) = 40 bytes, so the first body starts right after the table.
            long offset = 40 + tableLength;
            for (int i = 0; i < sections.Length; i++)
            {
                byte[] name = Encoding.UTF8.GetBytes(sections[i].Name);
                // BinaryWriter writes every field little-endian.
                tableWriter.Write((ushort) name.Length);
                tableWriter.Write(name);
                tableWriter.Write(offset);
                tableWriter.Write((long) bodies[i].Length);
                tableWriter.Write((byte) (sections[i].Compress ? 1 : 0));
                // Bodies follow each other with no padding, so each offset is the previous offset
                // plus the previous stored length.
                offset += bodies[i].Length;
            }
            MemoryStream file = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(file);
            writer.Write(Encoding.ASCII.GetBytes("XRGC"));
            writer.Write(1u);
            // Short checksums are padded with spaces and long ones are cut, so the field is always
            // 16 bytes.
            writer.Write(Encoding.ASCII.GetBytes(checksum.PadRight(16).Substring(0, 16)));
            // The section table starts right after the 40-byte header.
            writer.Write(40L);
            writer.Write((long) tableLength);
            writer.Write(table.ToArray());
            foreach (byte[] body in bodies)
            {
                writer.Write(body);
            }
            return file.ToArray();
        }

        /// <summary>The file padded with zeros to 256 KiB: ModelLoader reads that much first, and a file source must hold it.</summary>
        public static byte[] Padded(byte[] file)
        {
            // 262144 bytes is 256 KiB. A longer file is copied unchanged, and a shorter one gets
            // trailing zeros.
            byte[] padded = new byte[Math.Max(file.Length, 262144)];
            file.CopyTo(padded, 0);
            return padded;
        }

        /// <summary>Writes the file, padded, to a temporary path.</summary>
        public static string WriteTemp(byte[] file)
        {
            // A random name keeps parallel tests from sharing a file.
            string path = Path.Combine(Path.GetTempPath(), "model-" + Guid.NewGuid().ToString("N") + ".xrg");
            File.WriteAllBytes(path, Padded(file));
            return path;
        }

        /// <summary>A mesh section: positions and normals as x,y,z triples (right-handed), one UV set of u,v pairs, indices.</summary>
        public static byte[] Mesh(float[] positions, float[] normals, float[] uvs, int[] indices, string materialJson = null)
        {
            byte[] material = materialJson == null ? new byte[0] : Encoding.UTF8.GetBytes(materialJson);
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            // Five 32-bit header fields: vertex count, index count, number of UV sets (0 or 1),
            // whether normals follow (0 or 1), and the material JSON's byte length.
            writer.Write(positions.Length / 3);
            writer.Write(indices.Length);
            writer.Write(uvs == null ? 0 : 1);
            writer.Write(normals == null ? 0 : 1);
            writer.Write(material.Length);
            foreach (float[] floats in new[] { positions, normals, uvs })
            {
                // Positions, then normals, then UVs, as plain floats. A missing normal or UV array
                // writes nothing, and its header flag is 0.
                foreach (float value in floats ?? new float[0])
                {
                    writer.Write(value);
                }
            }
            foreach (int index in indices)
            {
                // Indices are written as unsigned 32-bit values.
                writer.Write((uint) index);
            }
            writer.Write(material);
            return stream.ToArray();
        }

        /// <summary>A grid of (n+1)^2 vertices and 2n^2 triangles in the z = 0 plane, spanning x0..x0+1 and 0..1.</summary>
        public static byte[] Grid(int n, float x0 = 0f, string materialJson = null)
        {
            List<float> positions = new List<float>();
            List<float> normals = new List<float>();
            List<float> uvs = new List<float>();
            List<int> indices = new List<int>();
            for (int y = 0; y <= n; y++)
            {
                for (int x = 0; x <= n; x++)
                {
                    // Vertex (x, y) sits at x0 + x/n, y/n with UV x/n, y/n, and every normal faces
                    // +z.
                    positions.AddRange(new[] { x0 + (float) x / n, (float) y / n, 0f });
                    normals.AddRange(new[] { 0f, 0f, 1f });
                    uvs.AddRange(new[] { (float) x / n, (float) y / n });
                }
            }
            for (int y = 0; y < n; y++)
            {
                for (int x = 0; x < n; x++)
                {
                    // i is the cell's lower-left vertex: i + 1 is to its right, i + n + 1 is above
                    // it and i + n + 2 is above-right.
                    int i = y * (n + 1) + x;
                    // Two triangles per cell, both counter-clockwise seen from +z. For n = 1 they
                    // are (0, 1, 2) and (1, 3, 2), giving 4 vertices and 2 triangles; n = 4 gives
                    // 25 vertices and 32 triangles.
                    indices.AddRange(new[] { i, i + 1, i + n + 1, i + 1, i + n + 2, i + n + 1 });
                }
            }
            return Mesh(positions.ToArray(), normals.ToArray(), uvs.ToArray(), indices.ToArray(), materialJson);
        }

        /// <summary>A KTX2 file with one uncompressed RGBA32 level.</summary>
        public static byte[] Ktx2(int width, int height, byte[] rgba)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            // The fixed 12-byte KTX2 file identifier.
            writer.Write(new byte[] { 0xAB, 0x4B, 0x54, 0x58, 0x20, 0x32, 0x30, 0xBB, 0x0D, 0x0A, 0x1A, 0x0A });
            // Thirteen 32-bit header fields, width and height among them, in the order of the KTX2
            // layout.
            foreach (uint value in new uint[] { 37, 1, (uint) width, (uint) height, 0, 0, 1, 1, 0, 0, 0, 0, 0 })
            {
                writer.Write(value);
            }
            // Two 64-bit fields written as zero, then the single level's index entry: its byte
            // offset, its length and its uncompressed length.
            writer.Write(0L);
            writer.Write(0L);
            // 104 is the size of everything written so far, 12 + 13 × 4 + 5 × 8, so the pixels
            // start right after this entry.
            writer.Write(104L);
            writer.Write((long) rgba.Length);
            writer.Write((long) rgba.Length);
            writer.Write(rgba);
            return stream.ToArray();
        }

        /// <summary>A baseline JPEG of an RGB gradient.</summary>
        public static byte[] Jpeg(int width, int height)
        {
            SampleRow[] rows = new SampleRow[height];
            for (int y = 0; y < height; y++)
            {
                byte[] row = new byte[width * 3];
                for (int x = 0; x < width; x++)
                {
                    // Red rises with x and green with y, while blue stays at 128. The integer
                    // division keeps values below 255; for example, 255 × 7 / 8 = 223 for the last
                    // column of an 8-wide image.
                    row[3 * x] = (byte) (255 * x / width);
                    row[3 * x + 1] = (byte) (255 * y / height);
                    row[3 * x + 2] = 128;
                }
                // Each row holds width RGB samples, at 8 bits per component and 3 components per
                // sample.
                rows[y] = new SampleRow(row, width, 8, 3);
            }
            MemoryStream stream = new MemoryStream();
            new JpegImage(rows, Colorspace.RGB).WriteJpeg(stream);
            return stream.ToArray();
        }

        /// <summary>
        /// The sample model: a root with two nodes, a grid with two levels of detail and a JPEG colour map, and a
        /// single-level grid with a KTX2 colour map.
        /// </summary>
        public static byte[] Sample(string hashCode)
        {
            // The triangle counts match the grids below: Grid(4) has 32, Grid(1) has 2 and Grid(2,
            // 1f) has 8. The two child boxes split x at 1, which is where the third grid starts.
            string root = @"{
  ""version"": ""0.0.3"",
  ""boundingBox"": { ""minX"": 0, ""minY"": 0, ""minZ"": 0, ""maxX"": 2, ""maxY"": 1, ""maxZ"": 0 },
  ""geometry"": [], ""triangleCounts"": [], ""surfaceArea"": 2,
  ""children"": [
    { ""boundingBox"": { ""minX"": 0, ""minY"": 0, ""minZ"": 0, ""maxX"": 1, ""maxY"": 1, ""maxZ"": 0 },
      ""geometry"": [""0_0.mesh"", ""0_1.mesh""], ""material"": [""lit"", ""lit""], ""colorMap"": [""0.jpg"", ""0.jpg""],
      ""triangleCounts"": [32, 2], ""surfaceArea"": 1, ""children"": [] },
    { ""boundingBox"": { ""minX"": 1, ""minY"": 0, ""minZ"": 0, ""maxX"": 2, ""maxY"": 1, ""maxZ"": 0 },
      ""geometry"": [""1_0.mesh""], ""material"": [""unlit""], ""colorMap"": [""1.ktx2""],
      ""triangleCounts"": [8], ""surfaceArea"": 1, ""children"": [] }
  ],
  ""materials"": {
    ""lit"": { ""albedo"": { ""x"": 0.8, ""y"": 0.6, ""z"": 0.4, ""w"": 1 }, ""metalness"": 0.2, ""roughness"": 0.7 },
    ""unlit"": { ""unlit"": true, ""albedo"": { ""x"": 1, ""y"": 1, ""z"": 1, ""w"": 1 } }
  }
}";
            byte[] rgba = new byte[4 * 4 * 4];
            for (int i = 0; i < rgba.Length; i++)
            {
                // 4 × 4 pixels of 4 bytes each make 64 bytes. i × 4 stays within a byte, the last
                // value being 252.
                rgba[i] = (byte) (i * 4);
            }
            return Container(Checksum(hashCode),
                ("root.json", Encoding.UTF8.GetBytes(root), true),
                ("0_0.mesh", Grid(4), false),
                ("0_1.mesh", Grid(1), false),
                ("1_0.mesh", Grid(2, 1f), false),
                ("0.jpg", Jpeg(8, 8), false),
                ("1.ktx2", Ktx2(4, 4, rgba), false));
        }

        private static byte[] Deflate(byte[] data)
        {
            MemoryStream stream = new MemoryStream();
            // Disposing the deflater writes its last block before ToArray, and leaveOpen stops
            // that from closing the memory stream.
            using (DeflateStream deflater = new DeflateStream(stream, CompressionLevel.Optimal, true))
            {
                deflater.Write(data, 0, data.Length);
            }
            // DeflateStream produces raw deflate data with no zlib or gzip wrapper.
            return stream.ToArray();
        }
    }
}
