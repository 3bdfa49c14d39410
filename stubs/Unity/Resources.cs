// Stand-in for Unity's engine (UnityEngine.Resources): loads assets from every folder named
// Resources under the working directory, as Unity looks under Assets. TextAsset from .json/.txt,
// Texture2D and Sprite from .png (size from its header), AudioClip from .wav (length from its header).
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string[] extensions = typeof(T) == typeof(TextAsset) ? new[] { ".json", ".txt" }
                : typeof(T) == typeof(AudioClip) ? new[] { ".wav" } : new[] { ".png" };
            string file = Directory.EnumerateDirectories(Directory.GetCurrentDirectory(), "Resources", SearchOption.AllDirectories)
                .SelectMany(dir => extensions.Select(ext => Path.Combine(dir, path + ext)))
                .FirstOrDefault(File.Exists);
            if (file == null) return null;

            Object asset;
            if (typeof(T) == typeof(TextAsset)) asset = new TextAsset(File.ReadAllText(file));
            else if (typeof(T) == typeof(AudioClip)) asset = new AudioClip { length = WavLength(File.ReadAllBytes(file)) };
            else
            {
                byte[] png = File.ReadAllBytes(file);
                var texture = new Texture2D(BigEndian(png, 16), BigEndian(png, 20)) { name = Path.GetFileNameWithoutExtension(file) };
                asset = typeof(T) == typeof(Sprite)
                    ? Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f))
                    : texture;
            }
            asset.name = Path.GetFileNameWithoutExtension(file);
            return (T)asset;
        }

        static int BigEndian(byte[] b, int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];

        /// <summary>Seconds of a RIFF WAVE file: its data chunk's size over the byte rate.</summary>
        static float WavLength(byte[] wav)
        {
            int byteRate = BitConverter.ToInt32(wav, 28);
            for (int at = 12; at + 8 <= wav.Length; at += 8 + BitConverter.ToInt32(wav, at + 4))
                if (wav[at] == 'd' && wav[at + 1] == 'a' && wav[at + 2] == 't' && wav[at + 3] == 'a')
                    return (float)BitConverter.ToInt32(wav, at + 4) / byteRate;
            return 0;
        }
    }
}
