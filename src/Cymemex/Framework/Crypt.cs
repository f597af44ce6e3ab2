/*
 * Encrypts and decrypts byte arrays with Rijndael in CBC mode, using a 256-bit key and 128-bit
 * blocks. The key and the IV are the UTF-8 bytes of two constant strings. File.SaveText and
 * File.LoadText use it to store text encrypted. Each call builds a new RijndaelManaged, so an
 * instance keeps no state between calls.
 */
using UnityEngine;
using System.Security;
using System.Security.Cryptography;
using System.IO;
using System.Text;

namespace Cymemex.Framework
{
    public class Crypt
    {
        //暗号化
        public byte[] Encrypt(byte[] binData)
        {
            RijndaelManaged rijndael = new RijndaelManaged();
            // ISO10126 padding fills the last block with random bytes plus a length byte, so the
            // last block differs each time the same input is encrypted; Decrypt must use the same
            // padding mode to strip it.
            rijndael.Padding = PaddingMode.ISO10126;
            rijndael.Mode = CipherMode.CBC;
            rijndael.KeySize = KeySize;
            rijndael.BlockSize = BlockSize;
            byte[] key = new byte[0];
            byte[] iv = new byte[0];

            // The byte lengths must match KeySize and BlockSize, which means 32 bytes for the key
            // and 16 bytes for the IV.
            key = Encoding.UTF8.GetBytes(AesKey);
            iv = Encoding.UTF8.GetBytes(AesInitVector);

            ICryptoTransform encryptor = rijndael.CreateEncryptor(key, iv);
            MemoryStream encrypt_stream = new MemoryStream();

            //CryptStreamクラスの新しいインスタンスを初期化
            CryptoStream encrypt_crypt_stream =
                new CryptoStream(encrypt_stream, encryptor, CryptoStreamMode.Write);

            //データの書き込み
            encrypt_crypt_stream.Write(binData, 0, binData.Length);

            //暗号化する
            encrypt_crypt_stream.FlushFinalBlock();

            // Padding is always added, so the output is the input length rounded up to the next
            // multiple of 16: 20 bytes become 32, and 16 bytes also become 32.
            byte[] dstData = encrypt_stream.ToArray();

            return dstData;
        }

        //複合化
        public byte[] Decrypt(byte[] binData)
        {
            RijndaelManaged rijndael = new RijndaelManaged();
            rijndael.Padding = PaddingMode.ISO10126;
            rijndael.Mode = CipherMode.CBC;
            rijndael.KeySize = KeySize;
            rijndael.BlockSize = BlockSize;

            byte[] key = new byte[0];
            byte[] iv = new byte[0];

            key = Encoding.UTF8.GetBytes(AesKey);
            iv = Encoding.UTF8.GetBytes(AesInitVector);

            ICryptoTransform decryptor = rijndael.CreateDecryptor(key, iv);

            byte[] encryptedBinData = binData;

            // Plaintext is never longer than its ciphertext, so this buffer is large enough, and
            // it is trimmed to the bytes actually read.
            byte[] decryptedData = new byte[encryptedBinData.Length];

            //MemoryStreamで受け取る
            MemoryStream decrypt_stream =
                new MemoryStream(encryptedBinData);

            //CryptoStreanクラスの新しいインスタンスを初期化
            CryptoStream decrypt_crypt_stream =
                new CryptoStream(decrypt_stream, decryptor, CryptoStreamMode.Read);

            //複合化
            // One Read may return only part of the data; read to the end and keep what was read.
            int total = 0, read;
            while ((read = decrypt_crypt_stream.Read(decryptedData, total, decryptedData.Length - total)) > 0) total += read;
            System.Array.Resize(ref decryptedData, total);

            return decryptedData;
        }

        // 初期ベクタ
        private const string AesInitVector = "IV_PLACEHOLDER__";

        // 256ビット長の暗号化キー
        private const string AesKey = "AES_KEY_PLACEHOLDER_32_BYTES____";

        // 256-bit
        private const int KeySize = 256;

        // 128-bit
        private const int BlockSize = 128;
    }

}
