// Stand-in do adaptador Sendys: não há ERP nem serviço Sendys aqui. Ver stubs/cStandIn.cs.
using System.Data;
using StandIn;

namespace Sendys
{
    public static class Sendys
    {
        private const string sERP = "Sendys";

        public static void pTipoDocIntegrar(ref string sCFType, ref bool bVendas, ref bool bEncomendas, ref bool bCompras, ref bool bInternos, ref bool bStock, ref bool bTransf, ref string sMsg)
        {
            cStandIn.pTipoDocIntegrar("TA", ref sCFType, ref bVendas, ref bCompras, ref bStock, ref sMsg);
            bEncomendas = false;
            bInternos = false;
            bTransf = sCFType == "TA";
        }

        public static void pDocVendas(DataTable dtLinhas, string sMoeda, string sRegimeIva, ref string sMsg)
        {
            cStandIn.pRegista(sERP, "pDocVendas", cStandIn.sDocumento(dtLinhas) + ", Moeda: " + sMoeda + ", Regime de IVA: " + sRegimeIva, ref sMsg);
        }

        public static void pDocCompras(DataTable dtLinhas, string sMoeda, string sRegimeIva, ref string sMsg)
        {
            cStandIn.pRegista(sERP, "pDocCompras", cStandIn.sDocumento(dtLinhas) + ", Moeda: " + sMoeda + ", Regime de IVA: " + sRegimeIva, ref sMsg);
        }

        public static void pEntradaStock(DataTable dtLinhas, string sMoeda, ref string sMsg)
        {
            cStandIn.pRegista(sERP, "pEntradaStock", cStandIn.sDocumento(dtLinhas) + ", Moeda: " + sMoeda, ref sMsg);
        }

        public static void pTransferencia(DataTable dtLinhas, string sMoeda, ref string sMsg)
        {
            cStandIn.pRegista(sERP, "pTransferencia", cStandIn.sDocumento(dtLinhas) + ", Moeda: " + sMoeda, ref sMsg);
        }

        public static void pInventario(DataTable dtCabecalhos, DataTable dtLinhas, string sStockDiscrepante, string sCodigoContagem, int iTipoContagem, ref string sMsg)
        {
            cStandIn.pRegista(sERP, "pInventario", cStandIn.sContagem(dtCabecalhos, dtLinhas, iTipoContagem) + ", Documento: " + sCodigoContagem, ref sMsg);
        }
    }
}
