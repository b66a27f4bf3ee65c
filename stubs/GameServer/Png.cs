// Stands in for the game's backend: Facebook's profile picture answer, a blank (transparent) PNG of the asked size.
using System.IO.Compression;
using System.Text;

namespace GameServer;

static class Png
{
	public static byte[] Blank(int w, int h)
	{
		var z = new MemoryStream();
		using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(new byte[(w * 4 + 1) * h]);
		var ihdr = new byte[13];
		BE(ihdr, 0, w); BE(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 6;
		var o = new MemoryStream();
		o.Write([137, 80, 78, 71, 13, 10, 26, 10]);
		Chunk(o, "IHDR", ihdr); Chunk(o, "IDAT", z.ToArray()); Chunk(o, "IEND", []);
		return o.ToArray();
	}

	static void Chunk(Stream o, string type, byte[] d)
	{
		var b = new byte[12 + d.Length];
		BE(b, 0, d.Length);
		Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
		d.CopyTo(b, 8);
		BE(b, 8 + d.Length, (int)Crc(b, 4, 4 + d.Length));
		o.Write(b);
	}

	static uint Crc(byte[] b, int off, int n)
	{
		uint c = 0xFFFFFFFF;
		for (int i = off; i < off + n; i++)
		{
			c ^= b[i];
			for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
		}
		return ~c;
	}

	static void BE(byte[] b, int at, int v)
	{
		b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
	}

	// Facebook's sizes: width/height (one alone gives a square) or type small/normal/large/square.
	public static (int, int) Size(IQueryCollection q)
	{
		int.TryParse(q["width"], out int w); int.TryParse(q["height"], out int h);
		int t = (string)q["type"] switch { "normal" => 100, "large" => 200, _ => 50 };
		if (w <= 0) w = h > 0 ? h : t;
		if (h <= 0) h = w;
		return (Math.Clamp(w, 1, 2048), Math.Clamp(h, 1, 2048));
	}
}
