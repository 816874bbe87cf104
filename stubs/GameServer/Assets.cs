// Stand-in game server: the downloadable art under the asset path (map slices, camp backgrounds,
// level backdrops) as blank placeholder images of the art's size, at the paths the client asks for.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
	public static class Assets
	{
		private static readonly string[] Devices = { "iPhone@2x", "iPad", "iPad@2x", "android640", "android800", "android1200" };
		private static readonly Dictionary<string, byte[]> Blanks = new Dictionary<string, byte[]>();

		internal static IResult Art(string part, string kind, string device, string file)
		{
			int[] size = Size(kind, file);
			if (part != GameData.Config["RESOURCES_PART_URL"].ToString() || Array.IndexOf(Devices, device) < 0 || size == null)
			{
				return Results.NotFound();
			}
			return Results.Bytes(Blank(size[0], size[1]), "image/png");
		}

		private static int[] Size(string kind, string file)
		{
			Match m = Regex.Match(file, @"^(map_|camp_background|)([0-9]+)\.jpg$");
			int n = m.Success ? int.Parse(m.Groups[2].Value) : 0;
			switch (kind + ":" + m.Groups[1].Value)
			{
				case "MapBackgrounds:map_":
					return n >= 1 && n <= 90 ? new[] { 1024, 1024 } : null;
				case "camp:camp_background":
					return n == 1 ? new[] { 2346, 2160 } : n == 2 ? new[] { 2335, 2160 } : null;
				case "level_backgrounds:":
					return n >= 1 && n <= 45 ? new[] { 768, 1024 } : null;
			}
			return null;
		}

		internal static byte[] Blank(int width, int height)
		{
			lock (Blanks)
			{
				byte[] png;
				if (Blanks.TryGetValue(width + "x" + height, out png))
				{
					return png;
				}
				MemoryStream ms = new MemoryStream();
				ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
				MemoryStream ihdr = new MemoryStream();
				WriteInt(ihdr, width);
				WriteInt(ihdr, height);
				ihdr.Write(new byte[] { 8, 0, 0, 0, 0 });
				Chunk(ms, "IHDR", ihdr.ToArray());
				MemoryStream raw = new MemoryStream();
				using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal))
				{
					byte[] row = new byte[width + 1];
					for (int y = 0; y < height; y++)
					{
						z.Write(row);
					}
				}
				Chunk(ms, "IDAT", raw.ToArray());
				Chunk(ms, "IEND", new byte[0]);
				png = ms.ToArray();
				Blanks[width + "x" + height] = png;
				return png;
			}
		}

		private static void Chunk(Stream s, string type, byte[] data)
		{
			WriteInt(s, data.Length);
			byte[] td = new byte[data.Length + 4];
			Encoding.ASCII.GetBytes(type).CopyTo(td, 0);
			data.CopyTo(td, 4);
			s.Write(td);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in td)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
				}
			}
			WriteInt(s, (int)~crc);
		}

		private static void WriteInt(Stream s, int v)
		{
			s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });
		}
	}
}
