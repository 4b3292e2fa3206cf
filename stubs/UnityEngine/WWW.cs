// Stand-in for Unity's engine (UnityEngine.WWW): reads a local path or file:// address at once;
// `error` is set when the file is missing. Yielding it resumes the next frame. It holds no native
// handle, so Dispose has nothing to free.
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public string text { get; } = "";
        public string error { get; }
        public override bool keepWaiting => false;

        public WWW(string url)
        {
            string path = url.StartsWith("file://") ? new Uri(url).LocalPath : url;
            try { text = File.ReadAllText(path); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { error = e.Message; }
        }

        public void Dispose() { }
    }
}
