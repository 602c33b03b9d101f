using UnityEngine;
using System;
using System.Collections.Generic;

using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public static class Utility
{

    private const int c_KEY_SIZE = 24;

	/// <summary>
	/// Setting Transform.parent keeps the world pose and rewrites the local values, so the local
	/// position, scale and rotation are saved first and restored after reparenting.
	/// </summary>
	public static void SetParentSaveChildLocalTranform(Transform parent, Transform child)
	{
		Vector3 position = child.localPosition;
		Vector3 scale = child.localScale;
		Quaternion rotation = child.localRotation;
		
		child.parent = parent;
		
		child.localPosition = position;
		child.localScale = scale;
		child.localRotation = rotation;
	}

    /// <summary>
    /// Each char becomes one byte, so any char above 255 makes Convert.ToByte throw
    /// OverflowException.
    /// </summary>
    public static byte[] ToByteArray(string str)
    {
        char[] chars = str.ToCharArray();

        byte[] bytes = new byte[chars.Length];
        for (int n = 0; n < bytes.Length; n++)
        {
            bytes[n] = (System.Convert.ToByte(chars[n]));
        }

        return bytes;
    }

    /// <summary>
    /// Decodes as UTF-8. For ASCII text this gives back the string that ToByteArray encoded.
    /// </summary>
    public static string ToString(byte[] byteArray)
    {
        string result = Encoding.UTF8.GetString(byteArray);
        return result;
    }

    /// <summary>
    /// Gives lowercase hex with no prefix, and negatives come out as two's complement, so -1 gives
    /// "ffffffff".
    /// </summary>
    public static string ToHexString(int intValue)
    {
        string result = intValue.ToString("x");
        return result;
    }

    public static string ToHexString(uint uintValue)
    {
        string result = uintValue.ToString("x");
        return result;
    }

    /// <summary>
    /// AllowHexSpecifier rejects a prefix, hence the strip. "0x1A" gives 26, and "ffffffff" gives
    /// -1.
    /// </summary>
    public static int ToInt(string hexString)
    {
        string str = DeleteHexPrefix(hexString);
        int result = Int32.Parse(str, NumberStyles.AllowHexSpecifier);
        return result;
    }

    public static uint ToUInt(string hexString)
    {
        string str = DeleteHexPrefix(hexString);
        uint result = UInt32.Parse(str, NumberStyles.AllowHexSpecifier);
        return result;
    }

    /// <summary>
    /// 86400 gives one day past the epoch. Fractional seconds are kept.
    /// </summary>
    public static DateTime ToDateTime(double unixTimeStamp)
    {
        // Unix timestamp is seconds past epoch
        DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        dateTime = dateTime.AddSeconds(unixTimeStamp);
        return dateTime;
    }
    
    public static DateTime ToDateTime(long unixTimeStamp)
    {
        DateTime result = ToDateTime(Convert.ToDouble(unixTimeStamp));
        return result;
    }


    public static int ToUtcTime(DateTime time)
    {
        DateTime unixBaseTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        // A value of unspecified kind is treated as local time and shifted to UTC before the epoch
        // is subtracted.
        DateTime time2 = time.ToUniversalTime();

        // The cast drops fractional seconds.
        int ret = (int)(time2 - unixBaseTime).TotalSeconds; 
        return ret; 
    }
    /// <summary>
    ///   현재일을 TimeSpan.TotalDay. 유닉스 타임
    /// </summary>
    /// <returns>현재일</returns>
    public static int DayCount()
    {
        // Uses local time, so the day count rolls over at local midnight, not at UTC midnight.
        DateTime unixBaseTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        DateTime t2 = System.DateTime.Now;
        int ret = (int)(t2 - unixBaseTime).TotalDays;
        return ret;
    }

    /// <summary>
    ///   현재시간의 time_t
    /// </summary>
    /// <returns>현재시간의 time_t</returns>
    public static int CurrentUtcTime()
    {
        return ToUtcTime(DateTime.Now);
    }

    /// <summary>
    /// Removes every lowercase "0x" in the string. An uppercase "0X" stays and makes parsing fail.
    /// </summary>
    private static string DeleteHexPrefix(string hexString)
    {
        string result = hexString.Replace("0x", string.Empty);
        return result;
    }
    #region TripleDES

    /// <summary>
    /// The key argument is used as the TripleDES IV, which must be 8 bytes. The cipher key comes
    /// from this device, so the output decrypts only where GetKey returns the same bytes. Returns
    /// null on CryptographicException.
    /// </summary>
    public static byte[] EncryptTextToMemory(string Data, byte[] key)
    {
        try
        {
            // Create a MemoryStream.
            MemoryStream mStream = new MemoryStream();

            // Create a CryptoStream using the MemoryStream,
            // the device key and the passed initialization vector (IV).
            CryptoStream cStream = new CryptoStream(mStream,
                new TripleDESCryptoServiceProvider().CreateEncryptor(GetKey(), key),
                CryptoStreamMode.Write);
                
            // Convert the passed string to a byte array.
            byte[] toEncrypt = ToByteArray(Data);

            // Write the byte array to the crypto stream and flush it.
            cStream.Write(toEncrypt, 0, toEncrypt.Length);
            // Writes the padded final block. Without it the last block is missing from the buffer.
            cStream.FlushFinalBlock();

            // Get an array of bytes from the 
            // MemoryStream that holds the 
            // encrypted data.
            byte[] ret = mStream.ToArray();

            // Close the streams.
            cStream.Close();
            mStream.Close();

            // Return the encrypted buffer.
            return ret;
        }
        catch (System.Security.Cryptography.CryptographicException e)
        {
            Console.WriteLine("A Cryptographic error occurred: {0}", e.Message);
            return null;
        }
    }

    /// <summary>
    /// Needs the same IV and the same device key as encryption. A wrong key usually fails on
    /// padding and returns null.
    /// </summary>
    public static string DecryptTextFromMemory(byte[] Data, byte[] key)
    {
        try
        {
            // Create a new MemoryStream using the passed 
            // array of encrypted data.
            MemoryStream msDecrypt = new System.IO.MemoryStream(Data);

            // Create a CryptoStream using the MemoryStream,
            // the device key and the passed initialization vector (IV).
            CryptoStream csDecrypt = new System.Security.Cryptography.CryptoStream(msDecrypt,
                new TripleDESCryptoServiceProvider().CreateDecryptor(GetKey(), key),
                CryptoStreamMode.Read);

            // Create a reader for the decrypted data.
            StreamReader srDecrypt = new System.IO.StreamReader(csDecrypt, Encoding.GetEncoding("iso-8859-1"), false);

            // return the decrypted text.
            return srDecrypt.ReadToEnd();
        }
        catch (System.Security.Cryptography.CryptographicException e)
        {
            Console.WriteLine("A Cryptographic error occurred: {0}", e.Message);
            return null;
        }
    }

    /// <summary>
    ///   TripleDES 암호화에 대한 키는 c_KEY_SIZE(24) 바이트이며 SystemInfo.deviceUniqueIdentifire 에서 추출해서 사용한다.
    /// </summary>
    /// <returns>SystemInfo.deviceUniqueIdentifire 에서 추출한 byte[24]</returns>
    private static byte[] GetKey()
    {
        // The identifier's chars repeat cyclically to fill 24 bytes, so a 16-char id gives chars
        // 0-15 followed by 0-7. A char above 255 throws.
        char[] chars = SystemInfo.deviceUniqueIdentifier.ToCharArray();

        byte[] bytes = new byte[c_KEY_SIZE];
        for(int n = 0; n < c_KEY_SIZE; n++)
        {
            bytes[n] = System.Convert.ToByte(chars[n % chars.Length]);
        }

        return bytes;
    }
    #endregion

    #region XOR Encrypt/Decrypt

    /// <summary>
    /// Applying this twice with the same key restores the text. The cast to char keeps only the low
    /// 16 bits, so 'A' (0x41) ^ 0x10001 gives 0x40.
    /// </summary>
    public static string XOR_EncryptDecrypt(string str, uint key)
    {
        char[] chars = str.ToCharArray();
        for (int n = 0; n < chars.Length; n++)
        {
            chars[n] = (char)(chars[n] ^ key);
        }

        return new string(chars);
    }
    #endregion

	#region SetReversal


    /// <summary>
    /// 3D좌표 비교
    /// 비교하고자하는 좌표를 뺀 값이 sqrtMagnitude 값으로 작으면 같은 위치로 판단한다
    /// </summary>
    public static bool V3Equal(Vector3 a, Vector3 b)
	{
		// The threshold is on the squared distance, so points closer than 0.001 count as equal.
		return Vector3.SqrMagnitude(a - b) < 0.000001f;
	}

    /// <summary>
    /// Fixed point with two decimals, truncated toward zero, so 1.239 gives 123. It fits only
    /// within ±327.67.
    /// </summary>
    public static Int16 FloatToShort(float f)
    {
        return (Int16)(f * 100.0f);
    }

    public static float ShortToFloat(Int16 s)
    {
        return ((float)s / 100.0f);
    }

    /// <summary>
    /// 소수점 버림
    /// </summary>
    public static Int16 FloatToShotNoPoint(float f)
    {
        // Truncates toward zero, so -1.7 gives -1.
        return (Int16)(f);
    }

    public static float ShortToFloatNoPoint(Int16 s)
    {
        return ((float)s);
    }
    #endregion

    #region FindObject ex
    /// <summary>
    /// FindObjectsOfTypeAll also returns inactive objects and loaded assets. The Contains check
    /// drops components that were already collected from a sibling.
    /// </summary>
    public static T[] FindCompomentAll<T>() where T:Component
    {
        T[] itemAll = Resources.FindObjectsOfTypeAll(typeof(T)) as T[];
        List<T> itemList = new List<T>();

        foreach(var item in itemAll)
        {
            T[] zTempItem = item.gameObject.GetComponents<T>();
            if (zTempItem != null && zTempItem.Length > 0)
            {
                foreach (T Item in zTempItem)
                {
                    if (itemList.Contains(Item) == false)
                        itemList.Add(Item);
                }
            }
        }
        
        return itemList.ToArray();
    }
    #endregion

    #region MaxMin

    public static long Max(long a, long b)
    {
        if (a > b)
            return a;
        else
            return b;
    }

    public static long Min(long a, long b)
    {
        if (a < b)
            return a;
        else return b;
    }

    #endregion
}
