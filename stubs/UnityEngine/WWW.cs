// Stand-in for Unity's UnityEngine.WWW (engine absent): file:// URLs are read at once; other URLs answer an error
// (no network here).
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction
	{
		public byte[] bytes { get; private set; }
		public string error { get; private set; }
		public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }
		public override bool keepWaiting { get { return false; } }
		public Texture2D textureNonReadable { get { return error == null ? new Texture2D(2, 2, TextureFormat.ARGB32, false) : null; } }

		public WWW(string url)
		{
			if (url.StartsWith("file://"))
			{
				var path = Uri.UnescapeDataString(url.Substring("file://".Length));
				if (File.Exists(path)) bytes = File.ReadAllBytes(path);
				else error = "404 Not Found: " + path;
			}
			else error = "Cannot resolve destination host";
		}

		public static string EscapeURL(string s, Encoding e) { return Uri.EscapeDataString(s); }
	}
}
