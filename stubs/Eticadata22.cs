// Stand-in do adaptador Eticadata 22: não há ERP nem SDK Eticadata aqui. Ver stubs/cStandIn.cs.
using System.Data;
using StandIn;

namespace Eticadata22
{
    public static class Eticadata22
    {
        private const string sERP = "Eticadata22";

        public static bool pInitAPI(string sServidor, string sBDSistema, string sUtilizadorSQL, string sPasswordSQL, string sUtilizadorERP, string sPasswordERP, string sCodigoEmpresa, ref string sMsg)
        {
            return cStandIn.pInitAPI(sERP, ref sMsg);
        }

        public static void pDisposeAPI()
        {
        }

        public static void pTipoDocIntegrar(string sTipoDoc, ref string sCFType, ref bool bVendas, ref bool bEncomendas, ref bool bCompras, ref bool bStock, ref string sMsg)
        {
            cStandIn.pTipoDocIntegrar("S", ref sCFType, ref bVendas, ref bCompras, ref bStock, ref sMsg);
            bEncomendas = false;
        }

        public static void pDocEncomendaCliente(DataTable dtLinhas, bool bLastLine, string[] sCamposCabecalho, string[] sCamposLinha, string[] sTiposCabecalho, string[] sTiposLinha, ref string sMsg)
        {
            cStandIn.pRegista(sERP, "pDocEncomendaCliente", cStandIn.sDocumento(dtLinhas) + ", Última linha: " + bLastLine, ref sMsg);
        }

        public static void pDocEncomendaFornecedor(DataTable dtLinhas, bool bLastLine, string[] sCamposCabecalho, string[] sCamposLinha, string[] sTiposCabecalho, string[] sTiposLinha, ref string sMsg)
        {
            cStandIn.pRegista(sERP, "pDocEncomendaFornecedor", cStandIn.sDocumento(dtLinhas) + ", Última linha: " + bLastLine, ref sMsg);
        }

        public static void pDocCompra(DataTable dtLinhas, bool bLastLine, string[] sCamposCabecalho, string[] sCamposLinha, string[] sTiposCabecalho, string[] sTiposLinha, ref string sMsg)
        {
            cStandIn.pRegista(sERP, "pDocCompra", cStandIn.sDocumento(dtLinhas) + ", Última linha: " + bLastLine, ref sMsg);
        }

        public static void pDocVenda(DataTable dtLinhas, bool bLastLine, string[] sCamposCabecalho, string[] sCamposLinha, string[] sTiposCabecalho, string[] sTiposLinha, ref string sMsg)
        {
            cStandIn.pRegista(sERP, "pDocVenda", cStandIn.sDocumento(dtLinhas) + ", Última linha: " + bLastLine, ref sMsg);
        }

        public static void pDocStock(DataTable dtLinhas, string[] sCamposCabecalho, string[] sCamposLinha, string[] sTiposCabecalho, string[] sTiposLinha, ref string sMsg)
        {
            cStandIn.pRegista(sERP, "pDocStock", cStandIn.sDocumento(dtLinhas), ref sMsg);
        }

        public static void pDocTRANSF2P(DataTable dtLinhas, string[] sCamposCabecalho, string[] sCamposLinha, string[] sTiposCabecalho, string[] sTiposLinha, ref string sMsg)
        {
            cStandIn.pRegista(sERP, "pDocTRANSF2P", cStandIn.sDocumento(dtLinhas), ref sMsg);
        }

        public static void pInventario(DataTable dtCabecalhos, DataTable dtLinhas, string sCodigoContagem, int iTipoContagem, ref string sMsg)
        {
            cStandIn.pRegista(sERP, "pInventario", cStandIn.sContagem(dtCabecalhos, dtLinhas, iTipoContagem) + ", Documento: " + sCodigoContagem, ref sMsg);
        }

        public static void pInventarioAssistido(string sCodigoContagem, string sExercicio, string sSeccao, int iNumero, int iNumContagem, ref string sMsg)
        {
            cStandIn.pRegista(sERP, "pInventarioAssistido", "Documento: " + sSeccao + "*" + sCodigoContagem + "*" + sExercicio + "*" + iNumero + ", Contagem: " + iNumContagem, ref sMsg);
        }

        public static void AnularQuantidadesPendentes(string sDossier)
        {
            cStandIn.pRegista(sERP, "AnularQuantidadesPendentes", "Dossier: " + sDossier);
        }

        public static void PrintReport_Diferido(string sTipoDoc, string sAssunto, string sEmail, string sMensagem, int iNumDoc)
        {
            cStandIn.pRegista(sERP, "PrintReport_Diferido", "Tipo: " + sTipoDoc + ", Número: " + iNumDoc + ", Email: " + sEmail + ", Assunto: " + sAssunto);
        }

        public static string CriarLoteSeNaoExistir(string sArtigo, string sLote, string sDataValidade, string sDataProducao)
        {
            cStandIn.pRegista(sERP, "CriarLoteSeNaoExistir", cStandIn.sLote(sArtigo, sLote, sDataValidade, sDataProducao));
            return "";
        }

        public static void Create_Attachements(string sStamp, ref string sMsg)
        {
            cStandIn.pRegista(sERP, "Create_Attachements", "Stamp: " + sStamp, ref sMsg);
        }
    }
}
