/*
 * Holds one pending download request: the file name, a callback taking a bool and a string, and a
 * force-redownload flag. GetInstance builds the same value as the constructor.
 */
using System;

namespace QuameVio.ServerService
{
    public struct QueuedDownloadInfo
    {
        public string m_fileName;
        public Action<bool, string> m_callback;
        public bool m_forceRedownload;

        public QueuedDownloadInfo(string fileName, Action<bool, string> callback, bool forceRedownload)
        {
            m_fileName = fileName;
            m_callback = callback;
            m_forceRedownload = forceRedownload;
        }

        public static QueuedDownloadInfo GetInstance(string fileName, Action<bool, string> callback, bool forceRedownload)
        {
            return new QueuedDownloadInfo(fileName, callback, forceRedownload);
        }
    }
}
