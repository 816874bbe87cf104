using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class EngineTests : GameTest
	{
		[Fact]
		public void DestroyTakesEffectAtTheEndOfTheFrame()
		{
			GameObject go = new GameObject("Box");
			EngineProbe probe = go.AddComponent<EngineProbe>();
			int before = EngineProbe.destroyedCount;
			UnityEngine.Object.Destroy(go);
			Assert.True(go != null);
			Assert.Same(go, GameObject.Find("Box"));
			Engine.Step();
			Assert.True(go == null);
			Assert.False(probe);
			Assert.Null(GameObject.Find("Box"));
			Assert.Equal(before + 1, EngineProbe.destroyedCount);
		}

		[Fact]
		public void InstantiateClonesTheHierarchyAndRemapsInnerReferences()
		{
			GameObject outside = new GameObject("Outside");
			GameObject prefab = new GameObject("Levelicon");
			GameObject label = new GameObject("Label");
			label.transform.parent = prefab.transform;
			EngineProbe probe = prefab.AddComponent<EngineProbe>();
			probe.inner = label;
			probe.outer = outside.transform;
			probe.value = 7;

			EngineProbe copy = UnityEngine.Object.Instantiate(probe) as EngineProbe;

			Assert.NotSame(probe, copy);
			Assert.Equal("Levelicon(Clone)", copy.gameObject.name);
			Assert.Equal("Label", copy.inner.name);
			Assert.NotSame(label, copy.inner);
			Assert.Same(copy.transform, copy.inner.transform.parent);
			Assert.Same(outside.transform, copy.outer);
			Assert.Equal(7, copy.value);
			Assert.True(copy.awoken);
		}

		[Fact]
		public void CoroutineRunsToItsFirstYieldAndWaitsScaledTime()
		{
			EngineProbe probe = new GameObject("Host").AddComponent<EngineProbe>();
			Time.timeScale = 0f;
			probe.StartCoroutine(probe.Waiter());
			Assert.Equal("start;", probe.log);
			Engine.Run(2f);
			Assert.Equal("start;", probe.log);
			Time.timeScale = 1f;
			Engine.Run(0.9f);
			Assert.Equal("start;", probe.log);
			Engine.Run(0.2f);
			Assert.Equal("start;done;", probe.log);
		}

		[Fact]
		public void CoroutineStopsWhenItsObjectIsDeactivatedAndCannotStartOnAnInactiveOne()
		{
			EngineProbe probe = new GameObject("Host").AddComponent<EngineProbe>();
			probe.StartCoroutine(probe.Waiter());
			probe.gameObject.SetActive(false);
			probe.gameObject.SetActive(true);
			Engine.Run(2f);
			Assert.Equal("start;", probe.log);
			probe.gameObject.SetActive(false);
			Assert.Null(probe.StartCoroutine(probe.Waiter()));
			Assert.Equal("start;", probe.log);
		}

		[Fact]
		public void InvokeCallsTheParameterlessOverloadAfterTheDelay()
		{
			EngineProbe probe = new GameObject("Host").AddComponent<EngineProbe>();
			probe.Invoke("Reposition", 0.5f);
			Engine.Run(0.4f);
			Assert.Equal("", probe.log);
			Engine.Run(0.2f);
			Assert.Equal("()", probe.log);
		}

		[Fact]
		public void SendMessageReachesPrivateMethodsButNotInactiveObjects()
		{
			EngineProbe probe = new GameObject("Jewel").AddComponent<EngineProbe>();
			probe.SendMessage("OnDrag", new Vector2(-40f, 0f));
			Assert.Equal("drag-40", probe.log);
			probe.gameObject.SetActive(false);
			probe.SendMessage("OnDrag", new Vector2(5f, 0f));
			Assert.Equal("drag-40", probe.log);
		}

		[Fact]
		public void SceneLoadKeepsDontDestroyOnLoadObjects()
		{
			Engine.SceneBuilder = delegate(string scene) { new GameObject(scene + "Root").AddComponent<EngineProbe>(); };
			GameObject kept = new GameObject("Controllers");
			UnityEngine.Object.DontDestroyOnLoad(kept);
			GameObject child = new GameObject("GameController");
			child.transform.parent = kept.transform;
			GameObject dropped = new GameObject("Old");

			Application.LoadLevel("MapScene");
			Assert.NotNull(GameObject.Find("Old"));
			Engine.Step();

			Assert.True(dropped == null);
			Assert.NotNull(GameObject.Find("Controllers/GameController"));
			Assert.True(GameObject.Find("MapSceneRoot").GetComponent<EngineProbe>().awoken);
			Assert.Equal("MapScene", Application.loadedLevelName);
			Assert.Equal(1, Application.loadedLevel);
		}

		[Fact]
		public void WwwReadsHttpAnswersErrorsAndLocalFiles()
		{
			TcpListener portProbe = new TcpListener(IPAddress.Loopback, 0);
			portProbe.Start();
			int port = ((IPEndPoint)portProbe.LocalEndpoint).Port;
			portProbe.Stop();
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Thread server = new Thread(delegate()
			{
				for (int i = 0; i < 2; i++)
				{
					HttpListenerContext ctx = listener.GetContext();
					string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
					ctx.Response.StatusCode = ctx.Request.Url.AbsolutePath == "/missing" ? 404 : 200;
					byte[] answer = Encoding.UTF8.GetBytes("got " + body);
					ctx.Response.OutputStream.Write(answer, 0, answer.Length);
					ctx.Response.Close();
				}
			});
			server.Start();
			try
			{
				WWWForm form = new WWWForm();
				form.AddField("uid", 5);
				WWW post = new WWW("http://127.0.0.1:" + port + "/api", form);
				WWW missing = new WWW("http://127.0.0.1:" + port + "/missing");
				Engine.Step();
				Assert.True(post.isDone);
				Assert.Null(post.error);
				Assert.Equal("got uid=5", post.text);
				Assert.StartsWith("404", missing.error);
			}
			finally
			{
				listener.Stop();
			}

			string png = Path.Combine(Application.persistentDataPath, "map_1.png");
			byte[] header = new byte[24];
			new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }.CopyTo(header, 0);
			header[18] = 5;
			header[19] = 0x78;
			header[22] = 4;
			header[23] = 0x1A;
			File.WriteAllBytes(png, header);
			Texture2D texture = new WWW("file://" + png).textureNonReadable;
			Assert.Equal(1400, texture.width);
			Assert.Equal(1050, texture.height);
			Assert.Equal(8, new WWW("file://" + png + ".none").textureNonReadable.width);
		}
	}
}
