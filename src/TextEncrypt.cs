/*
 * Reads and writes a text file either as plain text or as DES-encrypted UTF-16 text, keeping the
 * text in a private field between calls. LoadEncrypt fills that field from LoadpathName, and
 * SaveEncrypt writes it to SavepathName. SaveEncryptionFile encrypts a given string straight to a
 * path. The key and IV strings become bytes through Encoding.Default, so each must give exactly 8
 * bytes for DES.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

public class TextEncrypt {

    /// <summary>
    /// Default for LoadpathName, read once when each instance is created, so later changes do not
    /// reach existing instances.
    /// </summary>
    public static string path;

    //불러오려는 파일이름
    private string fileName;

    //적을 내용
    private string textInfomation;

    //파일을 암호화할것인가 안할것인가에 대한 Type
    public EncryptType encryptType = TextEncrypt.EncryptType.Encrypt;
    public enum EncryptType
    {
        Encrypt = 0,
        NotEncrypt = 1
    }

    //파일이 암호화되어있을때 필요한 문자열 키, 벡터
    public string EncryptKey = "<DESKEY>";
    public string EncryptIV = "<DES_IV>";

    //불러올 경로(파일명 포함)
    public string LoadpathName = path;

    //저장할 경로(파일명 포함)
    public string SavepathName;


    /// <summary>
    ///  파일이 암호화되어 있을 경우 암호화된 파일을 읽어드리는 함수
    /// </summary>
    public void LoadEncrypt()
    {

        // Chooses the reader by encryptType; the plain branch reads the whole file with
        // File.OpenText, which honors a byte order mark and otherwise reads UTF-8.
        if (encryptType == EncryptType.Encrypt)
        {
            using (FileStream fs = new FileStream(LoadpathName, FileMode.Open, FileAccess.Read))
            {
                EncryptedLoad(fs, EncryptKey, EncryptIV);
            }
        }
        else if (encryptType == TextEncrypt.EncryptType.NotEncrypt)
        {
            using (FileStream fs = new FileStream(LoadpathName, FileMode.Open, FileAccess.Read))
            { textInfomation = File.OpenText(LoadpathName).ReadToEnd(); }
        }
    }

    /// <summary>
    /// 파일에 text를 암호화하여 저장합니다.
    /// </summary>
    public void SaveEncrypt()
    {
        // File.Create creates the file, or truncates an existing one, before either writer runs.
        using (FileStream fs = File.Create(SavepathName))
        {
            if (encryptType == EncryptType.Encrypt)
            {
                AddText(fs, textInfomation, EncryptKey, EncryptIV);
            }
            else if (encryptType == EncryptType.NotEncrypt)
            {
                AddText(fs, textInfomation);
            }
        }
    }


    /// <summary>
    /// 암호화되어 있을 경우 암호화를 풀어서 저장하는 메서드
    /// </summary>
    void EncryptedLoad(FileStream fs, string key, string iv)
    {

        // The buffer is sized to the encrypted file length, which is at least the decrypted length
        // because padding only adds bytes. It is filled until the CryptoStream reports end, and
        // the bytes are decoded as little-endian UTF-16.
        DESCryptoServiceProvider desEnc = new DESCryptoServiceProvider();
        desEnc.Key = Encoding.Default.GetBytes(key);
        desEnc.IV = Encoding.Default.GetBytes(iv);

        ICryptoTransform descrypt = desEnc.CreateDecryptor();
        CryptoStream cs = new CryptoStream(fs, descrypt, CryptoStreamMode.Read);
        long lngEnclength = fs.Length;


        Byte[] readByte = new Byte[lngEnclength];
        UnicodeEncoding utf = new UnicodeEncoding();
        int total = 0;
        int n;
        while (total < readByte.Length && (n = cs.Read(readByte, total, readByte.Length - total)) > 0)
        {
            total += n;
        }
        textInfomation = utf.GetString(readByte, 0, total);
    }

    /// <summary>
    /// 배열의 값을 참조문서에 암호화하여 저장한다.
    /// </summary>
    void AddText(FileStream fs, string value, string key, string iv)
    {
        // Encrypts the UTF-16 bytes of value; closing the CryptoStream writes the final padded
        // block and also closes fs.
        Byte[] info = new UnicodeEncoding().GetBytes(value);
        DESCryptoServiceProvider desEnc = new DESCryptoServiceProvider();
        desEnc.Key = Encoding.Default.GetBytes(key);
        desEnc.IV = Encoding.Default.GetBytes(iv);

        ICryptoTransform encrypt = desEnc.CreateEncryptor();
        CryptoStream cs = new CryptoStream(fs, encrypt, CryptoStreamMode.Write);
        cs.Write(info, 0, info.Length);
        cs.Close();

    }
    /// <summary>
    /// 유니코드화하여 값을 저장하는 메서드
    /// </summary>
    void AddText(FileStream fs, string value)
    {
        // GetBytes never emits a byte order mark, so the file holds only the UTF-8 bytes of value.
        Byte[] info = new UTF8Encoding(true).GetBytes(value);
        fs.Write(info, 0, info.Length);
    }


    /// <summary>
    /// 결제패킷 암호화하여 저장하기
    /// </summary>
    /// <param name="filepath"></param>
    /// <param name="strJson"></param>
    public void SaveEncryptionFile(string filepath, string strJson)
    {
        // Always encrypts with the instance's key and IV, whatever encryptType is.
        using (FileStream fs = File.Create(filepath))
        {
            AddText(fs, strJson, EncryptKey, EncryptIV);
        }
    }
}
