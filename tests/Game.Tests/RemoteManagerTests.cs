using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Amf;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RemoteManagerTests : GameTest
    {
        static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        static object Call(string url, AMFRequest request)
        {
            object result = null;
            request.successHandler += new AMFRequest.OnSuccessResponseDelegate(d => result = d);
            request.failHandler += new AMFRequest.OnFailResponseDelegate(d => result = "fail: " + d);
            RemoteManager remote = new GameObject("ServerController").AddComponent<RemoteManager>();
            remote.url = url;
            remote.Call(request);
            Assert.True(Engine.RunUntil(() => result != null, 5f));
            return result;
        }

        [Fact]
        public void AddCoinsGoesThroughTheGatewayAndReturnsTheNewBalance()
        {
            string url = "http://127.0.0.1:" + FreePort() + "/gateway/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            string seen = null;
            listener.GetContextAsync().ContinueWith(t =>
            {
                AmfBody call = new AmfReader(t.Result.Request.InputStream).ReadMessage().Bodies[0];
                int value = (int)((Amf3Wrapper)((List<object>)call.Content)[0]).Content;
                seen = call.Target + "(" + value + ")";
                Amf3Array answer = new Amf3Array();
                answer.Add("coins", 100 + value);
                AmfMessage reply = new AmfMessage();
                reply.Bodies.Add(new AmfBody(call.Response + "/onResult", "null", new Amf3Wrapper(answer)));
                MemoryStream stream = new MemoryStream();
                new AmfWriter(stream).WriteMessage(reply);
                t.Result.Response.OutputStream.Write(stream.ToArray());
                t.Result.Response.Close();
            });
            Amf3Array requestParams = new Amf3Array();
            requestParams.DenseArray.Add(15);

            object data = Call(url, new AMFRequest("StoreService", "addCoins", requestParams));
            listener.Stop();

            Assert.Equal("StoreService.addCoins(15)", seen);
            object content = ((AMFResponse)data).body.Content;
            while (content is Amf3Wrapper)
            {
                content = ((Amf3Wrapper)content).Content;
            }
            Assert.Equal(115, (int)((Amf3Array)content).AssociativeArray["coins"]);
        }

        [Fact]
        public void DeadGatewayReachesFailHandler()
        {
            object data = Call("http://127.0.0.1:" + FreePort() + "/gateway/", new AMFRequest("LivesService", "getLives", new Amf3Array()));

            Assert.StartsWith("fail: ", (string)data);
            Assert.True(((string)data).Length > "fail: ".Length);
        }
    }
}
