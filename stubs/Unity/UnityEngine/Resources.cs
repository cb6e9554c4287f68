// Stand-in for Unity's Resources and the assets it loads. Text assets are the files shipped in
// the "Resources" folder beside the program; prefabs, textures and sounds are blank placeholders
// named after the path's last part (a prefab gets its children and components when asked).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            string key = typeof(T).FullName + ":" + path;
            Object obj;
            if (loaded.TryGetValue(key, out obj))
            {
                return (T)obj;
            }
            string name = Path.GetFileName(path);
            if (typeof(T) == typeof(TextAsset))
            {
                string file = FindFile(path);
                if (file == null)
                {
                    return null;
                }
                obj = new TextAsset(File.ReadAllBytes(file));
            }
            else if (typeof(T) == typeof(GameObject))
            {
                GameObject go = new GameObject(name);
                go.isAsset = true;
                obj = go;
            }
            else
            {
                obj = (Object)Activator.CreateInstance(typeof(T), true);
            }
            obj.name = name;
            loaded[key] = obj;
            return (T)obj;
        }

        // The shipped file whose name without extension is the path's last part.
        static string FindFile(string path)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir))
            {
                return null;
            }
            foreach (string file in Directory.GetFiles(dir))
            {
                if (Path.GetFileNameWithoutExtension(file) == Path.GetFileName(path))
                {
                    return file;
                }
            }
            return null;
        }
    }

    public class TextAsset : Object
    {
        byte[] data;

        internal TextAsset(byte[] data)
        {
            this.data = data;
        }

        public string text
        {
            get { return System.Text.Encoding.UTF8.GetString(data); }
        }
    }

    public class Texture : Object
    {
    }

    public enum TextureFormat
    {
        RGB565 = 7
    }

    public class Texture2D : Texture
    {
        byte[] image;

        Texture2D()
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
        }

        /// <summary>
        /// Keeps the image's bytes; nothing is decoded.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            image = data;
            return true;
        }

        public void Apply()
        {
        }

        // The image as loaded (the files loaded are PNG or JPG as downloaded).
        public byte[] EncodeToPNG()
        {
            return image;
        }
    }

    public class AudioClip : Object
    {
    }
}
