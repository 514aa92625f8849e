// Stand-in do adaptador Sage 100c: não há ERP nem SDK Sage aqui. Ver stubs/cStandIn.cs.
using System.Data;
using StandIn;

namespace Sage100c
{
    public static class Sage100c
    {
        private const string sERP = "Sage100c";

        public static bool pInitAPI(ref string sMsg)
        {
            return cStandIn.pInitAPI(sERP, ref sMsg);
        }

        public static void pDisposeAPI()
        {
        }

        public static void pTipoDocIntegrar(ref string sCFType, ref bool bVendas, ref bool bEncomendas, ref bool bCompras, ref bool bInternos, ref bool bStock, ref string sMsg)
        {
            cStandIn.pTipoDocIntegrar("T", ref sCFType, ref bVendas, ref bCompras, ref bStock, ref sMsg);
            bEncomendas = false;
            bInternos = false;
        }

        // Sem campo de origem no stand-in
        public static void pORIGEM(string sTipoDoc, string sSeccao, ref int iCampoOrigem, ref string sMsg)
        {
            iCampoOrigem = 0;
            sMsg = "";
        }

        public static void pDocs(DataTable dtLinhas, string sSeccao, string sMoeda, int iCampoLocalOrigem, int iTipo, string[] sCamposCabecalho, string[] sCamposLinha, ref string sMsg)
        {
            cStandIn.pRegista(sERP, "pDocs", cStandIn.sDocumento(dtLinhas) + ", Tipo de documento: " + iTipo + ", Secção: " + sSeccao + ", Moeda: " + sMoeda, ref sMsg);
        }

        public static void pInventario(DataTable dtCabecalhos, DataTable dtLinhas, string sSerie, string sStockDiscrepante, string sCodigoContagem, string sExercicio, int iTipoContagem, ref string sMsg)
        {
            cStandIn.pRegista(sERP, "pInventario", cStandIn.sContagem(dtCabecalhos, dtLinhas, iTipoContagem) + ", Documento: " + sCodigoContagem + ", Série: " + sSerie, ref sMsg);
        }
    }
}
