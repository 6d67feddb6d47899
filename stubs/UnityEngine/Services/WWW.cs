// Stand-in for Unity's WWW and WWWForm: real HTTP (one shared HttpClient, hosts rewritten by Host.MapUrl) and file:// reads, run asynchronously.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient sClient = new HttpClient(new SocketsHttpHandler { UseProxy = false, UseCookies = false });

        private readonly CancellationTokenSource mCancel = new CancellationTokenSource();
        private volatile bool mDone;
        private byte[] mBytes = new byte[0];
        private string mError;
        private Dictionary<string, string> mHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private string mText;
        private Texture2D mTexture;

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data, form == null ? null : form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Task.Run(() => Run(url, postData, headers));
        }

        public string url { get; }
        public bool isDone => mDone;
        /// <summary>
        /// Jumps straight from 0 to 1 when the request ends, unlike Unity, which reports the
        /// fraction downloaded so far; uploadProgress below behaves the same way.
        /// </summary>
        public float progress => mDone ? 1f : 0f;
        public float uploadProgress => mDone ? 1f : 0f;
        public override bool keepWaiting => !mDone;
        public string error => mDone ? mError : null;
        public byte[] bytes => mDone ? mBytes : new byte[0];
        public int bytesDownloaded => bytes.Length;
        public Dictionary<string, string> responseHeaders => mDone ? mHeaders : new Dictionary<string, string>();

        public string text
        {
            get
            {
                if (!mDone) return "";
                return mText ??= Encoding.UTF8.GetString(mBytes).TrimStart('\uFEFF');
            }
        }

        public Texture2D texture
        {
            get
            {
                if (!mDone) return new Texture2D(8, 8);
                if (mTexture == null)
                {
                    mTexture = new Texture2D(8, 8);
                    mTexture.LoadImage(mBytes);
                    mTexture.name = url;
                }
                return mTexture;
            }
        }

        /// <summary>
        /// Returns the same readable texture as texture, whereas Unity gives a texture whose pixels
        /// cannot be read back from script.
        /// </summary>
        public Texture2D textureNonReadable => texture;

        public AudioClip audioClip => GetAudioClip(false);
        /// <summary>
        /// Builds a clip with no samples, named after the URL, and never decodes the downloaded
        /// bytes, unlike Unity, which builds the clip from the response; threeD and stream are
        /// ignored.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD) => AudioClip.Create(url, 0, 1, 44100, false);
        public AudioClip GetAudioClip(bool threeD, bool stream) => GetAudioClip(threeD);

        public void LoadImageIntoTexture(Texture2D tex)
        {
            if (mDone && tex != null) tex.LoadImage(mBytes);
        }

        public void Dispose()
        {
            if (!mDone) mCancel.Cancel();
        }

        public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);

        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            StringBuilder sb = new StringBuilder();
            foreach (byte b in e.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(((int)b).ToString("x2"));
            }
            return sb.ToString();
        }

        public static string UnEscapeURL(string s) => UnEscapeURL(s, Encoding.UTF8);
        public static string UnEscapeURL(string s, Encoding e) => s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' '));

        private async Task Run(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (string.IsNullOrEmpty(url)) throw new ArgumentException("Empty URL");
                string local = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(url.Substring(7))
                    : Path.IsPathRooted(url) ? url : null;
                if (local != null)
                {
                    if (!File.Exists(local)) throw new IOException("Couldn't open file " + local);
                    mBytes = await File.ReadAllBytesAsync(local, mCancel.Token).ConfigureAwait(false);
                    return;
                }
                using HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, Host.MapUrl(url));
                string contentType = "application/x-www-form-urlencoded";
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                        else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
                }
                using HttpResponseMessage response = await sClient.SendAsync(request, mCancel.Token).ConfigureAwait(false);
                mBytes = await response.Content.ReadAsByteArrayAsync(mCancel.Token).ConfigureAwait(false);
                Dictionary<string, string> received = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                string status = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                received["STATUS"] = status;
                foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers) received[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers) received[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                mHeaders = received;
                if (!response.IsSuccessStatusCode) mError = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (OperationCanceledException) when (mCancel.IsCancellationRequested)
            {
                mError = "Request aborted";
            }
            catch (Exception e)
            {
                mError = string.IsNullOrEmpty(e.Message) ? e.GetType().Name : e.Message;
            }
            finally
            {
                mDone = true;
            }
        }
    }

    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> mFields = new List<KeyValuePair<string, string>>();
        private readonly List<(string name, byte[] data, string fileName, string mimeType)> mFiles = new List<(string, byte[], string, string)>();
        private readonly string mBoundary = "----StandInBoundary" + Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value) => mFields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, null, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, null);

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            mFiles.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        public Dictionary<string, string> headers
        {
            get
            {
                return new Dictionary<string, string>
                {
                    ["Content-Type"] = mFiles.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=\"" + mBoundary + "\""
                };
            }
        }

        public byte[] data
        {
            get
            {
                if (mFiles.Count == 0)
                {
                    List<string> pairs = new List<string>();
                    foreach (KeyValuePair<string, string> f in mFields) pairs.Add(WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value));
                    return Encoding.UTF8.GetBytes(string.Join("&", pairs));
                }
                MemoryStream body = new MemoryStream();
                void Write(string s) { byte[] b = Encoding.UTF8.GetBytes(s); body.Write(b, 0, b.Length); }
                foreach (KeyValuePair<string, string> f in mFields)
                {
                    Write("--" + mBoundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n" + f.Value + "\r\n");
                }
                foreach ((string name, byte[] data, string fileName, string mimeType) file in mFiles)
                {
                    Write("--" + mBoundary + "\r\nContent-Disposition: form-data; name=\"" + file.name + "\"; filename=\"" + file.fileName + "\"\r\nContent-Type: " + file.mimeType + "\r\n\r\n");
                    body.Write(file.data, 0, file.data.Length);
                    Write("\r\n");
                }
                Write("--" + mBoundary + "--\r\n");
                return body.ToArray();
            }
        }
    }
}
