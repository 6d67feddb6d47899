/*
 * Formats an id as decimal zero-padded to five digits; 42 gives "00042", and ids above 9999 are
 * left unpadded.
 */
using AFEngine;
using UnityEngine;

public class ToolsID2String : MonoBehaviour
{
    public static string tran(uint ID)
    {
        // Casting to int turns values above int.MaxValue negative, and negative values get four
        // zeros prefixed.
        return tran((int)ID);
    }

    public static string tran(int ID)
    {
        if (ID > 9)
        {
            if (ID > 99)
            {
                if (ID > 999)
                {
                    if (ID > 9999)
                    {
                        return string.Empty + ID;
                    }
                    return "0" + ID;
                }
                else
                {
                    return "00" + ID;
                }
            }
            else
            {
                return "000" + ID;
            }
        }
        else
        {
            return "0000" + ID;
        }
    }
}
