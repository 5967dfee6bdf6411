// Stand-in for the Unity engine's WWW/WWWForm (real HTTP, 127.0.0.1 only), AndroidJavaClass (handed to Device), AssetBundle, TextAsset.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task<byte[]> task;
		readonly int frame = Time.frameCount;
		string failure;

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			task = Fetch(url, form);
		}
		async Task<byte[]> Fetch(string url, WWWForm form)
		{
			try
			{
				Uri uri = new Uri(url);
				if (uri.Host != "127.0.0.1") throw new HttpRequestException("Couldn't resolve host " + uri.Host);
				HttpResponseMessage r = form == null ? await client.GetAsync(uri) : await client.PostAsync(uri, new FormUrlEncodedContent(form.fields));
				if (!r.IsSuccessStatusCode) failure = (int)r.StatusCode + " " + r.ReasonPhrase;
				return await r.Content.ReadAsByteArrayAsync();
			}
			catch (Exception e) { failure = e.Message; return new byte[0]; }
		}

		public string url { get; }
		// Not done in the frame it is made; from the next frame on it waits for the answer, so runs repeat exactly.
		public bool isDone { get { if (Time.frameCount == frame) return false; task.Wait(); return true; } }
		public string error { get { return isDone ? failure : null; } }
		public byte[] bytes { get { return isDone ? task.Result : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture
		{
			get { Texture2D t = new Texture2D(2, 2); t.LoadImage(bytes); t.objName = url; return t; }
		}
		public void Dispose() { }
	}

	public class AndroidJavaClass : IDisposable
	{
		readonly string className;
		public AndroidJavaClass(string className) { this.className = className; }
		public void CallStatic(string methodName, params object[] args) { Device.AndroidDevice.CallStatic(className, methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args)
		{
			object r = Device.AndroidDevice.CallStatic(className, methodName, args);
			return r == null ? default : (T)r;
		}
		public void Dispose() { }
	}

	public static class AndroidJNIHelper
	{
		public static bool debug { get; set; }
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
		public byte[] bytes { get { return Encoding.UTF8.GetBytes(text); } }
	}

	// A bundle's assets are those the host registered with Resources.Register under the same names.
	public class AssetBundle : Object
	{
		/// <summary>
		/// The bytes are ignored and the bundle is ready at once. Unity parses the data and
		/// finishes loading over later frames.
		/// </summary>
		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary) { return new AssetBundleCreateRequest { assetBundle = new AssetBundle() }; }
		public AssetBundleRequest LoadAsync(string name, Type type) { return new AssetBundleRequest { asset = Resources.Load(name, type) }; }
		public void Unload(bool unloadAllLoadedObjects) { } // nothing is held here
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundleCreateRequest() { isDone = true; }
		public AssetBundle assetBundle { get; internal set; }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		/// <summary>
		/// The request is done when it is created, so the asset is there in the same frame. Unity's
		/// LoadAsync completes on a later frame.
		/// </summary>
		internal AssetBundleRequest() { isDone = true; }
		public Object asset { get; internal set; }
	}
}
