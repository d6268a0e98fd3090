/*
 * Encrypts a string to bytes and back with AES in CBC mode with PKCS7 padding, using a 32-byte key
 * and a 16-byte IV derived by PBKDF2-SHA1 over 1000 iterations from a password and a salt. Encrypt
 * and Decrypt repeat the same derivation step for step. A round trip therefore works only when
 * both calls get the same password and salt and both keep the same text encodings. No state is
 * kept between calls.
 */
using PCLCrypto;
using System.Text;

public static class EncryptionHelper
{
    public static byte[] Encrypt(string plainText, string pw, string salt)
    {
        // Derive key and IV using PBKDF2
        var pwBuffer = PCLCrypto.WinRTCrypto.CryptographicBuffer.ConvertStringToBinary(pw, Encoding.UTF8);
        // The salt is encoded as UTF-16 while the password is UTF-8, and Decrypt uses the same
        // pairing, so changing either side alone yields a different key.
        var saltBuffer = PCLCrypto.WinRTCrypto.CryptographicBuffer.ConvertStringToBinary(salt, Encoding.Unicode);
        // Plain text is UTF-16, so "ab" becomes 4 bytes, which PKCS7 pads to one 16-byte block of
        // output, while 8 characters (16 bytes) produce 32 bytes.
        var plainTextBuffer = PCLCrypto.WinRTCrypto.CryptographicBuffer.ConvertStringToBinary(plainText, Encoding.Unicode);

        var pbkdf2 = PCLCrypto.WinRTCrypto.KeyDerivationAlgorithmProvider.OpenAlgorithm(KeyDerivationAlgorithm.Pbkdf2Sha1);
        var pbkdfParams = PCLCrypto.WinRTCrypto.KeyDerivationParameters.BuildForPbkdf2(saltBuffer, 1000);
        var key = pbkdf2.CreateKey(pwBuffer);
        // 32 bytes of key material give AES-256.
        var keyMaterial = PCLCrypto.WinRTCrypto.CryptographicEngine.DeriveKeyMaterial(key, pbkdfParams, 32);
        var key2 = pbkdf2.CreateKey(pwBuffer);
        // The same password, salt and iteration count are used again, so these IV bytes are
        // reproducible and Decrypt can rebuild them without storing them.
        var ivMaterial = PCLCrypto.WinRTCrypto.CryptographicEngine.DeriveKeyMaterial(key2, pbkdfParams, 16);

        // Using derived key and IV, encrypt plain text
        var aes = PCLCrypto.WinRTCrypto.SymmetricKeyAlgorithmProvider.OpenAlgorithm(PCLCrypto.SymmetricAlgorithm.AesCbcPkcs7);
        var symetricKey = aes.CreateSymmetricKey(keyMaterial);
        var encryptedByteArray = PCLCrypto.WinRTCrypto.CryptographicEngine.Encrypt(symetricKey, plainTextBuffer, ivMaterial);
        PCLCrypto.WinRTCrypto.CryptographicBuffer.CopyToByteArray(encryptedByteArray, out byte[] encryptedData);
        return encryptedData;
    }

    /// <summary>
    /// Rebuilds the key and IV exactly as Encrypt does, so the pw and salt must match the ones used
    /// to encrypt.
    /// </summary>
    public static string Decrypt(byte[] encryptedData, string pw, string salt)
    {
        // Derive key and IV using PBKDF2
        var pwBuffer = PCLCrypto.WinRTCrypto.CryptographicBuffer.ConvertStringToBinary(pw, Encoding.UTF8);
        var saltBuffer = PCLCrypto.WinRTCrypto.CryptographicBuffer.ConvertStringToBinary(salt, Encoding.Unicode);
        var encryptedDataArray = PCLCrypto.WinRTCrypto.CryptographicBuffer.CreateFromByteArray(encryptedData);

        var pbkdf2 = PCLCrypto.WinRTCrypto.KeyDerivationAlgorithmProvider.OpenAlgorithm(KeyDerivationAlgorithm.Pbkdf2Sha1);
        var pbkdfParams = PCLCrypto.WinRTCrypto.KeyDerivationParameters.BuildForPbkdf2(saltBuffer, 1000);
        var key = pbkdf2.CreateKey(pwBuffer);
        var keyMaterial = PCLCrypto.WinRTCrypto.CryptographicEngine.DeriveKeyMaterial(key, pbkdfParams, 32);
        var key2 = pbkdf2.CreateKey(pwBuffer);
        var ivMaterial = PCLCrypto.WinRTCrypto.CryptographicEngine.DeriveKeyMaterial(key2, pbkdfParams, 16);

        // Using derived key and IV, decrypt encrypted data
        var aes = PCLCrypto.WinRTCrypto.SymmetricKeyAlgorithmProvider.OpenAlgorithm(PCLCrypto.SymmetricAlgorithm.AesCbcPkcs7);
        var symetricKey = aes.CreateSymmetricKey(keyMaterial);
        var decryptedBinaryString = PCLCrypto.WinRTCrypto.CryptographicEngine.Decrypt(symetricKey, encryptedDataArray, ivMaterial);

        // Decodes as UTF-16 to mirror how Encrypt turned the plain text into bytes.
        return PCLCrypto.WinRTCrypto.CryptographicBuffer.ConvertBinaryToString(Encoding.Unicode, decryptedBinaryString);
    }
}
