// Stand-in for the engine's AssetBundle (UnityEngine): LoadFromFile of a missing file returns null, as the engine does;
// the bundle format is not read, so a bundle made from an existing file holds no assets
// (LoadAsset gives null, LoadAllAssets an empty array).
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            AssetBundle bundle = new AssetBundle();
            bundle.name = Path.GetFileName(path);
            return bundle;
        }

        public Object LoadAsset(string name)
        {
            return null;
        }

        public Object[] LoadAllAssets()
        {
            return new Object[0];
        }
    }
}
