/*
 * String helpers that cut out a separator-delimited field or take characters from either end,
 * returning shorter inputs unchanged.
 */
using System;

namespace MSSDUtils
{
    public static class cStrings
    {
        public static string sysExtractString(string sTexto, int iPosicao, string sSeparador)
        {
            string[] aCampos = (sTexto ?? "").Split(new string[] { sSeparador }, StringSplitOptions.None);
            // Positions are 1-based: "a;b;c" with 2 and ";" gives "b", while 0 or 4 gives an empty
            // string.
            if (iPosicao < 1 || iPosicao > aCampos.Length)
                return "";

            return aCampos[iPosicao - 1];
        }

        public static string sysLeft(string sTexto, int iTamanho)
        {
            if (sTexto.Length <= iTamanho)
                return sTexto;

            return sTexto.Substring(0, iTamanho);
        }

        public static string sysRight(string sTexto, int iTamanho)
        {
            if (sTexto.Length <= iTamanho)
                return sTexto;

            return sTexto.Substring(sTexto.Length - iTamanho);
        }
    }
}
