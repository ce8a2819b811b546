// Stand-in for the engine's HTTP request plug-in, handing on to HttpClient. The callback runs on
// the frame loop's thread; response is null when the server cannot be reached.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP
{
    public class Response
    {
        public int status;
        public string Text;
    }

    public class Request
    {
        static readonly HttpClient client = new HttpClient();
        readonly HttpRequestMessage message;
        public Response response;

        public Request(string method, string uri)
        {
            message = new HttpRequestMessage(new HttpMethod(method), uri);
        }

        public void Send(Action<Request> callback)
        {
            Task.Run(async () => {
                try {
                    HttpResponseMessage answer = await client.SendAsync(message);
                    response = new Response { status = (int)answer.StatusCode, Text = await answer.Content.ReadAsStringAsync() };
                } catch (Exception) {
                    response = null;
                }
                Engine.Post(() => callback(this));
            });
        }
    }
}
