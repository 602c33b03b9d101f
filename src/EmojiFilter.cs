/*
 * Removes from a string every UTF-16 code unit outside a fixed set of kept ranges; surrogate
 * halves fall outside them, so characters beyond the Basic Multilingual Plane, such as many emoji,
 * are dropped. FilterEmoji copies each kept unit into a StringBuilder and hands back the input
 * itself when nothing was dropped.
 */
using System.Text;

public class EmojiFilter
{
    /// <summary>
    /// 남겨 둘 문자(EMOJI 가 아닌 문자)인지 여부
    /// </summary>
    static bool IsEmojiCharacter(char _target)
    {
        // True means keep: the null character, tab, LF, CR, 0x20 to 0xD7FF and 0xE000 to 0xFFFD;
        // any other value, including surrogate halves, returns false.
        return 
        (
            _target == '\0' 
         || _target == '\x9' 
         || _target == '\xa' 
         || _target == '\xd' 
         || ('\x20' <= _target && _target <= '\xd7ff') 
         || ('\xe000' <= _target && _target <= '\xfffd') 
         || (0x10000 <= _target && _target <= 0x10ffff)
         );        
    }
    /// <summary>
    /// Emoji 문자를 제거한 문자열을 가져옵니다.
    /// </summary>
    public static string FilterEmoji(string data)
    {
        if (string.IsNullOrEmpty(data))
        {
            return data;
        }
        // Created only on the first kept unit, so it stays null when no unit is kept.
        StringBuilder result = null;

        // 한글자씩 Emoji 확인
        for (int i = 0, count = data.Length; i < count; i++)
        {
            char target = data[i];
            if (IsEmojiCharacter(target))
            {
                if (result == null)
                    result = new StringBuilder();

                result.Append(target);
            }
        }
        // Null here means no unit was kept, and in that case the input is returned unchanged.
        if (result == null)
            return data;

        // 제거된 문자가 없는 경우
        if (result.Length == data.Length)
        {
            result = null;
            return data;
        }

        return result.ToString();
    }
}
