using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encrypts the identity token for the server: AES with the game's key, a fresh IV in front of the
/// cipher text, all as Base64.
/// </summary>
public class Encryptation
{
	public static readonly byte[] key = SHA256.HashData(Encoding.UTF8.GetBytes("game server token key"));

	public static string Encrypt(string text)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = key;
			aes.GenerateIV();
			byte[] plain = Encoding.UTF8.GetBytes(text ?? string.Empty);
			byte[] cipher = aes.EncryptCbc(plain, aes.IV);
			byte[] all = new byte[aes.IV.Length + cipher.Length];
			aes.IV.CopyTo(all, 0);
			cipher.CopyTo(all, aes.IV.Length);
			return Convert.ToBase64String(all);
		}
	}
}
