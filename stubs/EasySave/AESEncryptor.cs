// Stand-in for Easy Save 2: MoodkieSecurity.AESEncryptor (real AES-128-CBC, key from the password by PBKDF2)
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MoodkieSecurity
{
	// Layout of the encrypted bytes: a random 16-byte IV, then the AES-CBC (PKCS7) cipher text.
	// The key is PBKDF2-SHA1(password, salt = IV, 100 rounds), 16 bytes. Strings travel as Base64.
	public class AESEncryptor
	{
		const int IvSize = 16;
		const int KeySize = 16;
		const int Iterations = 100;

		readonly string mPassword;

		public AESEncryptor(string password)
		{
			if (password == null)
			{
				throw new ArgumentNullException("password");
			}
			mPassword = password;
		}

		public byte[] Encrypt(byte[] data)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Mode = CipherMode.CBC;
				aes.Padding = PaddingMode.PKCS7;
				aes.GenerateIV();
				aes.Key = DeriveKey(aes.IV);
				using (MemoryStream ms = new MemoryStream())
				{
					ms.Write(aes.IV, 0, IvSize);
					using (ICryptoTransform enc = aes.CreateEncryptor())
					using (CryptoStream cs = new CryptoStream(ms, enc, CryptoStreamMode.Write))
					{
						cs.Write(data, 0, data.Length);
					}
					return ms.ToArray();
				}
			}
		}

		public byte[] Decrypt(byte[] data)
		{
			if (data == null || data.Length < IvSize)
			{
				throw new CryptographicException("The data is too short to hold an IV");
			}
			byte[] iv = new byte[IvSize];
			Buffer.BlockCopy(data, 0, iv, 0, IvSize);
			using (Aes aes = Aes.Create())
			{
				aes.Mode = CipherMode.CBC;
				aes.Padding = PaddingMode.PKCS7;
				aes.IV = iv;
				aes.Key = DeriveKey(iv);
				using (ICryptoTransform dec = aes.CreateDecryptor())
				{
					return dec.TransformFinalBlock(data, IvSize, data.Length - IvSize);
				}
			}
		}

		public string Encrypt(string text)
		{
			return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(text)));
		}

		public string Decrypt(string base64)
		{
			return Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(base64.Trim())));
		}

		byte[] DeriveKey(byte[] salt)
		{
			return Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(mPassword), salt, Iterations, HashAlgorithmName.SHA1, KeySize);
		}
	}
}
