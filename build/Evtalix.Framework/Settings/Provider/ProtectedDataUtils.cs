/*
 * Encrypts and decrypts strings with Windows DPAPI at machine scope. Text and entropy are
 * converted with UTF-8, and the cipher is stored as Base64. When a format or cryptographic error
 * occurs, Encrypt returns an empty string and Decrypt returns its input unchanged.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Evtalix.Framework.Settings.Provider
{
	class ProtectedDataUtils
	{
		public static string Encrypt(string value, string entropy)
		{
			return Encrypt(value, Encoding.UTF8.GetBytes(entropy));
		}

		public static string Encrypt(string value, byte[] entropyBytes)
		{
			try
			{
				return Convert.ToBase64String(
					ProtectedData.Protect(
						Encoding.UTF8.GetBytes(value),
						entropyBytes,
						DataProtectionScope.LocalMachine
						)
					);
			}
			catch (FormatException)
			{
			}
			catch (CryptographicException)
			{
			}

			return string.Empty;
		}

		public static string Decrypt(string cipher, string entropy)
		{
			return Decrypt(cipher, Encoding.UTF8.GetBytes(entropy));
		}

		public static string Decrypt(string cipher, byte[] entropyBytes)
		{
			try
			{
				byte[] clearBytes = ProtectedData.Unprotect(Convert.FromBase64String(cipher),
															entropyBytes,
															DataProtectionScope.LocalMachine);

				return Encoding.UTF8.GetString(clearBytes);
			}
			catch (FormatException)
			{
			}
			catch (CryptographicException)
			{
			}

			// Input that is not valid Base64 DPAPI output, such as plain text, comes back as it
			// is.
			return cipher;
		}
	}
}
