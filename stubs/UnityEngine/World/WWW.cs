// Stand-in for UnityEngine.WWW on local files: reads the file behind a file:// URL or a plain path.
// It is done from the frame after it was made (a coroutine yielding it waits one frame); a missing file sets error.
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly int m_Frame;
        byte[] m_Bytes;
        readonly string m_Error;

        public string url { get; }

        public WWW(string url)
        {
            this.url = url;
            m_Frame = Time.frameCount;
            string path = url ?? "";
            if (path.StartsWith("file://")) path = path.Substring("file://".Length);
            if (path.Contains("://")) { m_Error = "Cannot connect to destination host"; return; }   // no network headless
            try { m_Bytes = File.ReadAllBytes(path); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                m_Error = "Couldn't open file " + path;
            }
        }

        public bool isDone => Time.frameCount > m_Frame;
        public override bool keepWaiting => !isDone;

        /// <summary>Null on success (and until done), else the reason.</summary>
        public string error => isDone ? m_Error : null;

        public byte[] bytes => isDone && m_Bytes != null ? m_Bytes : new byte[0];

        /// <summary>A new texture decoded from the bytes each time (a blank 2x2 one when they are not an image).</summary>
        public Texture2D texture
        {
            get
            {
                // For non-image data Unity's WWW gives a small question-mark texture; this one
                // stays blank 2x2.
                var t = new Texture2D(2, 2);
                if (!t.LoadImage(bytes)) Debug.LogWarning("WWW: not an image: " + url);
                return t;
            }
        }
        public Texture2D textureNonReadable => texture;

        public void Dispose() { m_Bytes = null; }
    }
}
