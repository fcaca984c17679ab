/*
 * Encrypts and decrypts strings with a Rijndael cipher built once from a key and an initialization
 * vector. The constructor turns both strings into 32-byte arrays and creates one encryptor and one
 * decryptor that every later call reuses. Encrypt turns text into UTF-8 bytes, then cipher bytes,
 * then Base64. Decrypt runs the same path backwards, and both return an empty string when any step
 * throws.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;

public sealed class Encryption
{
    private ICryptoTransform encryptor = null;
    private ICryptoTransform decryptor = null;
    private RijndaelManaged algorithm = null;

    public Encryption(string Key, string InitializationVector)
    {
        //-- Convert key and initialization vector to bytes.
        byte[] baKey = new byte[32];
        // Both arrays are 32 bytes to match the 256-bit key and block size. Each character becomes
        // one byte: shorter strings leave the remaining bytes at their default, and longer strings
        // are cut at 32 characters. A character above 255 makes Convert.ToByte throw.
        byte[] baIV = new byte[32];

        int iLen = baKey.Length > Key.Length ? Key.Length : baKey.Length;

        for(int iCounter = 0; iCounter < iLen; iCounter++)
            baKey[iCounter] = Convert.ToByte(Key[iCounter]);

        iLen = baIV.Length > InitializationVector.Length ? InitializationVector.Length : baIV.Length;

        for(int iCounter = 0; iCounter < iLen; iCounter++)
            baIV[iCounter] = Convert.ToByte(InitializationVector[iCounter]);

        //-- Create encryptor and decryptor.
        algorithm = new RijndaelManaged();
		algorithm.BlockSize = 256;
        algorithm.KeySize = 256;
        encryptor = algorithm.CreateEncryptor(baKey, baIV);
        decryptor = algorithm.CreateDecryptor(baKey, baIV);
    }

    public string Encrypt(string UnEncryptedSource)
    {
        using(MemoryStream msEncryptedSource = new MemoryStream())
        {
            using(CryptoStream csEncryptionStream = new CryptoStream(msEncryptedSource, encryptor, CryptoStreamMode.Write))
            {
				try
				{
					byte[] bUnEncryptedSource = Encoding.UTF8.GetBytes(UnEncryptedSource);
					csEncryptionStream.Write(bUnEncryptedSource, 0, bUnEncryptedSource.Length);

					// FlushFinalBlock pads and writes the last block. For example, 3 UTF-8 bytes
					// become one 32-byte block, which Base64 turns into 44 characters.
					csEncryptionStream.FlushFinalBlock();

					byte[] bEncryptedSource = msEncryptedSource.ToArray();
					return Convert.ToBase64String(bEncryptedSource);
				}
				catch
				{
					return "";
				}
            }
        }
    }

    public string Decrypt(string EncryptedSource)
    {
        using(MemoryStream msEncryptedSource = new MemoryStream())
        {
            using(CryptoStream csEncryptionStream = new CryptoStream(msEncryptedSource, decryptor, CryptoStreamMode.Write))
            {
				try
				{
					byte[] bEncryptedSource = Convert.FromBase64String(EncryptedSource);
					csEncryptionStream.Write(bEncryptedSource, 0, bEncryptedSource.Length);

					// Here FlushFinalBlock checks and strips the padding, so invalid Base64 or bad
					// padding throws and ends in the empty-string return.
					csEncryptionStream.FlushFinalBlock();

					byte[] bUnEncryptedSource = msEncryptedSource.ToArray();
					return Encoding.UTF8.GetString(bUnEncryptedSource);
				}
				catch
				{
					return "";
				}
            }
        }
    }
}
