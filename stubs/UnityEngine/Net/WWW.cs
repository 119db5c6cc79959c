// Stand-in for Unity's WWW and Caching: real HTTP through one HttpClient that follows http_proxy per request, file:// reads, an in-memory bundle cache.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        sealed class EnvProxy : IWebProxy
        {
            public ICredentials Credentials { get; set; }

            static Uri Current
            {
                get
                {
                    var p = Environment.GetEnvironmentVariable("http_proxy");
                    return string.IsNullOrEmpty(p) ? null : new Uri(p.Contains("://") ? p : "http://" + p);
                }
            }

            public Uri GetProxy(Uri destination) => Current;
            public bool IsBypassed(Uri host) => Current == null;
        }

        static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { UseProxy = true, Proxy = new EnvProxy() }) { Timeout = Timeout.InfiniteTimeSpan };
        internal static readonly Dictionary<string, byte[]> s_Cache = new Dictionary<string, byte[]>();
        const int TimeoutSeconds = 30;

        volatile bool m_Done;
        float m_Progress;
        byte[] m_Bytes;
        string m_Error;
        AssetBundle m_Bundle;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, null) { }

        WWW(string url, byte[] postData, Dictionary<string, string> headers, string cacheKey)
        {
            this.url = url;
            Engine.BeginRequest();
            Task.Run(() => Run(postData, headers, cacheKey));
        }

        WWW(string url, byte[] cached)
        {
            this.url = url;
            m_Bytes = cached;
            m_Done = true;
        }

        readonly string url;
        public bool isDone => m_Done;
        public float progress => m_Done ? 1f : m_Progress;
        public string error => m_Done ? m_Error : null;
        public byte[] bytes => m_Done ? m_Bytes ?? new byte[0] : new byte[0];
        public string text => TextAsset.Decode(bytes);
        public override bool keepWaiting => !m_Done;

        public AssetBundle assetBundle
        {
            get
            {
                if (m_Bundle == null && m_Done && m_Error == null && m_Bytes != null)
                {
                    m_Bundle = AssetBundle.FromBytes(m_Bytes);
                }
                return m_Bundle;
            }
        }

        /// <summary>
        /// The cache here lives only in memory and is lost when the process ends, while Unity keeps
        /// downloaded bundles on disk across runs.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            var key = url.Split('?')[0] + "#" + version;
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(key, out var b))
                {
                    return new WWW(url, b);
                }
            }
            return new WWW(url, null, null, key);
        }

        async Task Run(byte[] postData, Dictionary<string, string> headers, string cacheKey)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    m_Bytes = await File.ReadAllBytesAsync(url.Substring(7));
                }
                else
                {
                    await Fetch(postData, headers);
                }
                if (cacheKey != null && m_Error == null)
                {
                    AssetBundle.FromBytes(m_Bytes);
                    lock (s_Cache)
                    {
                        s_Cache[cacheKey] = m_Bytes;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                m_Error = "Timed out";
            }
            catch (InvalidDataException)
            {
                m_Error = "Failed to decompress data for the AssetBundle '" + url + "'.";
            }
            catch (Exception e)
            {
                m_Error = e.Message;
            }
            finally
            {
                m_Done = true;
                Engine.EndRequest();
            }
        }

        async Task Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(TimeoutSeconds));
            using var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
            {
                req.Content = new ByteArrayContent(postData);
                req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            }
            if (headers != null)
            {
                foreach (var h in headers)
                {
                    if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                    {
                        req.Content.Headers.Remove(h.Key);
                        req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
            }
            using var resp = await s_Client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, cts.Token);
            long len = resp.Content.Headers.ContentLength ?? 0;
            using var s = await resp.Content.ReadAsStreamAsync(cts.Token);
            var ms = new MemoryStream();
            var buf = new byte[16384];
            int n;
            while ((n = await s.ReadAsync(buf, cts.Token)) > 0)
            {
                ms.Write(buf, 0, n);
                if (len > 0)
                {
                    m_Progress = Math.Min(1f, (float)ms.Length / len);
                }
            }
            m_Bytes = ms.ToArray();
            if (!resp.IsSuccessStatusCode)
            {
                m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
            }
        }
    }

    public static class Caching
    {
        /// <summary>
        /// Nothing in this stub enforces this value; Unity limits its cache to this many bytes.
        /// </summary>
        public static long maximumAvailableDiskSpace = long.MaxValue;

        public static bool CleanCache()
        {
            lock (WWW.s_Cache)
            {
                WWW.s_Cache.Clear();
            }
            return true;
        }
    }
}
