namespace KappsUtils
{
    public static class cConstants
    {
        // Código do ERP (cAppUtils.ERP)
        public enum Opcoes
        {
            /// <summary>
            /// These values equal the ERPCB item indexes, which Change_Company compares with
            /// SelectedIndex.
            /// </summary>
            Primavera9 = 2,
            Primavera10 = 6
        }
    }
}
