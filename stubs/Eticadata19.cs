// Stand-in do adaptador Eticadata 19: não há ERP nem SDK Eticadata aqui. Ver stubs/cStandIn.cs.
using System.Data;
using StandIn;

namespace Eticadata19
{
    public static class Eticadata19
    {
        private const string sERP = "Eticadata19";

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

        public static void pDocVenda(DataTable dtLinhas,
            string sNUField1, string sNUField2, string sNUField3, string sNUField4, string sNUField5, string sNUField6, string sNUField7, string sNUField8, string sNUField9, string sNUField10,
            string sNULField1, string sNULField2, string sNULField3, string sNULField4, string sNULField5, string sNULField6, string sNULField7, string sNULField8, string sNULField9, string sNULField10,
            string sTypeFieldCab1, string sTypeFieldCab2, string sTypeFieldCab3, string sTypeFieldCab4, string sTypeFieldCab5, string sTypeFieldCab6, string sTypeFieldCab7, string sTypeFieldCab8, string sTypeFieldCab9, string sTypeFieldCab10,
            string sTypeFieldLin1, string sTypeFieldLin2, string sTypeFieldLin3, string sTypeFieldLin4, string sTypeFieldLin5, string sTypeFieldLin6, string sTypeFieldLin7, string sTypeFieldLin8, string sTypeFieldLin9, string sTypeFieldLin10,
            bool bLastLine, ref string sMsg)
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
