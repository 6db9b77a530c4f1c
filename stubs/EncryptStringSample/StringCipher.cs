// Stand-in for the EncryptStringSample StringCipher snippet: passphrase encryption of text.
// AES (GCM) with a key derived by PBKDF2 from the passphrase and a random salt, a random IV;
// the result is Base64 of salt + IV + ciphertext + tag. Bad text or a wrong passphrase throws.
using System;
using System.Security.Cryptography;
using System.Text;

namespace EncryptStringSample
{
    public static class StringCipher
    {
        private const int SaltSize = 16;
        private const int IvSize = 12;
        private const int TagSize = 16;
        private const int KeySize = 32;
        private const int Iterations = 10000;

        private static byte[] DeriveKey(string passPhrase, byte[] salt)
        {
            return Rfc2898DeriveBytes.Pbkdf2(passPhrase, salt, Iterations, HashAlgorithmName.SHA256, KeySize);
        }

        public static string Encrypt(string plainText, string passPhrase)
        {
            byte[] plain = Encoding.UTF8.GetBytes(plainText);
            byte[] data = new byte[SaltSize + IvSize + plain.Length + TagSize];
            Span<byte> salt = data.AsSpan(0, SaltSize);
            Span<byte> iv = data.AsSpan(SaltSize, IvSize);
            RandomNumberGenerator.Fill(salt);
            RandomNumberGenerator.Fill(iv);
            using (AesGcm aes = new AesGcm(DeriveKey(passPhrase, salt.ToArray()), TagSize))
            {
                aes.Encrypt(iv, plain, data.AsSpan(SaltSize + IvSize, plain.Length), data.AsSpan(data.Length - TagSize));
            }
            return Convert.ToBase64String(data);
        }

        public static string Decrypt(string cipherText, string passPhrase)
        {
            byte[] data = Convert.FromBase64String(cipherText);
            if (data.Length < SaltSize + IvSize + TagSize)
                throw new CryptographicException("Cipher text is too short.");
            byte[] plain = new byte[data.Length - SaltSize - IvSize - TagSize];
            using (AesGcm aes = new AesGcm(DeriveKey(passPhrase, data.AsSpan(0, SaltSize).ToArray()), TagSize))
            {
                aes.Decrypt(data.AsSpan(SaltSize, IvSize), data.AsSpan(SaltSize + IvSize, plain.Length),
                    data.AsSpan(data.Length - TagSize), plain);
            }
            return Encoding.UTF8.GetString(plain);
        }
    }
}
