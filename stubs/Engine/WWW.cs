// Stand-in for the engine: WWW posts a WWWForm over HTTP (application/x-www-form-urlencoded);
// `yield return www` waits for the answer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => _fields.Add(new KeyValuePair<string, string>(fieldName, value));

        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&",
            _fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task<(string text, string error)> _request;

        public WWW(string url, WWWForm form)
        {
            var content = new ByteArrayContent(form.data);
            content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
            _request = Post(url, content);
        }

        static async Task<(string, string)> Post(string url, HttpContent content)
        {
            try
            {
                var response = await Client.PostAsync(url, content).ConfigureAwait(false);
                var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                return (body, response.IsSuccessStatusCode ? null : ((int)response.StatusCode).ToString());
            }
            catch (Exception e)
            {
                return (string.Empty, e.Message);
            }
        }

        public bool isDone => _request.IsCompleted;
        public string text => isDone ? _request.Result.text : string.Empty;
        public string error => isDone ? _request.Result.error : null;

        /// <summary>The coroutine waiting on it blocks until the answer, so runs repeat exactly.</summary>
        internal bool WaitDone()
        {
            _request.Wait();
            return true;
        }

        /// <summary>
        /// Dispose does nothing in this stub, so a request still in flight goes on to its end;
        /// Unity's WWW aborts an unfinished download when disposed.
        /// </summary>
        public void Dispose() { }
    }
}
