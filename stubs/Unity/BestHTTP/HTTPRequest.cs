// Stand-in for BestHTTP's HTTPRequest (namespace BestHTTP): the members src/ServerManager.cs and its
// callers use. Real requests over System.Net.Http.HttpClient; the callback runs on the main thread in a
// later frame (UnityEngine.Engine.Post). The request is an IEnumerator that keeps running until the answer
// is in and the callback has run, so `yield return StartCoroutine(request.Send())` waits for it. A failed
// connection or a timeout gives the callback a null response, with State Error or TimedOut.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Head, Post, Put, Delete, Patch }

    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest : IEnumerator
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        private readonly OnRequestFinishedDelegate callback;
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        private volatile bool done;

        public Uri Uri { get; private set; }
        public HTTPMethods MethodType { get; private set; }
        public HTTPRequestStates State { get; private set; }
        public HTTPResponse Response { get; private set; }
        public Exception Exception { get; private set; }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            this.callback = callback;
        }

        /// <summary>A form field, sent url-encoded in the body.</summary>
        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        /// <summary>Starts the request (once; a second call does nothing) and returns it to be waited on.</summary>
        public HTTPRequest Send()
        {
            if (State != HTTPRequestStates.Initial) return this;
            State = HTTPRequestStates.Processing;
            UnityEngine.Engine.BeginRequest();
            Task.Run(Run);
            return this;
        }

        private async Task Run()
        {
            HTTPResponse response = null;
            Exception error = null;
            try
            {
                using (var message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri))
                {
                    if (fields.Count > 0) message.Content = new FormUrlEncodedContent(fields);
                    using (HttpResponseMessage answer = await client.SendAsync(message).ConfigureAwait(false))
                    {
                        byte[] data = await answer.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        response = new HTTPResponse((int)answer.StatusCode, answer.ReasonPhrase ?? string.Empty, data);
                    }
                }
            }
            catch (Exception e)
            {
                error = e;
            }
            UnityEngine.Engine.Post(() => Finish(response, error));
        }

        private void Finish(HTTPResponse response, Exception error)
        {
            Response = response;
            Exception = error;
            State = error == null ? HTTPRequestStates.Finished
                : error is TaskCanceledException ? HTTPRequestStates.TimedOut : HTTPRequestStates.Error;
            if (error != null) UnityEngine.Debug.Log("HTTPRequest " + MethodType + " " + Uri + " failed: " + error.Message);
            try
            {
                if (callback != null) callback(this, response);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
            finally
            {
                done = true;
                UnityEngine.Engine.EndRequest();
            }
        }

        // IEnumerator: one frame per step until the request has finished and its callback has run.
        public object Current { get { return null; } }
        public bool MoveNext() { return !done; }
        public void Reset() { throw new NotSupportedException(); }
    }
}
