// Stand-in for the asset CDN: res.game.example/beta/<Name>.assetbundle is a zip of the content folder <Name>/.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

public partial class GameServer
{
    readonly Dictionary<string, byte[]> bundles = new Dictionary<string, byte[]>();

    /// <summary>The zip for a bundle path, built once a run; null when there is no such folder.</summary>
    byte[] Bundle(string path)
    {
        string name = Path.GetFileNameWithoutExtension(path), dir = Path.Combine(ContentDir, name);
        if (!path.StartsWith("/beta/") || !path.EndsWith(".assetbundle") || !Directory.Exists(dir)) return null;
        lock (bundles)
        {
            if (bundles.TryGetValue(name, out var zip)) return zip;
            var ms = new MemoryStream();
            using (var z = new ZipArchive(ms, ZipArchiveMode.Create, true))
                foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                {
                    string rel = Path.GetRelativePath(dir, f).Replace('\\', '/');
                    using var w = z.CreateEntry("Assets/Resources/" + name + "/" + rel).Open();
                    byte[] data = File.ReadAllBytes(f);
                    // Story files travel encrypted, as the game's StageControl reads them; one the editor saved encrypted goes as it is.
                    string text = name == "Story" && rel.EndsWith(".json") ? File.ReadAllText(f) : null;
                    if (text != null && text.TrimStart().StartsWith("{"))
                        data = Encoding.UTF8.GetBytes(AES.AESEncrypt(text, string.Empty));
                    w.Write(data, 0, data.Length);
                }
            return bundles[name] = ms.ToArray();
        }
    }
}
