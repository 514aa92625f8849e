// Stand-in do adaptador Primavera (v10 e seguintes): não há ERP nem SDK Primavera aqui. Ver stubs/cStandIn.cs.
using System.Data;
using StandIn;

namespace Primavera10
{
    public static class Primavera10
    {
        private const string sERP = "Primavera10";

        public static bool pInitAPI(ref string sMsg)
        {
            return cStandIn.pInitAPI(sERP, ref sMsg);
        }

        public static void pDisposeAPI()
        {
        }

        public static void pTipoDocIntegrar(ref string sCFType, ref bool bVendas, ref bool bEncomendas, ref bool bCompras, ref bool bInternos, ref bool bStock, ref string sMsg)
        {
            cStandIn.pTipoDocIntegrar("S", ref sCFType, ref bVendas, ref bCompras, ref bStock, ref sMsg);
            bEncomendas = false;
            bInternos = false;
        }

        public static void pDocVendas(DataTable dtLinhas, string sReserva, string[] sCamposCabecalho, string[] sCamposLinha, ref string sMsg)
        {
            cStandIn.pRegista(sERP, "pDocVendas", cStandIn.sDocumento(dtLinhas) + ", Reserva: " + sReserva, ref sMsg);
        }

        public static void pDocCompras(DataTable dtLinhas, string[] sCamposCabecalho, string[] sCamposLinha, ref string sMsg)
        {
            cStandIn.pRegista(sERP, "pDocCompras", cStandIn.sDocumento(dtLinhas), ref sMsg);
        }

        public static void pDocStock(DataTable dtLinhas, string[] sCamposCabecalho, string[] sCamposLinha, ref string sMsg)
        {
            cStandIn.pRegista(sERP, "pDocStock", cStandIn.sDocumento(dtLinhas), ref sMsg);
        }

        public static void PDocInternos(DataTable dtLinhas, string[] sCamposCabecalho, string[] sCamposLinha, ref string sMsg)
        {
            cStandIn.pRegista(sERP, "PDocInternos", cStandIn.sDocumento(dtLinhas), ref sMsg);
        }

        public static void pInventario(DataTable dtCabecalhos, DataTable dtLinhas, int iTipoContagem, ref string sMsg)
        {
            cStandIn.pRegista(sERP, "pInventario", cStandIn.sContagem(dtCabecalhos, dtLinhas, iTipoContagem), ref sMsg);
        }

        public static void Imprime(string sTipoDoc, string sSerie, int iNumDoc, string sFilial, short iCopias, string sReport, ref string sMsg)
        {
            cStandIn.pRegista(sERP, "Imprime", "Tipo: " + sTipoDoc + ", Série: " + sSerie + ", Número: " + iNumDoc + ", Filial: " + sFilial + ", Cópias: " + iCopias + ", Report: " + sReport, ref sMsg);
        }

        public static void CriarLote(string sArtigo, string sLote, string sDataValidade, string sDataProducao, ref string sMsg)
        {
            cStandIn.pRegista(sERP, "CriarLote", cStandIn.sLote(sArtigo, sLote, sDataValidade, sDataProducao), ref sMsg);
        }

        public static void AtualizaLinhasLote(string sStamp, ref string sMsg)
        {
            cStandIn.pRegista(sERP, "AtualizaLinhasLote", "Stamp: " + sStamp, ref sMsg);
        }
    }
}
