/*
 * Converts a hardware revision byte to and from a one- or two-letter uppercase code: values 0 to
 * 25 give a single letter A to Z, and higher values give two letters. StringToByte reverses
 * ByteToString and reports bad input through its out message.
 */
using System.Text;

namespace ObdeFen
{
  // The thinking here is to treat them as 26-based numbers where A=0, B=1, ... Z=25
  public class HWRevEncoding
  {
    public static string ByteToString(byte b)
    {
      string ret = string.Empty;
      // Splits b into a leading count and a last-letter index; for 90, acc is 3 and wky is 12.
      byte acc = (byte)(b / (byte)26);
      byte wky = (byte)(b - (acc *(byte)26));
      byte first = 0;
      byte second = 0;
      if (acc == 0)
      {
        second = (byte)(wky + (byte)'A');
        ret = Encoding.ASCII.GetString(new byte[] {second});
      }
      else
      {
        // The leading letter is offset by one so that A stands for 1, which gives "CM" for 90.
        first = (byte)((acc - 1) + (byte)'A');
        second = (byte)(wky + (byte)'A');
        ret = Encoding.ASCII.GetString(new byte[] { first, second });
      }
      return ret;
    }

    public static byte StringToByte(string s, out string strErrMsg)
    {
      byte b = 0;
      char c1, c2;
      int i32accum = 0;
      int i32wky = 0;
      strErrMsg = string.Empty;
      if (s.Length < 1) {
        strErrMsg = "Error, HWRev string is empty";
      }
      else if (s.Length > 2)
      {
        strErrMsg = "Error, HWRev string is more than two letters";
      }
      else {
        c1 = s[0];
        i32accum = (int)c1;
        if ((i32accum < (int)'A') || (i32accum > (int)'Z'))
        {
          strErrMsg = string.Format("Error, HWRev string starts with illegal character '{0}'", c1);
        }
        else {
          i32accum -= (int)'A';
          if (s.Length > 1)
          {
            c2 = s[1];
            i32wky = (int)c2;
            if ((i32wky < (int)'A') || (i32wky > (int)'Z'))
            {
              strErrMsg = string.Format("Error, HWRev string has an illegal character '{0}'", c2);
            }
            else
            {
              i32wky -= (int)'A';
            }
          }
        }
      }
      if (s.Length == 1)
      {
        b = (byte)i32accum;
      }
      else
      {
        // Reverses the two-letter encoding: "CM" gives (2 + 1) * 26 + 12 = 90.
        b = (byte)(((i32accum + 1) * 26) + i32wky);
      }
      return b;
    }
  }
}
