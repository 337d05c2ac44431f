/*
 * Returns the lowercase hexadecimal SHA-256 digest of a string's UTF-8 bytes, or null for null or
 * whitespace-only input.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

public class Hasher : MonoBehaviour
{
	public static string GetSha256( string hashKey )
	{
		byte[] inputBytes;
		byte[] hash;
		SHA256 sha256;
		string result;

		if ( hashKey == null )
		{
			return null;
		}

		// Only the check uses the trimmed text, so outer spaces still change the digest.
		if ( string.IsNullOrEmpty( hashKey.Trim() ) )
		{
			return null;
		}

		inputBytes = Encoding.UTF8.GetBytes( hashKey );
		sha256 = SHA256.Create();
		hash = sha256.ComputeHash( inputBytes );
		result = string.Empty;
		for ( int i = 0; i < hash.Length; i++ )
		{
			// Each byte becomes two hex digits, so the result has 64 characters.
			result += string.Format( "{0:x2}", hash[i] );
		}

		return result;
	}
}
