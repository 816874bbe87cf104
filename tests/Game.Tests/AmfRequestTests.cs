/*
 * Checks the AMF request round trip without a network. A request's post data is parsed back with
 * AmfReader so its headers and bodies can be inspected. Replies are built from that same post data
 * with AmfWriter and fed to parseResponse, and the tests capture which handler it calls. The tests
 * cover, in turn, the request encoding, the shapes a successful initGame reply decodes to, and the
 * three ways a request reaches its fail handler. Global headers are static state on AMFRequest,
 * and the class runs in the Engine collection, so it never runs in parallel with other tests of
 * that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Amf;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class AmfRequestTests
    {
        /// <summary>
        /// Decodes a whole message from bytes; used both on a request's post data and inside Reply.
        /// </summary>
        static AmfMessage Read(byte[] bytes)
        {
            return new AmfReader(new MemoryStream(bytes)).ReadMessage();
        }

        /// <summary>
        /// Builds the server's answer to the request. The reply body's target is the request body's
        /// response id with the status appended: "/onResult" for success, "/onStatus" for a fault.
        /// Its content wraps the given object as AMF3. Reading the request's own post data keeps
        /// the id matched to whatever id parsePostData gave it.
        /// </summary>
        static byte[] Reply(AMFRequest request, string status, object content)
        {
            AmfMessage reply = new AmfMessage();
            reply.Bodies.Add(new AmfBody(Read(request.parsePostData()).Bodies[0].Response + status, "null", new Amf3Wrapper(content)));
            MemoryStream stream = new MemoryStream();
            new AmfWriter(stream).WriteMessage(reply);
            return stream.ToArray();
        }

        [Fact]
        public void InitGameRequestCarriesHeaderTargetAndArguments()
        {
            // Adding a second header under the same name replaces the first: the asserts below
            // find a single header holding only the second object's fields.
            AMFRequest.addGlobalHeader("data", false, new Amf3Object());
            Amf3Object headerData = new Amf3Object();
            headerData["mobileId"] = "m-42";
            headerData["password"] = "5f4dcc3b";
            AMFRequest.addGlobalHeader("data", false, headerData);
            Amf3Array requestParams = new Amf3Array();
            // The parameters are filled only after the request is built, yet they still appear in
            // the post data, so the request keeps the array and serializes it when parsePostData
            // runs.
            AMFRequest request = new AMFRequest("InitService", "initGame", requestParams);
            // An empty dense list as the first argument; it reads back as an Amf3Array with an
            // empty dense part.
            requestParams.DenseArray.Add((new Amf3Array()).DenseArray);
            requestParams.DenseArray.Add("en");

            byte[] bytes = request.parsePostData();
            AmfMessage message = Read(bytes);

            // The message opens with version 3.
            Assert.Equal(new byte[] { 0, 3 }, bytes[..2]);
            // The tail pins the exact encoding of the final argument.
            Assert.EndsWith("-11-06-05-65-6E", BitConverter.ToString(bytes));

            AmfHeader header = Assert.Single(message.Headers);
            Assert.Equal("data", header.Name);
            Assert.False(header.MustUnderstand);
            Assert.Equal("m-42", Resolver.Resolve(header.Content, "mobileId"));
            Assert.Equal("5f4dcc3b", Resolver.Resolve(header.Content, "password"));
            AmfBody body = Assert.Single(message.Bodies);
            Assert.Equal("InitService.initGame", body.Target);
            // Body content decodes to a list, with each argument wrapped in Amf3Wrapper.
            List<object> arguments = (List<object>)body.Content;
            Assert.Equal(2, arguments.Count);
            Assert.Empty(((Amf3Array)((Amf3Wrapper)arguments[0]).Content).DenseArray);
            Assert.Equal("en", ((Amf3Wrapper)arguments[1]).Content);
        }

        [Fact]
        public void InitGameReplyDecodesToTheShapesTheGameCasts()
        {
            // The reply root is an Amf3Array used by key, and Resolver.Resolve reads its entries
            // by name.
            Amf3Array root = new Amf3Array();
            Amf3Object user = new Amf3Object();
            user["maxLevel"] = 12;
            root.Add("userData", user);
            Amf3Array levels = new Amf3Array();
            for (int i = 1; i <= 2; i++)
            {
                Amf3Object level = new Amf3Object();
                level["number"] = i;
                level["title"] = "Level";
                // Each level's thresholds sum to 3000 + 300000 * i: 303000 for level 1 and 603000
                // for level 2, as the loop below checks.
                level["stars"] = new List<object> { 1000, 2000, 300000 * i };
                // A field written as null must read back as null, and so must a field never
                // written ("key").
                level["layout2"] = null;
                levels.DenseArray.Add(level);
            }
            root.Add("levels", levels);
            Amf3Array boosters = new Amf3Array();
            Amf3Object bomb = new Amf3Object();
            bomb["name"] = "bomb";
            bomb["canBeGift"] = true;
            bomb["coinsPrice"] = 1500;
            boosters.DenseArray.Add(bomb);
            root.Add("boosters", boosters);
            Amf3Array lives = new Amf3Array();
            lives.Add("lives", 5);
            lives.Add("lifeTimeLeft", -1);
            root.Add("lives", lives);
            root.Add("timestamp", 1767225600.0);

            Amf3Array requestParams = new Amf3Array();
            requestParams.DenseArray.Add((new Amf3Array()).DenseArray);
            AMFRequest request = new AMFRequest("InitService", "initGame", requestParams);
            object data = null;
            // parseResponse calls the handlers synchronously: data is already set when the call
            // returns.
            request.successHandler += new AMFRequest.OnSuccessResponseDelegate(d => data = d);
            request.failHandler += new AMFRequest.OnFailResponseDelegate(d => Assert.Fail("fail: " + d));
            // The second argument is the transport error; null means the bytes arrived.
            request.parseResponse(Reply(request, "/onResult", root), null);

            // The success handler gets an AMFResponse whose body content is the decoded root.
            object content = ((AMFResponse)data).body.Content;
            Assert.Equal(12, (int)((Amf3Object)Resolver.Resolve(content, "userData"))["maxLevel"]);
            int number = 0;
            foreach (Amf3Object le in ((Amf3Array)Resolver.Resolve(content, "levels")).DenseArray)
            {
                Assert.Equal(++number, (int)le["number"]);
                Assert.Equal("Level", le["title"].ToString());
                Assert.Null(le["layout2"]);
                Assert.Null(le["key"]);
                int sum = 0;
                // Integers sent in a plain List come back as the dense part of an Amf3Array.
                foreach (int v in ((Amf3Array)le["stars"]).DenseArray)
                {
                    sum += v;
                }
                Assert.Equal(3000 + 300000 * number, sum);
            }
            Assert.Equal(2, number);
            Amf3Object booster = (Amf3Object)((Amf3Array)Resolver.Resolve(content, "boosters")).DenseArray[0];
            Assert.Equal("bomb", (string)booster["name"]);
            Assert.True((bool)booster["canBeGift"]);
            Assert.Equal(1500, (int)booster["coinsPrice"]);
            Amf3Array livesRead = (Amf3Array)Resolver.Resolve(content, "lives");
            Assert.Equal(5, (int)livesRead.AssociativeArray["lives"]);
            Assert.Equal(-1, (int)livesRead.AssociativeArray["lifeTimeLeft"]);
            Assert.Equal(1767225600.0, Convert.ToDouble(Resolver.Resolve(content, "timestamp")));
            // A key absent from the root resolves to null rather than throwing.
            Assert.Null(Resolver.Resolve(content, "gifts"));
        }

        [Fact]
        public void FaultUnreadableReplyAndTransportErrorReachFailHandler()
        {
            AMFRequest request = new AMFRequest("StoreService", "addCoins", new Amf3Array());
            List<object> failures = new List<object>();
            request.successHandler += new AMFRequest.OnSuccessResponseDelegate(d => Assert.Fail("success"));
            request.failHandler += new AMFRequest.OnFailResponseDelegate(d => failures.Add(d));
            Amf3Object fault = new Amf3Object();
            fault["faultCode"] = "Server.Error";

            // A fault reply goes to failHandler as an AMFResponse whose content is the fault
            // object.
            request.parseResponse(Reply(request, "/onStatus", fault), null);
            // Bytes that start like a message but stop short are reported as a failure, not thrown
            // out of parseResponse.
            request.parseResponse(new byte[] { 0, 3, 0 }, null);
            // A transport error reaches failHandler as the plain string.
            request.parseResponse(null, "Connection refused");

            // Each of the three calls fails exactly once; the failure value for the cut-off reply
            // is not checked.
            Assert.Equal(3, failures.Count);
            Assert.Equal("Server.Error", Resolver.Resolve(((AMFResponse)failures[0]).body.Content, "faultCode"));
            Assert.Equal("Connection refused", failures[2]);
        }
    }
}
