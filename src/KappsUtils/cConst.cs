/*
 * Integer constants that tag where each log line comes from; the values skip numbers, so pick an
 * unused one when adding.
 */
namespace KappsUtils
{
    public static class cConst
    {
        // Origem das linhas de log (AddLog)
        public const int MAIN_METHOD = 1;
        public const int APITEST = 2;
        public const int ERPPRI10 = 4;
        public const int ERPSAGE100C = 5;
        public const int ERPPRI10PRIMAVERA = 8;
        public const int ERPET19 = 9;
        public const int ERPET2223 = 12;
    }
}
