/*
 * Converts text to int, giving 0 for null, blank or unparsable input, and formats dates as
 * sortable 17-digit millisecond stamps.
 */
using System;

namespace MSSDUtils
{
    public static class cConversions
    {
        public static int sysStringToInt(string sTexto)
        {
            int iValor;
            if (int.TryParse((sTexto ?? "").Trim(), out iValor))
                return iValor;

            return 0;
        }

        public static string sysDateToStringStamp(DateTime dtData)
        {
            return dtData.ToString("yyyyMMddHHmmssfff");
        }
    }
}
