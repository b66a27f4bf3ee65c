// Hashing and the save's encryption: AES-GCM keyed by PBKDF2 from a passphrase, Base64 text of salt|nonce|tag|cipher.
using System;
using System.Security.Cryptography;
using System.Text;

namespace GameSecurity {
	public static class EncryptionHash {
		/// <summary>
		/// Returns the MD5 of the UTF-8 bytes as lowercase hex.
		/// </summary>
		public static string Md5Sum(string text) {
			return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
		}
	}

	public static class StringCipher {
		const string Pass = "Shepherd.Farm.Save";

		static AesGcm Cipher(string pass, byte[] salt) {
			// Derives a 32-byte key with PBKDF2-SHA256 at 10000 iterations from the pass and salt,
			// and uses a 16-byte tag.
			return new AesGcm(Rfc2898DeriveBytes.Pbkdf2(pass, salt, 10000, HashAlgorithmName.SHA256, 32), 16);
		}

		public static string Encrypt(string plainText, string passPhrase = Pass) {
			byte[] plain = Encoding.UTF8.GetBytes(plainText);
			// Layout: bytes 0 to 15 are the salt, 16 to 27 the nonce, 28 to 43 the tag, and 44
			// onward the cipher text, which is as long as the plain text; 10 bytes of text give
			// 54.
			byte[] b = new byte[44 + plain.Length];
			// A random salt and nonce fill the first 28 bytes, so the same text encrypts
			// differently on each call.
			RandomNumberGenerator.Fill(b.AsSpan(0, 28));
			using (AesGcm a = Cipher(passPhrase, b[..16]))
				a.Encrypt(b.AsSpan(16, 12), plain, b.AsSpan(44), b.AsSpan(28, 16));
			return Convert.ToBase64String(b);
		}

		public static string Decrypt(string cipherText, string passPhrase = Pass) {
			byte[] b = Convert.FromBase64String(cipherText);
			// Anything under 44 bytes cannot hold the header; AesGcm.Decrypt throws if the tag
			// does not match.
			if (b.Length < 44)
				throw new CryptographicException("Not a cipher text");
			byte[] plain = new byte[b.Length - 44];
			using (AesGcm a = Cipher(passPhrase, b[..16]))
				a.Decrypt(b.AsSpan(16, 12), b.AsSpan(44), b.AsSpan(28, 16), plain);
			return Encoding.UTF8.GetString(plain);
		}
	}
}
