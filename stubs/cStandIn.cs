// Stand-in: parte comum dos stand-ins dos adaptadores ERP desta pasta (Primavera9, Primavera10, Eticadata19,
// Eticadata22, Sage100c, Sage50c, Sendys). Não há ERP nem SDK: a API "inicia" quando a pasta da API existe,
// o tipo de documento sai das linhas a integrar e o que criaria ou alteraria algo no ERP fica numa linha do log.
using System.Data;
using System.IO;
using KappsUtils;

namespace StandIn
{
    internal static class cStandIn
    {
        public static bool pInitAPI(string sERP, ref string sMsg)
        {
            if (!Directory.Exists(cAppUtils.PATH_API))
            {
                sMsg = "A pasta da API do " + sERP + " não existe: '" + cAppUtils.PATH_API + "'";
                return false;
            }

            sMsg = "";
            return true;
        }

        // C (vendas), F (compras), transferência (sTransferencia) ou S (stock)
        public static void pTipoDocIntegrar(string sTransferencia, ref string sCFType, ref bool bVendas, ref bool bCompras, ref bool bStock, ref string sMsg)
        {
            sCFType = "S";
            if (cAppUtils.GetTipoProcesso() == "TRANSF")
            {
                sCFType = sTransferencia;
            }
            else if (cAppUtils.dtklinhas != null && cAppUtils.dtklinhas.Rows.Count > 0)
            {
                string sEntidade = cAppUtils.dtklinhas.Rows[0]["EntityType"].ToString().Trim().ToUpper();
                if (sEntidade == "C" || sEntidade == "F")
                    sCFType = sEntidade;
            }

            bVendas = sCFType == "C";
            bCompras = sCFType == "F";
            bStock = sCFType == "S" || sCFType == "T";
            sMsg = "";
        }

        public static string sDocumento(DataTable dtLinhas)
        {
            return "Tipo: " + cAppUtils.sTipoDoc + ", Série: " + cAppUtils.sSeccao + ", Stamp: " + cAppUtils.sInternalStamp + ", Linhas: " + (dtLinhas == null ? 0 : dtLinhas.Rows.Count);
        }

        public static string sContagem(DataTable dtCabecalhos, DataTable dtLinhas, int iTipoContagem)
        {
            return "Stamp: " + cAppUtils.sInternalStamp + ", Tipo de contagem: " + iTipoContagem + ", Linhas: " + (dtLinhas == null ? 0 : dtLinhas.Rows.Count)
                + " (" + (dtCabecalhos == null ? 0 : dtCabecalhos.Rows.Count) + " cabeçalhos)";
        }

        public static string sLote(string sArtigo, string sLote, string sDataValidade, string sDataProducao)
        {
            return "Artigo: " + sArtigo + ", Lote: " + sLote + ", Validade: " + sDataValidade + ", Produção: " + sDataProducao;
        }

        public static void pRegista(string sERP, string sChamada, string sDetalhe)
        {
            cAppUtils.pWriteLog(sERP + " (stand-in) " + sChamada + " - " + sDetalhe);
        }

        public static void pRegista(string sERP, string sChamada, string sDetalhe, ref string sMsg)
        {
            pRegista(sERP, sChamada, sDetalhe);
            sMsg = "";
        }
    }
}
