/*
 * Reads, writes and deletes files by name under Application.persistentDataPath, and has one more
 * writer for temporaryCachePath that returns the full path. Text goes through Crypt: SaveText
 * stores the UTF-8 bytes encrypted and LoadText decrypts them, so the two must be used as a pair.
 */
using UnityEngine;
using System.IO;
using System;

namespace Cymemex.Framework
{
    public class File
    {
        public File()
        {
        }

        /// <summary>
        /// データを保存する
        /// </summary>
        /// <param name="data"></param>
        public void Save(string fileName, byte[] data)
        {
            var tmpdir = Application.persistentDataPath;
            // fileName is appended as given, so it can name a subfolder, but that folder must
            // already exist or opening the file throws.
            var path = tmpdir + "/" + fileName;

            Debug.Log("Save:" + path);
            //ファイルストリームを作る
            var fs = System.IO.File.Open(path, FileMode.Create);
            //ファイルストリームに送る
            fs.Write(data, 0, data.Length);
            fs.Close();
        }

        public void SaveText(string fileName, string text)
        {
            Crypt crypt = new Crypt();
            var data = crypt.Encrypt(System.Text.Encoding.UTF8.GetBytes(text));
            Save(fileName, data);
        }

        public byte[] Load(string fileName)
        {
            var tmpdir = Application.persistentDataPath;
            string path = tmpdir + "/" + fileName;

            Debug.Log("Load:" + path);
            try
            {
                using (FileStream fileStream = System.IO.File.OpenRead(path))
                {
                    byte[] bytes = new byte[fileStream.Length];
                    fileStream.Read(bytes, 0, (int)bytes.Length);
                    return bytes;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());

                // Any failure, such as a missing file, is logged and returns null instead of
                // throwing.
                return null;
            }




        }

        public string LoadText(string fileName)
        {
            byte[] textBytes = Load(fileName);
            string text = string.Empty;
            // A missing or unreadable file makes this return string.Empty.
            if (textBytes != null)
            {
                //復号化
                Crypt crypt = new Crypt();
                text = System.Text.Encoding.UTF8.GetString(crypt.Decrypt(textBytes));
            }

            return text;

        }

        public void Delete(string fileName)
        {
            var tmpdir = Application.persistentDataPath;
            string path = tmpdir + "/" + fileName;
            // File.Delete does not throw when the file does not exist.
            System.IO.File.Delete(path);
        }

        // AndroidエラーのToast表示に使うローカルキャッシュへ書き出し
        public string SaveTemporary(string fileName, byte[] data)
        {
            var tmpdir = Application.temporaryCachePath; // file:///data/data/xxx/cache
            var path = tmpdir + "/" + fileName;

            Debug.Log("Save:" + path);
            //ファイルストリームを作る
            var fs = System.IO.File.Open(path, FileMode.Create);
            //ファイルストリームに送る
            fs.Write(data, 0, data.Length);
            fs.Close();

            // Returns the full path so the caller can pass it on.
            return path;
        }
    }
}
