/*
 * Downloads one file over FTP on background threads, optionally split into up to five byte ranges
 * fetched in parallel and resumable across runs. StratDownLoad starts a thread running CheckStart,
 * which queries the remote size, probes whether the server accepts a start offset, and then hands
 * over to DownLoadState. DownLoadState restores or computes the ranges, starts one Progress thread
 * per range, and on its own thread writes the blocks they queue into a .bin file while recording
 * per-range progress in a .cfg file. Buffers circulate through a FileBlockPool that caps how many
 * are in flight. On success the .bin replaces the target file; isDone, error and the size fields
 * report the outcome.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using UnityEngine;
using System.Collections;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Threading;

public class FtpCilent : IDisposable
{
    protected string m_strUID;
    protected string m_strPWD;
    protected string m_strIP;
    /// <summary>
    /// Sits between the port and the file name in the URI with no separator added, so any slashes
    /// must be part of it.
    /// </summary>
    protected string m_strRemotePath;
    /// <summary>
    /// Concatenated directly with the file name and the .cfg/.bin suffixes, so a directory
    /// separator has to be part of it.
    /// </summary>
    protected string dataPath;
    protected string m_strPort;
    Thread m_tWork;
    string m_FileName;
    bool m_bUseBin;
    bool m_bReload;
    public FtpCilent(string strIP, string strPort, string strRemotePath, string strLocalPath, string strUID, string strPWD)
    {
        m_strUID = strUID;
        m_strPWD = strPWD;
        m_strIP = strIP;
        m_strPort = strPort;
        m_strRemotePath = strRemotePath;
        dataPath = strLocalPath;
    }
    /// <summary>
    /// These public fields are written by the background threads while the download runs; isDone
    /// turns true once it ends, with or without error.
    /// </summary>
    public volatile bool isDone;
    public volatile string error;
    public volatile FtpStatusCode errorCode;

    DownLoadState m_state;
    public volatile int m_nDownLoadSize;
    public volatile int m_nFileSize;

    /// <summary>
    /// Runs on the thread started by StratDownLoad and stays on it for the whole download, since
    /// StartDownLoad only returns once all ranges finish.
    /// </summary>
    public void CheckStart()
    {

        try
        {
            // Creating the state opens the .cfg file and loads any ranges saved by an earlier run
            // for this file name.
            m_state = new DownLoadState(this);
            FtpWebRequest reqFTP = WebRequest.Create(new Uri("ftp://" + m_strIP + ":" + m_strPort + m_strRemotePath + m_FileName)) as FtpWebRequest;
            UnityEngine.Debug.LogWarning(reqFTP.RequestUri.ToString());
            XTFile.Instance.Log(reqFTP.RequestUri.ToString());
            reqFTP.Credentials = new NetworkCredential(m_strUID, m_strPWD);
            reqFTP.KeepAlive = false;
            // The file length decides how the file is split and whether saved ranges are still
            // valid.
            reqFTP.Method = WebRequestMethods.Ftp.GetFileSize;


            FtpWebResponse rep = null;
            try
            {
                rep = reqFTP.GetResponse() as FtpWebResponse;
            }
            catch (WebException e)
            {
                rep = e.Response as FtpWebResponse;
                errorCode = rep.StatusCode;
                error = e.ToString();
                XTFile.Instance.Log(error);
                XTFile.Instance.Log(e.Message);
                isDone = true;
                // Removing the saved progress makes the next attempt start without resume data.
                File.Delete(dataPath + m_FileName + ".cfg");
                return;
            }

            int s = (int)rep.ContentLength;
            // A saved size of 0 means no earlier state; any other mismatch means the remote file
            // changed, so the saved ranges are discarded and recomputed.
            if (s != m_state.m_nSize && m_state.m_nSize != 0)
            {
                m_state.Restet();
            }
            m_state.m_nSize = s;
            m_nFileSize = s;

            rep.GetResponseStream().Close();
            rep.Close();

            // Resume probe: requesting the file from offset 1 sends the server a restart offset; a
            // server that answers CommandNotImplemented gets a single-range download instead.
            if (m_bReload)
            {
                reqFTP = WebRequest.Create(new Uri("ftp://" + m_strIP + ":" + m_strPort + m_strRemotePath + m_FileName)) as FtpWebRequest;
                reqFTP.Credentials = new NetworkCredential(m_strUID, m_strPWD);
                reqFTP.UseBinary = m_bUseBin;
                reqFTP.ContentOffset = 1;
                reqFTP.Method = WebRequestMethods.Ftp.DownloadFile;
                reqFTP.KeepAlive = false;

                FtpWebResponse rep2 = null;
                try
                {

                    rep2 = reqFTP.GetResponse() as FtpWebResponse;
                }
                catch (WebException e)
                {

                    rep2 = e.Response as FtpWebResponse;
                    if (rep2.StatusCode == FtpStatusCode.CommandNotImplemented)//是否支持断点续传
                    {
                        m_bReload = false;
                        m_state.Restet();
                        UnityEngine.Debug.Log("不支持断点续传");
                    }
                    else
                    {
                        error = e.ToString();
                        isDone = true;
                        return;
                    }

                }
                // Only the server's reply matters, so the data stream is closed unread.
                rep2.GetResponseStream().Close();
                rep2.Close();
            }
            m_state.StartDownLoad();

        }
        catch (Exception e)
        {
            // Any other exception, such as a file access or cfg parsing error, ends the download
            // with its text in error.
            error = e.ToString();
            XTFile.Instance.Log(error);
            isDone = true;
        }
    }

    /// <summary>
    /// Cancels any running download through Dispose, then starts CheckStart on a new thread; it
    /// always returns true, and the outcome arrives later through isDone and error.
    /// </summary>
    public bool StratDownLoad(string fileName, bool bUseBin = true, bool bReLoad = false)
    {

        Dispose();
        m_FileName = fileName;
        m_bUseBin = bUseBin;
        m_bReload = bReLoad;
        m_tWork = new Thread(CheckStart);
        m_tWork.Start();

        return true;
    }

    /// <summary>
    /// Aborts the check thread and every range thread and closes the state's files, then clears the
    /// reported fields so the next download starts from zero; the .bin and .cfg files stay on disk.
    /// </summary>
    public void Dispose()
    {
        if (m_tWork != null)
        {
            m_tWork.Abort();
            m_tWork = null;
        }
        if (m_state != null)
        {

            m_state.Quit();
            m_state = null;
        }
        isDone = false;
        error = null;
        m_nDownLoadSize = 0;
        m_nFileSize = 0;
    }
    /// <summary>
    /// Fraction of bytes received, e.g. 5242880 of 20971520 gives 0.25; 0 until the size request
    /// has returned.
    /// </summary>
    public float progress
    {
        get
        {
            if (m_nFileSize == 0)
                return 0;
            else
                return (float)m_nDownLoadSize / (float)m_nFileSize;
        }
    }

    /// <summary>
    /// Hands out fixed-size buffers, at most nMaxCount at a time: Pop blocks on the semaphore once
    /// that many are out, which throttles readers when the writer falls behind, and Push returns a
    /// buffer for reuse.
    /// </summary>
    public class FileBlockPool
    {
        Semaphore sp;
        Stack<FileBlock> m_list = new Stack<FileBlock>();
        int m_nBlockSize;
        int m_nMaxCount;
        public class FileBlock
        {
            public byte[] pBuff;
            public FileBlock(int nSize)
            {
                pBuff = new byte[nSize];
            }
        }
        public FileBlockPool(int nBlockSize, int nMaxCount)
        {
            m_nMaxCount = nMaxCount;
            m_nBlockSize = nBlockSize;
            sp = new Semaphore(nMaxCount, nMaxCount);

        }
        ~FileBlockPool()
        {

        }
        public FileBlock Pop()
        {
            sp.WaitOne();//允许N个线程同时读取数据
            lock (this)
            {
                if (m_list.Count > 0)
                {
                    return m_list.Pop();
                }
                // Buffers are created only when none is free to reuse; with the semaphore this
                // keeps their number within nMaxCount.
                return new FileBlock(m_nBlockSize);
            }

        }
        public void Push(FileBlock fb)
        {
            lock (this)
            {
                m_list.Push(fb);
                sp.Release(1);//释放读取线程
            }
        }

    }

    /// <summary>
    /// Holds the split of the file into byte ranges, persists it in the .cfg file, and runs the
    /// writer loop that applies blocks queued by the range threads.
    /// </summary>
    class DownLoadState
    {
        public string m_name = string.Empty;
        public int m_nSize = 0;
        public string m_MD5 = string.Empty;
        public string m_strIP = string.Empty;
        public string m_strRemotePath = string.Empty;
        /// <summary>
        /// A count of 0 marks a state with no ranges, which makes StartDownLoad compute a new
        /// split.
        /// </summary>
        public int m_nTheadCount = 0;

        FtpCilent m_ftp;

        FileStream fsCfg;
        FileStream fsDownLoadFile;

        FileBlockPool fbp;
        AutoResetEvent are;
        /// <summary>
        /// Each entry's m_id equals its index, so the writer can find a range by the id carried on
        /// a queued block.
        /// </summary>
        List<Progress> m_list = new List<Progress>();


        public DownLoadState(FtpCilent ftp)
        {
            m_ftp = ftp;




            // FileShare.Delete lets the file be deleted while still open here, as CheckStart does
            // when the size request fails.
            fsCfg = File.Open(m_ftp.dataPath + m_ftp.m_FileName + ".cfg", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete);
            if (fsCfg.Length == 0)
                return;

            // Layout: name, size, MD5, IP, remote path, range count, then one "min-max" line per
            // range, min being the next byte still to fetch and max the exclusive end.
            StreamReader sw = new StreamReader(fsCfg, Encoding.Unicode);

            m_name = sw.ReadLine();
            m_nSize = int.Parse(sw.ReadLine());
            m_MD5 = sw.ReadLine();
            m_strIP = sw.ReadLine();
            m_strRemotePath = sw.ReadLine();

            m_nTheadCount = int.Parse(sw.ReadLine());
            for (int i = 0; i < m_nTheadCount; i++)
            {
                Progress p = new Progress();
                string[] result = sw.ReadLine().Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                p.m_min = int.Parse(result[0]);
                p.m_max = int.Parse(result[1]);
                p.m_id = i;
                m_list.Add(p);
            }
            // Saved ranges belong to another file, so they are dropped.
            if (m_name != m_ftp.m_FileName)
            {
                Restet();
            }
        }
        ~DownLoadState()
        {
            if (fsCfg != null)
            {
                fsCfg.Close();
                fsCfg = null;
            }
            if (fsDownLoadFile != null)
            {
                fsDownLoadFile.Close();
                fsDownLoadFile = null;
            }
        }
        /// <summary>
        /// Rewrites the whole file from the start on every call; SetLength trims it to the new
        /// length so lines left by a longer earlier write can't survive.
        /// </summary>
        void SaveCfgStream()
        {

            StringWriter sw = new StringWriter();
            sw.WriteLine(m_name);
            sw.WriteLine(m_nSize);
            sw.WriteLine(m_MD5);
            sw.WriteLine(m_strIP);
            sw.WriteLine(m_strRemotePath);
            sw.WriteLine(m_nTheadCount);
            for (int i = 0; i < m_nTheadCount; i++)
            {
                Progress p = m_list[i];
                sw.WriteLine(p.m_min + "-" + p.m_max);
            }
            string outStr = sw.GetStringBuilder().ToString();


            fsCfg.Position = 0;
            byte[] buff = Encoding.Unicode.GetBytes(outStr);
            fsCfg.SetLength(buff.Length + 2);
            // These two bytes are the byte order mark of little-endian UTF-16, the encoding
            // Encoding.Unicode produces, and are the +2 in SetLength.
            fsCfg.WriteByte(0xff);
            fsCfg.WriteByte(0xfe);
            fsCfg.Write(buff, 0, buff.Length);
            fsCfg.Flush();


            sw.Close();
        }
        /// <summary>
        /// Drops all ranges so the next StartDownLoad splits the file again.
        /// </summary>
        public void Restet()
        {
            m_nTheadCount = 0;
            m_list.Clear();

        }
        /// <summary>
        /// Stops each range thread and closes both files, leaving them on disk for a later resume.
        /// </summary>
        public void Quit()
        {
            foreach (Progress p in m_list)
            {
                p.Quit();
            }
            m_list.Clear();
            if (fsCfg != null)
            {
                fsCfg.Close();
                fsCfg = null;
            }
            if (fsDownLoadFile != null)
            {
                fsDownLoadFile.Close();
                fsDownLoadFile = null;
            }

        }

        /// <summary>
        /// Runs the whole download on the caller's thread and returns only when every range reports
        /// Over or Failed.
        /// </summary>
        public void StartDownLoad()
        {
            m_strIP = m_ftp.m_strIP;
            m_strRemotePath = m_ftp.m_strRemotePath;
            fsDownLoadFile = File.Open(m_ftp.dataPath + m_ftp.m_FileName + ".bin", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete);

            // A .bin longer than the remote file can't be a partial copy of it, so it is recreated
            // and the ranges reset.
            if (fsDownLoadFile.Length > m_nSize)
            {
                fsDownLoadFile.Close();
                File.Delete(m_ftp.dataPath + m_ftp.m_FileName + ".bin");
                fsDownLoadFile = File.Open(m_ftp.dataPath + m_ftp.m_FileName + ".bin", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete);
                Restet();
            }
            if (m_nTheadCount == 0)//第一次下载
            {
                m_name = m_ftp.m_FileName;

                if (!m_ftp.m_bReload)
                {
                    m_nTheadCount = 1;
                }
                else
                {
                    // Example: m_nSize 26214400 needs 3 pages of 10485760, so 3 threads; nSizeAvg
                    // is the ceiling 8738134, giving ranges 0-8738134, 8738134-17476268 and
                    // 17476268-26214400, the last clipped by Math.Min.
                    int minPageSize = 1024 * 1024 * 10;
                    int nSize = m_nSize / minPageSize + (m_nSize % minPageSize > 0 ? 1 : 0);
                    m_nTheadCount = Math.Max(1, Math.Min(nSize, 5));
                }
                int nStartIdx = 0;
                int nSizeAvg = m_nSize / m_nTheadCount + (m_nSize % m_nTheadCount > 0 ? 1 : 0);
                for (int i = 0; i < m_nTheadCount; i++)
                {
                    // Rounding each range up can make earlier ranges reach the end before the
                    // count runs out; the count is then cut so no empty range is created, while i
                    // > 0 keeps one range for a zero-length file.
                    if (nStartIdx == m_nSize && i > 0)
                    {
                        m_nTheadCount = i;
                        break;
                    }
                    Progress p = new Progress();
                    p.m_id = i;
                    p.m_min = nStartIdx;
                    p.m_max = Math.Min(p.m_min + nSizeAvg, m_nSize);
                    nStartIdx = p.m_max;
                    m_list.Add(p);
                }
            }

            SaveCfgStream();




            Debug.Log(m_name + " 下载开启,传输类型:" + (m_ftp.m_bUseBin ? "二进制" : "文本") + ",断点续传开启:" + (m_ftp.m_bReload ? "是" : "否") + ",线程数目:" + m_nTheadCount + " IP:" + m_ftp.m_strIP + ":" + m_ftp.m_strPort);

            fbp = new FileBlockPool(1024 * 100, 200);
            are = new AutoResetEvent(false);

            // Bytes already on disk are the total minus what the ranges still lack, so progress
            // resumes where the saved state left off.
            int nDownSize = 0;
            foreach (Progress p in m_list)
            {
                nDownSize += p.m_max - p.m_min;
            }
            m_ftp.m_nDownLoadSize = m_nSize - nDownSize;


            foreach (Progress p in m_list)
            {
                p.StartDownLoad(m_ftp, this);
            }
            bool isNeedDel = false;
            // A Set from PushWriteFile that arrives while the queue is being drained keeps the
            // event signalled, so the next WaitOne returns and the item isn't missed.
            while (are.WaitOne())
            {
                bool isOver = false;
                while (true)
                {
                    FileP p = PopFP();
                    if (p == null)
                    {
                        break;
                    }
                    if (p.fb != null)
                    {
                        // Each block carries its absolute start offset, so blocks from different
                        // ranges can be written in any interleaving.
                        fsDownLoadFile.Position = p.nMin;
                        fsDownLoadFile.Write(p.fb.pBuff, 0, p.nSize);
                        fsDownLoadFile.Flush();
                        // Returning the buffer releases one semaphore slot for a waiting reader.
                        fbp.Push(p.fb);
                        // Advancing the range's min and saving right after the write means a
                        // restart resumes at the first byte not yet on disk.
                        m_list[p.nID].m_min = p.nMin + p.nSize;
                        SaveCfgStream();

                    }
                    else//即将断开
                    {
                        // A null block is a range thread's last message; its m_State is set before
                        // it is queued.
                        isOver = true;
                    }
                }
                if (isOver)
                {
                    // The loop ends only when no range is still Null or WorkIng; a single Failed
                    // range makes the whole download fail.
                    bool bAllOver = true;
                    foreach (Progress p in m_list)
                    {

                        if (p.m_State != Progress.ProgressState.Over && p.m_State != Progress.ProgressState.Failed)
                        {
                            bAllOver = false;
                            break;
                        }
                        if (p.m_State == Progress.ProgressState.Failed)
                        {
                            isNeedDel = true;
                        }
                    }
                    if (bAllOver)
                    {

                        break;
                    }
                }
            }
            fsDownLoadFile.Close();
            fsCfg.Close();
            fsDownLoadFile = null;
            fsCfg = null;

            // On success any older target file is removed, the .cfg deleted and the .bin renamed
            // into place; on failure both files stay, so a later resumable run continues from the
            // saved ranges.
            if (!isNeedDel)
            {
                Debug.Log("下载完成");
                File.Delete(m_ftp.dataPath + m_ftp.m_FileName);
                File.Delete(m_ftp.dataPath + m_ftp.m_FileName + ".cfg");
                File.Move(m_ftp.dataPath + m_ftp.m_FileName + ".bin", m_ftp.dataPath + m_ftp.m_FileName);
                m_ftp.isDone = true;
            }
            else
            {
                Debug.Log("下载失败");
                m_ftp.error = "下载失败";
                m_ftp.isDone = true;

            }

        }

        /// <summary>
        /// Range threads queue a filled block, or null as their exit message, with its position;
        /// the lock guards ListFP shared with PopFP, and Set wakes the writer loop.
        /// </summary>
        public void PushWriteFile(int nID, FileBlockPool.FileBlock fb, int nSize, int nMin, int nMax)
        {
            if (fb == null)
            {
                Debug.Log("Thread " + nID + " Exit");
            }

            FileP p = new FileP();
            p.nID = nID;
            p.fb = fb;
            p.nSize = nSize;
            p.nMin = nMin;
            p.nMax = nMax;
            lock (this)
            {

                ListFP.Add(p);

            }
            are.Set();

        }
        /// <summary>
        /// Removes and returns the oldest queued item, or null when the queue is empty.
        /// </summary>
        FileP PopFP()
        {
            lock (this)
            {
                if (ListFP.Count > 0)
                {
                    FileP p = ListFP[0];
                    ListFP.RemoveAt(0);
                    return p;
                }
            }
            return null;
        }
        List<FileP> ListFP = new List<FileP>();
        class FileP
        {
            public int nID;
            public FileBlockPool.FileBlock fb;
            public int nSize;
            public int nMin;
            public int nMax;

        }


        /// <summary>
        /// Downloads one byte range from m_min up to m_max on its own thread and feeds blocks to
        /// DownLoadState; m_State tells the writer how it ended.
        /// </summary>
        class Progress
        {


            public enum ProgressState
            {
                Null,
                WorkIng,
                Failed,
                Over,
            }




            public ProgressState m_State;
            public int m_id;
            /// <summary>
            /// Absolute offset of the next byte to read; m_min itself is advanced only by the
            /// writer after each block is on disk.
            /// </summary>
            public int m_lastIdx;

            public int m_min;
            public int m_max;

            FtpCilent m_ftp;
            Thread m_tWork;
            DownLoadState m_dls;
            public Progress()
            {
            }
            /// <summary>
            /// Stops the thread wherever it is, including blocked in a network read or in the
            /// pool's Pop.
            /// </summary>
            public void Quit()
            {
                if (m_tWork != null)
                {
                    m_tWork.Abort();
                }
            }
            public void Work()
            {
                try
                {
                    Debug.Log("Thread " + m_id + " Start");
                    m_State = ProgressState.WorkIng;
                    FtpWebRequest reqFTP = WebRequest.Create(new Uri("ftp://" + m_ftp.m_strIP + ":" + m_ftp.m_strPort + m_ftp.m_strRemotePath + m_ftp.m_FileName)) as FtpWebRequest;
                    reqFTP.Credentials = new NetworkCredential(m_ftp.m_strUID, m_ftp.m_strPWD);
                    reqFTP.UseBinary = m_ftp.m_bUseBin;
                    // The server starts at m_min and sends on toward the end of the file, so the
                    // loop must stop reading by itself at m_max.
                    reqFTP.ContentOffset = m_min;
                    reqFTP.Method = WebRequestMethods.Ftp.DownloadFile;
                    reqFTP.UsePassive = true;
                    reqFTP.KeepAlive = false;
                    reqFTP.EnableSsl = false;
                    reqFTP.ReadWriteTimeout = -1;
                    m_lastIdx = m_min;


                    FtpWebResponse rep2 = null;
                    try
                    {

                        rep2 = reqFTP.GetResponse() as FtpWebResponse;
                        Stream stream = rep2.GetResponseStream();
                        FileBlockPool.FileBlock fb = null;
                        // Waits while 200 buffers are already queued or being written, pausing
                        // this reader.
                        while ((fb = m_dls.fbp.Pop()) != null)
                        {
                            int totalRead = 0;
                            int nRead = 0;
                            while (true)
                            {
                                // Asks for no more than the buffer holds and the range still
                                // lacks: with 102400-byte buffers and 150000 bytes left, the first
                                // block fills to 102400 over as many reads as needed, the second
                                // asks for 47600 and ends the range.
                                int nLastRead = Math.Min(fb.pBuff.Length - totalRead, m_max - m_lastIdx - totalRead);

                                nRead = stream.Read(fb.pBuff, totalRead, nLastRead);
                                // A zero read before the range is complete means the connection
                                // closed early.
                                if (nRead == 0)
                                {
                                    Debug.Log("连接断开");
                                    m_State = ProgressState.Failed;
                                    m_dls.PushWriteFile(m_id, null, 0, m_lastIdx, m_max);
                                    return;
                                }
                                m_ftp.m_nDownLoadSize += nRead;
                                totalRead += nRead;
                                // nLastRead is recomputed per read as what the block still needs,
                                // so equality means this read completed it.
                                if (nLastRead == nRead)
                                {
                                    m_dls.PushWriteFile(m_id, fb, totalRead, m_lastIdx, m_max);
                                    m_lastIdx += totalRead;
                                    break;


                                }

                            }

                            if (m_max == m_lastIdx)
                            {
                                break;
                            }
                        }

                    }
                    catch (WebException e)
                    {
                        // A WebException fails only this range, but the exit message still has to
                        // be queued so the writer counts it.
                        rep2 = e.Response as FtpWebResponse;
                        m_State = ProgressState.Failed;
                        m_dls.PushWriteFile(m_id, null, 0, m_lastIdx, m_max);
                        return;
                    }
                    // For every range but the last, the stream is closed before the end of the
                    // file.
                    rep2.GetResponseStream().Close();
                    rep2.Close();
                    m_State = ProgressState.Over;
                    m_dls.PushWriteFile(m_id, null, 0, m_lastIdx, m_max);
                }
                catch (Exception)
                {

                    m_State = ProgressState.Failed;
                    m_dls.PushWriteFile(m_id, null, 0, m_lastIdx, m_max);
                }
            }

            /// <summary>
            /// An already complete range gets no thread but still queues its exit message; without
            /// it, a resume where every range is complete would leave the writer waiting forever.
            /// </summary>
            public void StartDownLoad(FtpCilent ftp, DownLoadState dls)
            {
                Debug.Log("Thread " + m_id + " min " + m_min + " max " + m_max);
                m_ftp = ftp;
                m_dls = dls;
                if (m_min == m_max)
                {
                    m_State = ProgressState.Over;
                    m_dls.PushWriteFile(m_id, null, 0, m_min, m_max);
                }
                else
                {
                    m_tWork = new Thread(Work);
                    m_tWork.Start();

                }
            }

        }

    }






}
