// Stand-in do adaptador Sage 50c: não há ERP nem SDK Sage aqui. Ver stubs/cStandIn.cs.
using System.Data;
using StandIn;

namespace Sage50c
{
    public static class Sage50c
    {
        private const string sERP = "Sage50c";

        public static bool pInitAPI(ref string sMsg)
        {
            return cStandIn.pInitAPI(sERP, ref sMsg);
        }

        public static void pDisposeAPI()
        {
        }

        public static void pTipoDocIntegrar(ref string sCFType, ref bool bVendas, ref bool bCompras, ref bool bStock, ref string sMsg)
        {
            cStandIn.pTipoDocIntegrar("S", ref sCFType, ref bVendas, ref bCompras, ref bStock, ref sMsg);
        }

        public static void pDocumentos(DataTable dtLinhas, string sCodigoPais, string sCodigoMoeda, string sCodigoEstadoFechar, string[] sCamposCabecalho, string[] sCamposLinha, ref string sMsg)
        {
            cStandIn.pRegista(sERP, "pDocumentos", cStandIn.sDocumento(dtLinhas) + ", Moeda: " + sCodigoMoeda + ", Estado ao fechar: " + sCodigoEstadoFechar, ref sMsg);
        }

        public static void pDocStock(DataTable dtLinhas, string sCodigoPais, string sCodigoMoeda, string[] sCamposCabecalho, string[] sCamposLinha, ref string sMsg)
        {
            cStandIn.pRegista(sERP, "pDocStock", cStandIn.sDocumento(dtLinhas) + ", Moeda: " + sCodigoMoeda, ref sMsg);
        }

        public static void pInventario(DataTable dtCabecalhos, DataTable dtLinhas, string sCodigoContagem, string sStockDiscrepante, string sPermitirZero, int iTipoContagem, ref string sMsg)
        {
            cStandIn.pRegista(sERP, "pInventario", cStandIn.sContagem(dtCabecalhos, dtLinhas, iTipoContagem) + ", Documento: " + sCodigoContagem, ref sMsg);
        }
    }
}
