/*
 * Builds the sound table: each valid row becomes an AudioInfo keyed by ID, with a resource path
 * under "Audio/", a description and a volume. GetAudioInfo returns null for an unknown key.
 */
using System;
using System.Collections.Generic;

public partial class CTBLInfo
{
    public class AudioInfo
    {
        public float Volume = 1f;
        public string Path = string.Empty;
        public string szDes = string.Empty;
    }

    private Dictionary<int, AudioInfo> mapAudio = new Dictionary<int, AudioInfo>();

    private void LoadAudioByLoader(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            int nID;
            string strPath;
            string strDes = string.Empty;
            loader.GetIntByName("ID", out nID);
            loader.GetStringByName("Path", out strPath);
            loader.GetStringByName("Des", out strDes);
            // Rows with an empty Path are skipped. For a repeated ID the first row wins and later
            // rows are dropped without a log.
            if (!string.IsNullOrEmpty(strPath) && !mapAudio.ContainsKey(nID))
            {
                AudioInfo audio = new AudioInfo();
                // Example: a Path of "ui/click" is stored as "Audio/ui/click".
                audio.Path = "Audio/" + strPath;
                // The literal text "null" in the Des cell means no description, which leaves szDes
                // empty.
                if (!strDes.Equals("null"))
                    audio.szDes = strDes;
                // When GetFloatByName reports failure, the volume falls back to 1.
                if (!loader.GetFloatByName("Volume", out audio.Volume))
                    audio.Volume = 1f;
                mapAudio.Add(nID, audio);
            }
        }
    }

    public AudioInfo GetAudioInfo(int key)
    {
        AudioInfo audio = null;
        mapAudio.TryGetValue(key, out audio);
        return audio;
    }
}
