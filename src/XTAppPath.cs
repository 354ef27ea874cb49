/*
 * Static helpers that build file paths and bundle URLs for the running platform. Windows player,
 * Windows editor, Android and iPhone each get their own branch, and every other platform falls
 * back to the Windows values. The properties are built from one another and recomputed on every
 * read; for example, AssetbundleLocal is DataFiles plus AssetbundleDir. IsNet and IP switch bundle
 * URLs between a remote host and local files. The path helpers strip Unity's Assets or
 * Assets/Resources prefix and file extensions.
 */
using UnityEngine;
using System.IO;
using Object = UnityEngine.Object;

public class XTAppPath
{
    /// <summary>
    /// Global switch read by AssetbundleURL and ReplaceString: when it is true, bundles come from
    /// IP and spaces are escaped as well.
    /// </summary>
    public static bool IsNet { get; set; }
    /// <summary>
    /// Base address that AssetbundleURL puts in front of the platform folder when IsNet is true,
    /// giving for example IP + "/ab_ad/" on Android.
    /// </summary>
    public static string IP { get; set; }

    /// <summary>
    /// Null or empty input returns null before it reaches System.IO.Path; the two helpers below
    /// follow the same rule.
    /// </summary>
    public static string GetDirectoryName(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        return Path.GetDirectoryName(path);
    }

    public static string GetFileNameWithoutExtension(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        return Path.GetFileNameWithoutExtension(path);
    }

    public static string GetFileName(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        return Path.GetFileName(path);
    }
    public static string GetVirtualPathWithoutExtension(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        // Works on the shortened path, so "Assets/Resources/ui/icon.png" becomes "ui/icon.png" and
        // then "ui/icon".
        string vp = GetVirtualPath(path);
        // An existing directory is returned unchanged, so a dot in its name is not taken for an
        // extension; the relative path is resolved against the process working directory.
        if (Directory.Exists(vp))
        {
            return vp;
        }
        int index = vp.LastIndexOf('.');
        if (index < 0)
        {
            return vp;
        }
        return vp.Substring(0, index);
    }
    //得到有效的路径
    public static string GetVirtualPath(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        // The longer Resources prefix is tried first; checking "Assets/" first would leave
        // "Resources/" at the front of every Resources path.
        int index = path.IndexOf("Assets/Resources/");
        if (index < 0)
        {
            index = path.IndexOf("Assets/");
            if (index < 0)
            {
                return path;
            }
            // 7 is the length of "Assets/", so "Assets/Scenes/main.unity" gives
            // "Scenes/main.unity"; a path with neither prefix is returned unchanged.
            return path.Substring(index + 7);
        }
        // 17 is the length of "Assets/Resources/", so "Proj/Assets/Resources/ui/icon.png" gives
        // "ui/icon.png", and any text before the prefix is dropped.
        return path.Substring(index + 17);
    }
    //替换字符串
    public static string ReplaceString(string s)
    {
        if (s == null)
        {
            return null;
        }
        // Spaces are escaped only for network URLs, while '#' is always escaped; with IsNet true,
        // "my file#1" becomes "my%20file%231".
        if(IsNet)
        {
            s = s.Replace(" ", "%20");
        }
        return s.Replace("#", "%23");
    }
    public static string AssetbundleURL
    {
        get
        {
            // Network URLs add the platform folder to IP; local URLs point at files, through
            // AssetbundleLocal on desktop and AssetbundleStream on mobile.
            if (IsNet)
            {
                if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
                {
                    return IP + "/ab_pc/";
                }
                else if (Application.platform == RuntimePlatform.Android)
                {
                    return IP + "/ab_ad/";
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    return IP + "/ab_ios/";
                }
                else
                {
                    return IP + "/ab_pc/";
                }
            }
            else 
            {
                if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
                {
                    return "file://" + AssetbundleLocal;
                }
                else if (Application.platform == RuntimePlatform.Android)
                {
                    return AssetbundleStream;
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    return "file://" + AssetbundleStream;
                }
                else
                {
                    return "file://" + AssetbundleLocal;
                }
            }
        }
    }

    public static string DataApp
    {
        get
        {
            return Application.dataPath + "/";
        }
    }

    public static string StreamFiles
    {
        get
        {
            return Application.streamingAssetsPath;
        }
    }
    
    public static string DataFiles
    {
        get
        {
            // Desktop and editor use the folder above Application.dataPath, while mobile uses
            // persistentDataPath, which the app can write to.
            if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
            {
                return Application.dataPath + "/../";
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                return Application.persistentDataPath + "/";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return Application.persistentDataPath + "/";
            }
            else
            {
                return Application.dataPath + "/../";
            }
        }
    }

    public static string DataCache
    {
        get
        {
            // Same split as DataFiles, but mobile uses the temporary cache, which the OS may
            // clear; LogPath is built on this.
            if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
            {
                return Application.dataPath + "/../";
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                return Application.temporaryCachePath + "/";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return Application.temporaryCachePath + "/";
            }
            else
            {
                return Application.dataPath + "/../";
            }
        }
    }

    /// <summary>
    /// Folder name shared by the local, streaming and network bundle locations, so each platform
    /// reads its own bundle build.
    /// </summary>
    public static string AssetbundleDir
    {
        get
        {
            if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
            {
                return "/ab_pc/";
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                return "/ab_ad/";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return "/ab_ios/";
            }
            else
            {
                return "/ab_pc/";
            }
        }
    }

    public static string AssetbundleLocal
    {
        get
        {
            return DataFiles + AssetbundleDir;
        }
    }

    public static string AssetbundleStream
    {
        get
        {
            return StreamFiles + AssetbundleDir;
        }
    }

    public static string ConfigPath
    {
        get
        {
			return DataFiles +"/Config/";
        }
    }

    public static string LogPath
    {
        get
        {
			return DataCache +"/Log/";
        }
    }
    /// <summary>
    /// Unlike DataFiles, desktop returns dataPath itself with no trailing slash, while mobile
    /// returns persistentDataPath with one.
    /// </summary>
    public static string LocalDataFiles
    {
        get
        {
            if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
            {
                return Application.dataPath;
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                return Application.persistentDataPath + "/";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return Application.persistentDataPath + "/";
            }
            else
            {
                return Application.dataPath;
            }
        }
    }
	
	/// <summary>
	/// Only Android differs here, using AssetbundleStream; every other platform, iPhone included,
	/// gets dataPath as a file URL.
	/// </summary>
	public static string LocalAssetbundleURL
	{
		get
		{
			if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
			{
				return "file://" + Application.dataPath;
			}
			else if (Application.platform == RuntimePlatform.Android)
			{
				return AssetbundleStream;
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				return "file://" + Application.dataPath;
			}
			else
			{
				return "file://" + Application.dataPath;
			}
		}
	}
	
	/// <summary>
	/// Points at the Assets/Resources/config folder under dataPath; LocalConfigTBL adds tbl/ below
	/// it.
	/// </summary>
	public static string LocalConfigPath
	{
		get
		{ 
			return Application.dataPath + "/Resources/config/";
		}
	}
	 
	public static string LocalConfigTBL
	{
		get
		{ 
			return LocalConfigPath + "tbl/";
		}
	}
}
