/*
 * Reads resources embedded in this assembly and turns them into bytes, text, textures or audio
 * clips, finding each one by a case-insensitive match on the end of its name. ReadBytes and
 * ReadText both go through Open, and LoadTexture and LoadWavPcm16 build on ReadBytes. List returns
 * matching names that callers can pass back to these readers. The manifest name list is read once,
 * when the class is first used, and every lookup shares it. A missing resource throws
 * FileNotFoundException, and image or WAV data that cannot be decoded throws InvalidDataException.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

#nullable enable

namespace FortnitePirateToken.Runtime
{
    /// <summary>
    /// Everything the mod draws or plays ships inside the DLL as embedded resources,
    /// so the install is a single file. Names are matched whatever namespace they carry.
    /// </summary>
    internal static class EmbeddedAssets
    {
        private static readonly Assembly Assembly = typeof(EmbeddedAssets).Assembly;
        /// <summary>
        /// Read once and searched by both List and Open; backslashes are turned into forward
        /// slashes at each comparison and are not changed in the stored names.
        /// </summary>
        private static readonly string[] Names = Assembly.GetManifestResourceNames();

        public static byte[] ReadBytes(string path)
        {
            using var stream = Open(path);
            using var memory = new MemoryStream();
            stream.CopyTo(memory);
            return memory.ToArray();
        }

        public static string ReadText(string path)
        {
            using var stream = Open(path);
            using var reader = new StreamReader(stream);
            return reader.ReadToEnd();
        }

        public static Texture2D LoadTexture(string path)
        {
            // The 2x2 size is only a starting size, because LoadImage resizes the texture to the
            // decoded image; the true argument requests mipmaps.
            var texture = new Texture2D(2, 2, TextureFormat.RGBA32, true) { name = Path.GetFileNameWithoutExtension(path) };
            if (!texture.LoadImage(ReadBytes(path)))
                throw new InvalidDataException($"Could not decode texture '{path}'.");
            // Clamp stops edge pixels from wrapping around when the texture is sampled at its
            // borders.
            texture.wrapMode = TextureWrapMode.Clamp;
            return texture;
        }

        /// <summary>Resource names under a folder, sorted case-insensitively.</summary>
        public static string[] List(string folder)
        {
            // A trailing slash is forced so that "anim" matches "anim/x.png" but not
            // "animals/x.png"; IndexOf rather than StartsWith lets a namespace prefix come before
            // the folder.
            string prefix = folder.Replace('\\', '/').TrimEnd('/') + "/";
            return Names.Select(n => n.Replace('\\', '/'))
                .Where(n => n.IndexOf(prefix, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderBy(n => n, StringComparer.OrdinalIgnoreCase)
                .ToArray();
        }

        /// <summary>
        /// Decodes 16-bit PCM WAV: the data chunk is read here by hand into a
        /// floating point AudioClip.
        /// </summary>
        public static AudioClip LoadWavPcm16(string path)
        {
            byte[] bytes = ReadBytes(path);
            int channels = 0, rate = 0, bits = 0, format = 0, dataOffset = -1, dataLength = 0;

            using (var memory = new MemoryStream(bytes))
            using (var reader = new BinaryReader(memory))
            {
                // The first and third 32-bit words must equal fixed header values; the second is
                // read only to move past it.
                if (reader.ReadUInt32() != 0x46464952u) throw new InvalidDataException("Invalid WAV file.");
                reader.ReadUInt32();
                if (reader.ReadUInt32() != 0x45564157u) throw new InvalidDataException("Invalid WAV file.");

                // Walks the chunks one header at a time; each header is a four-character id and a
                // 32-bit size, so at least 8 bytes must remain.
                while (memory.Position + 8 <= memory.Length)
                {
                    string id = new string(reader.ReadChars(4));
                    int size = reader.ReadInt32();
                    long next = memory.Position + size;

                    if (id == "fmt ")
                    {
                        format = reader.ReadUInt16();
                        channels = reader.ReadUInt16();
                        rate = reader.ReadInt32();
                        reader.ReadInt32(); // byte rate
                        reader.ReadUInt16(); // block align
                        bits = reader.ReadUInt16();
                    }
                    else if (id == "data")
                    {
                        dataOffset = (int)memory.Position;
                        dataLength = size;
                    }

                    // Chunks are padded to an even length, so an odd size skips one more byte: a
                    // size of 5 moves 6 bytes on. A chunk that claims to run past the stream ends
                    // the walk.
                    memory.Position = next + (size & 1);
                    if (memory.Position > memory.Length) break;
                }
            }

            if (format != 1 || bits != 16) throw new InvalidDataException($"Expected 16-bit PCM WAV. Format: {format}, bit depth: {bits}");
            if (dataOffset < 0 || channels <= 0 || rate <= 0) throw new InvalidDataException("WAV file is missing audio data.");

            // Clamps a declared data size that is larger than the bytes actually present, so the
            // sample loop never reads past the array.
            dataLength = Math.Min(dataLength, bytes.Length - dataOffset);
            int samples = dataLength / 2;
            var values = new float[samples];
            // Each little-endian 16-bit sample is divided by 32768, so 16384 becomes 0.5 and
            // -32768 becomes -1; the channels stay interleaved, as AudioClip.SetData expects.
            for (int i = 0; i < samples; i++)
                values[i] = BitConverter.ToInt16(bytes, dataOffset + i * 2) / 32768f;

            // The clip length is counted per channel: 44100 interleaved stereo samples give 22050
            // sample frames.
            var clip = AudioClip.Create(Path.GetFileNameWithoutExtension(path), samples / channels, channels, rate, false);
            clip.SetData(values, 0);
            // DontUnloadUnusedAsset keeps the clip alive when Unity unloads assets that are no
            // longer referenced, because callers may cache it.
            clip.hideFlags = HideFlags.DontUnloadUnusedAsset;
            return clip;
        }

        private static Stream Open(string path)
        {
            string wanted = path.Replace('\\', '/');
            // The first manifest name that ends with the requested path wins, ignoring case, so
            // "token/found.wav" matches a name with any namespace in front of it.
            string? name = Names.FirstOrDefault(n => n.Replace('\\', '/').EndsWith(wanted, StringComparison.OrdinalIgnoreCase));
            if (name == null) throw new FileNotFoundException($"Embedded asset '{path}' not found. Available: " + string.Join(", ", Names));
            return Assembly.GetManifestResourceStream(name)!;
        }
    }
}
