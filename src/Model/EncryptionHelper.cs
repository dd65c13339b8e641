using System.IO;
using System.Security.Cryptography;

namespace WordExpander.Model
{
	/// <summary>
	/// The AES layer of the data file. Key and IV are part of the file format, so they are fixed.
	/// </summary>
	public static class EncryptionHelper
	{
		private static readonly byte[] Key =
		{
			0x3A, 0x91, 0x5C, 0x07, 0xE2, 0x48, 0xB6, 0x1F, 0x6D, 0xC3, 0x25, 0x8E, 0x74, 0x0B, 0xF9, 0x52,
			0xA8, 0x16, 0xD4, 0x6F, 0x39, 0xE7, 0x80, 0x2C, 0x5B, 0x93, 0x0E, 0xC1, 0x47, 0xBA, 0x68, 0xF5
		};

		private static readonly byte[] IV =
		{
			0x1D, 0x84, 0xE9, 0x32, 0x7B, 0xC6, 0x05, 0x5F, 0xA2, 0x4E, 0x97, 0x38, 0xD0, 0x6A, 0x13, 0xBC
		};

		public static void AesEncryption(byte[] data, Stream output)
		{
			using (var aes = Aes.Create())
			using (var encryptor = aes.CreateEncryptor(Key, IV))
			{
				Write(encryptor.TransformFinalBlock(data, 0, data.Length), output);
			}
		}

		public static void AesDecryption(byte[] data, Stream output)
		{
			using (var aes = Aes.Create())
			using (var decryptor = aes.CreateDecryptor(Key, IV))
			{
				Write(decryptor.TransformFinalBlock(data, 0, data.Length), output);
			}
		}

		private static void Write(byte[] bytes, Stream output)
		{
			output.Write(bytes, 0, bytes.Length);
		}
	}
}
