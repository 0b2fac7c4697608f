// Stand-in for Unity's UnityEngine.WWW: real HTTP through System.Net.Http, sent to STANDIN_SERVER (headless engine, see DESIGN.md).
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly Task<(byte[] body, string error)> m_task;

        public readonly string url;
        public ThreadPriority threadPriority = ThreadPriority.Normal;

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            m_task = StandInHttp.Send(url, postData, headers);
        }

        // The server is on this machine: the first look waits for its answer (up to 10 s), so a run repeats frame for frame.
        public bool isDone
        {
            get { return m_task.Wait(TimeSpan.FromSeconds(10)); }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public string error
        {
            get { return isDone ? m_task.Result.error : null; }
        }

        public byte[] bytes
        {
            get { return isDone ? m_task.Result.body : new byte[0]; }
        }

        public int bytesDownloaded
        {
            get { return bytes.Length; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); }
        }

        public void Dispose()
        {
        }

        public static string EscapeURL(string s)
        {
            return Uri.EscapeDataString(s).Replace("%20", "+");
        }
    }
}
