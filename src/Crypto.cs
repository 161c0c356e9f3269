/*
 * Turns strings into Base64 DES ciphertext and back, using ECB mode and PKCS7 padding. Encrypt and
 * Decrypt set up the provider identically, with the key taken from
 * PlayerPrefsObscured.DecryptValue. Decrypt only reverses Encrypt while both keep the same key and
 * settings.
 */
using UnityEngine;
using System.Text;
using System.IO;
using System.Security.Cryptography;

public class Crypto : MonoBehaviour {

	/// <summary>
	/// Convert.FromBase64String throws FormatException when the input is not valid Base64, before
	/// any decryption starts.
	/// </summary>
	public static string Decrypt(string encryptedString){
		DESCryptoServiceProvider myDESCryptoServiceProvider;

		myDESCryptoServiceProvider = new DESCryptoServiceProvider();
		
		myDESCryptoServiceProvider.Mode = CipherMode.ECB;
		myDESCryptoServiceProvider.Padding = PaddingMode.PKCS7;
		// DES needs an 8-byte key, and ASCII gives one byte per character, so the decrypted value
		// must be exactly 8 characters or setting Key throws.
		myDESCryptoServiceProvider.Key = Encoding.ASCII.GetBytes(CodeStage.AntiCheat.PlayerPrefsObscured.DecryptValue("OBSCURED_KEY_PLACEHOLDER"));
		
		// Create a memory stream.
		using (MemoryStream myMemoryStream = new MemoryStream(System.Convert.FromBase64String(encryptedString)))
		{

			// Reading through the decryptor removes the PKCS7 padding; a wrong key or damaged
			// ciphertext usually throws CryptographicException at the last block.
			using (CryptoStream myCryptoStream = new CryptoStream(myMemoryStream, myDESCryptoServiceProvider.CreateDecryptor(), CryptoStreamMode.Read))
			{
				using (StreamReader myStreamReader = new StreamReader(myCryptoStream, Encoding.ASCII))
				{	
					return myStreamReader.ReadToEnd();
				}
			}
		}
	}
	
	public static string Encrypt (string decryptedString) {

		DESCryptoServiceProvider myDESCryptoServiceProvider;
		
		myDESCryptoServiceProvider = new DESCryptoServiceProvider();
		
		myDESCryptoServiceProvider.Mode = CipherMode.ECB;
		myDESCryptoServiceProvider.Padding = PaddingMode.PKCS7;
		myDESCryptoServiceProvider.Key = Encoding.ASCII.GetBytes(CodeStage.AntiCheat.PlayerPrefsObscured.DecryptValue("OBSCURED_KEY_PLACEHOLDER"));
		
		// Create a memory stream.
		using (MemoryStream myMemoryStream = new MemoryStream())
		{

			using (CryptoStream myCryptoStream = new CryptoStream(myMemoryStream, myDESCryptoServiceProvider.CreateEncryptor(), CryptoStreamMode.Write))
			{	
				byte[] buffer = Encoding.Default.GetBytes(decryptedString);
				myCryptoStream.Write(buffer, 0, buffer.Length);
				// Without FlushFinalBlock the padded last block is never written. For example, 5
				// input bytes pad to 8 and give 12 Base64 characters, while 8 bytes pad to 16 and
				// give 24.
				myCryptoStream.FlushFinalBlock();

				// ToArray is read inside the using blocks, while the memory stream is still open.
				return System.Convert.ToBase64String(myMemoryStream.ToArray());
			}
		}
	}
}
