/// <summary>
/// 每次更新需要去修改这个文件
/// </summary>


[System.Serializable]
public class AssetData
{
    //更新资源时可保留
    public string name;
    public string description;
    /// <summary>
    /// Passed with url to LoadFromCacheOrDownload; a different number makes Unity fetch the bundle
    /// again instead of reusing the cached copy.
    /// </summary>
    public int version;
    public string url;
    //每次换资源包需要删除
    public int ReLoadingNumber;
    /// <summary>
    /// Copies the four arguments into name, description, version and url; ReLoadingNumber stays 0.
    /// </summary>
    public AssetData(string assetName, string assetDescribe, int assetVersion, string assetPath)
    {
        this.name = assetName;
        this.description = assetDescribe;
        this.version = assetVersion;
        this.url = assetPath;
    }
}
public class AssetName
{
    public AssetName()
    {

    }
    /// <summary>
    /// These keys are matched against AssetData.name by GetAsset and also serve as the folder
    /// segment in the Assets/Resources paths built in Asset.
    /// </summary>
    public const string Text = "Text";
    public const string Login = "Login";
    public const string Register = "Register";
    public const string MainMenu = "MainMenu";
    public const string LoginOrRegister = "LoginOrRegister";
    public const string Character = "Character";
    public const string InputKey = "InputKey";
    public const string InputName = "InputName";
    public const string StoryStage = "StoryStage";
    public const string Live2D = "Live2D";
    public const string Story = "Story";
    public const string Spine = "Spine";
    public const string Build = "Build";
    public const string Icon = "Icon";
    public const string Portrait = "Portrait";
    public const string UsualBackground = "UsualBackground";
    /// <summary>
    /// 根据更新名取出资源包
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static AssetData GetAsset(string name)
    {
        // Returns null when no list is loaded or no entry matches; the scan is linear and
        // case-sensitive, and the first match wins.
        if (Asset.assetDataList == null)
        {
            return null;
        }
        for (int i = 0; i < Asset.assetDataList.Length; i++)
        {
            if (Asset.assetDataList[i].name == name)
            {
                return Asset.assetDataList[i];
            }
        }
        return null;
    }
}
public class AssetBundlesList
{
    /// <summary>
    /// Parallel arrays, stored as passed with no copy or length check.
    /// </summary>
    public string[] AssetName;
    public int[] AssetVersions;

    public AssetBundlesList(string[] assetName, int[] assetVersions)
    {
        this.AssetName = assetName;
        this.AssetVersions = assetVersions;
    }
}
