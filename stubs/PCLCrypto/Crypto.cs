// Stand-in for the PCLCrypto package: what EncryptionHelper calls, handed on to System.Security.Cryptography.
using System;
using System.Security.Cryptography;
using System.Text;

namespace PCLCrypto
{
    public enum KeyDerivationAlgorithm
    {
        Pbkdf2Sha1
    }

    public enum SymmetricAlgorithm
    {
        AesCbcPkcs7
    }

    public static class WinRTCrypto
    {
        public static CryptographicBuffer CryptographicBuffer { get; } = new CryptographicBuffer();
        public static KeyDerivationAlgorithmProviderFactory KeyDerivationAlgorithmProvider { get; } = new KeyDerivationAlgorithmProviderFactory();
        public static KeyDerivationParametersFactory KeyDerivationParameters { get; } = new KeyDerivationParametersFactory();
        public static SymmetricKeyAlgorithmProviderFactory SymmetricKeyAlgorithmProvider { get; } = new SymmetricKeyAlgorithmProviderFactory();
        public static CryptographicEngine CryptographicEngine { get; } = new CryptographicEngine();
    }

    public class CryptographicBuffer
    {
        public byte[] ConvertStringToBinary(string value, Encoding encoding)
        {
            return encoding.GetBytes(value);
        }

        public string ConvertBinaryToString(Encoding encoding, byte[] buffer)
        {
            return encoding.GetString(buffer);
        }

        public byte[] CreateFromByteArray(byte[] value)
        {
            return (byte[])value.Clone();
        }

        public void CopyToByteArray(byte[] buffer, out byte[] value)
        {
            value = (byte[])buffer.Clone();
        }

        public string EncodeToBase64String(byte[] buffer)
        {
            return Convert.ToBase64String(buffer);
        }
    }

    public class CryptographicKey
    {
        internal CryptographicKey(byte[] material)
        {
            Material = material;
        }

        internal byte[] Material { get; }
    }

    public class KeyDerivationParameters
    {
        internal byte[] Salt;
        internal int IterationCount;
    }

    public class KeyDerivationParametersFactory
    {
        public KeyDerivationParameters BuildForPbkdf2(byte[] pbkdf2Salt, int iterationCount)
        {
            return new KeyDerivationParameters { Salt = pbkdf2Salt, IterationCount = iterationCount };
        }
    }

    // The only key derivation the app names is PBKDF2 with SHA-1.
    public class KeyDerivationAlgorithmProvider
    {
        public CryptographicKey CreateKey(byte[] keyMaterial)
        {
            return new CryptographicKey(keyMaterial);
        }
    }

    public class KeyDerivationAlgorithmProviderFactory
    {
        public KeyDerivationAlgorithmProvider OpenAlgorithm(KeyDerivationAlgorithm algorithm)
        {
            return new KeyDerivationAlgorithmProvider();
        }
    }

    // The only symmetric algorithm the app names is AES in CBC mode with PKCS#7 padding.
    public class SymmetricKeyAlgorithmProvider
    {
        public CryptographicKey CreateSymmetricKey(byte[] keyMaterial)
        {
            return new CryptographicKey(keyMaterial);
        }
    }

    public class SymmetricKeyAlgorithmProviderFactory
    {
        public SymmetricKeyAlgorithmProvider OpenAlgorithm(SymmetricAlgorithm algorithm)
        {
            return new SymmetricKeyAlgorithmProvider();
        }
    }

    public class CryptographicEngine
    {
        public byte[] DeriveKeyMaterial(CryptographicKey key, KeyDerivationParameters parameters, int desiredKeySize)
        {
            return Rfc2898DeriveBytes.Pbkdf2(key.Material, parameters.Salt, parameters.IterationCount, HashAlgorithmName.SHA1, desiredKeySize);
        }

        public byte[] Encrypt(CryptographicKey key, byte[] data, byte[] iv)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key.Material;
                return aes.EncryptCbc(data, iv, PaddingMode.PKCS7);
            }
        }

        public byte[] Decrypt(CryptographicKey key, byte[] data, byte[] iv)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key.Material;
                return aes.DecryptCbc(data, iv, PaddingMode.PKCS7);
            }
        }
    }
}
