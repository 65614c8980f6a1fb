using System;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

/// <summary>
/// Rijndael with a 256-bit block, CBC and PKCS7, as the web server uses it for the login password.
/// The key is the UTF-8 bytes of the key string padded with zeros to 32 bytes; the IV is 32 bytes
/// in base64.
/// </summary>
public static class DataEncryptor
{
	static byte[] Run(bool encrypt, byte[] data, string key, string ivBase64)
	{
		byte[] keyBytes = new byte[32];
		byte[] k = Encoding.UTF8.GetBytes(key);
		Array.Copy(k, keyBytes, Math.Min(k.Length, 32));
		PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new RijndaelEngine(256)), new Pkcs7Padding());
		cipher.Init(encrypt, new ParametersWithIV(new KeyParameter(keyBytes), Convert.FromBase64String(ivBase64)));
		return cipher.DoFinal(data);
	}

	public static string EncryptRJ256(byte[] plain, string key, string ivBase64)
	{
		return Convert.ToBase64String(Run(true, plain, key, ivBase64));
	}

	public static string DecryptRJ256(byte[] cipher, string key, string ivBase64)
	{
		return Encoding.UTF8.GetString(Run(false, cipher, key, ivBase64));
	}

	/// <summary>The text encrypted with a new random IV, as "cipher|iv" in base64.</summary>
	public static string Encrypt(string text, string key)
	{
		string iv = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
		return EncryptRJ256(Encoding.UTF8.GetBytes(text), key, iv) + "|" + iv;
	}
}
