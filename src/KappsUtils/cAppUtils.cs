/*
 * Keeps the program's shared state in public static fields: settings for a general database read
 * from an ini file beside the executable, ERP connection data, command-line values, integration
 * tables and process flags. pLoadIni parses key=value lines into a dictionary and reads each known
 * key through LerValor. It recovers the SQL password with Desproteger, which tries Windows DPAPI
 * first and falls back to AES with a built-in key. pSaveIni writes the same keys back with the
 * password DPAPI-protected. AddLog and Elapsed_Time both write through pWriteLog to a daily log
 * file, and Elapsed_Time keeps its last timestamp between calls in dtUltimoTempo.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace KappsUtils
{
    public static class cAppUtils
    {
        // Código do ERP tal como é guardado em cAppUtils.ERP
        public static class ERPType
        {
            public const string Eticadata19 = "8";
        }

        // Chave das passwords guardadas na base de dados (CompaniesProperties)
        public static string sGazua1 = "Kapps.Galdero#V40";

        // Base de dados geral (ficheiro ini)
        public static string SERVIDOR_G = "";
        public static string PORT_G = "";
        public static string BD_G = "";
        public static string UTILIZADOR_SQL_G = "";
        public static string PASSWORD_SQL_G = "";
        /// <summary>
        /// Set only by pLoadIni, and only when the ini value is exactly "1". When true it enables
        /// the timing lines of Elapsed_Time and makes AddLog write even when bRegista and bErro are
        /// both false.
        /// </summary>
        public static bool bFazTempos = false;

        // Ligação ao ERP (CompaniesProperties)
        public static string ERP = null;
        public static string ERP_Driver_Path = "";
        public static string ODBC = "";
        public static string SERVIDOR = "";
        public static string PORT = "";
        public static string BD = "";
        public static string BDSISTEMA = "";
        public static string INSTANCIA = "";
        public static string UTILIZADOR_SQL = "";
        public static string PASSWORD_SQL = "";
        public static string PATH_API = "";
        public static string UTILIZADOR_ERP = "";
        public static string PASSWORD_ERP = "";
        public static string CODIGO_EMPRESA = "";
        public static string WORKSTATIONID = "";
        public static string CODEXER = "";
        public static string ServiceURL = "";
        public static int iPlataforma = 0;

        // Sendys
        public static string WebRequestVendas = "";
        public static string WebRequestCompras = "";
        public static string WebRequestInventario = "";
        public static string WebRequestEntradaStock = "";
        public static string WebRequestTransferenciaStock = "";
        public static string SoapVendas = "";
        public static string SoapCompras = "";
        public static string SoapInventario = "";
        public static string SoapEntradaStock = "";
        public static string SoapTransferenciaStock = "";
        public static bool SendysIntegraUnidade = false;

        // Argumentos da linha de comando
        public static string[] myCommandLineArgs;
        public static string sDocTipo = "";
        public static string sInternalStamp = "";
        public static string sTipoDoc = "";
        public static string sFecha = "";
        public static string sSeccao = "";
        public static string sTerminalID = "";
        public static string sModulo = "";
        public static string sUserIntegracao = "";
        public static string sProcessIDSelecionado = "";
        public static string sCompanyID = "";
        public static string sTipoContagem = "";
        public static int LoadNr = 0;
        public static string ImprimeDoc = "";

        // Integração
        public static int tblNUM = 0;
        /// <summary>
        /// GetTipoProcesso reads this table, so it must have WarehouseOut and Qty columns whenever
        /// it is not null.
        /// </summary>
        public static DataTable dtklinhas;
        public static DataTable dtkCabInventarios;
        public static DataTable dtkLinInventarios;
        public static string sCFType = "";
        public static bool bVendas = false;
        public static bool bEncomendas = false;
        public static bool bCompras = false;
        public static bool bInternos = false;
        public static bool bStock = false;
        public static bool bTransf = false;

        // Parâmetros do processo e gerais
        public static bool bNumerosSerieGrelha = false;
        public static bool bContinua_AT_Error = false;
        public static bool bLinha_Manter = false;
        public static bool bProcessodeSeparacao = false;
        public static bool bProcessoUsaNumerosSerie = false;
        public static bool GeraExpedicao = false;
        public static string sEstadoStock = "";
        public static string sNomeReport = "";
        public static short iNumeroCopias = 0;
        public static short iImprimeDocumento = 0;
        public static short bFechaLinhaOrigemNoFinal = 0;
        public static bool bLinhaEspecial = false;
        public static bool bLinhaComentario = false;
        public static bool bPosicaoLinhasComentario_Antes = false;
        public static bool bLinhaPortes = false;
        public static bool bPermiteStocksNegativos = true;
        public static string sReserva = "";
        public static bool bIgnoraMargemMinima = false;
        public static bool bInStoreUseWeigth = true;
        public static bool bOutStoreUseWeigth = false;

        /// <summary>
        /// pLoadIni and pSaveIni both use this path, so the file always sits in the application's
        /// base directory, whatever the current working directory is.
        /// </summary>
        private static readonly string sFicheiroIni = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Driver_GALDERO_V40.ini");
        /// <summary>
        /// Starts at the moment the class's static fields are initialised, so the first
        /// Elapsed_Time call measures from then rather than from an earlier step.
        /// </summary>
        private static DateTime dtUltimoTempo = DateTime.Now;

        /// <summary>
        /// A missing file is not an error: every key then reads as "", so all general settings
        /// become empty and bFazTempos becomes false.
        /// </summary>
        public static void pLoadIni()
        {
            Dictionary<string, string> dValores = new Dictionary<string, string>();
            if (File.Exists(sFicheiroIni))
            {
                foreach (string sLinha in File.ReadAllLines(sFicheiroIni))
                {
                    int iIgual = sLinha.IndexOf('=');
                    // Lines without '=' (such as the "[GERAL]" header written by pSaveIni) or
                    // starting with '=' are skipped. Keys and values are trimmed, and a repeated
                    // key keeps its last value.
                    if (iIgual > 0)
                        dValores[sLinha.Substring(0, iIgual).Trim()] = sLinha.Substring(iIgual + 1).Trim();
                }
            }

            SERVIDOR_G = LerValor(dValores, "SERVIDOR_G");
            PORT_G = LerValor(dValores, "PORT_G");
            BD_G = LerValor(dValores, "BD_G");
            UTILIZADOR_SQL_G = LerValor(dValores, "UTILIZADOR_SQL_G");
            PASSWORD_SQL_G = LerValor(dValores, "PASSWORD_SQL_G");
            // An empty password stays "" and is not passed to Desproteger.
            if (PASSWORD_SQL_G != "")
                PASSWORD_SQL_G = Desproteger(PASSWORD_SQL_G);
            bFazTempos = LerValor(dValores, "bFazTempos") == "1";
        }

        /// <summary>
        /// Rewrites the whole file. Any key not in this list, added by hand, is lost on the next
        /// save.
        /// </summary>
        public static void pSaveIni()
        {
            File.WriteAllLines(sFicheiroIni, new string[] {
                "[GERAL]",
                "SERVIDOR_G=" + SERVIDOR_G,
                "PORT_G=" + PORT_G,
                "BD_G=" + BD_G,
                "UTILIZADOR_SQL_G=" + UTILIZADOR_SQL_G,
                "PASSWORD_SQL_G=" + Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(PASSWORD_SQL_G), null, DataProtectionScope.LocalMachine)),
                "bFazTempos=" + (bFazTempos ? "1" : "0")
            });
        }

        /// <summary>
        /// A missing key gives "" instead of throwing, so the fields loaded from the ini file are
        /// never left null.
        /// </summary>
        private static string LerValor(Dictionary<string, string> dValores, string sChave)
        {
            string sValor;
            return dValores.TryGetValue(sChave, out sValor) ? sValor : "";
        }

        // A password do ficheiro ini fica protegida pelo Windows (DPAPI) nesta máquina; a de um ficheiro
        // ainda cifrado com sGazua1 lê-se como dantes e passa a DPAPI na próxima gravação
        private static string Desproteger(string sTexto)
        {
            // Only a CryptographicException from DPAPI leads to the AES fallback. A value that is
            // not valid Base64 raises FormatException, which is not caught here and ends pLoadIni.
            try
            {
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(sTexto), null, DataProtectionScope.LocalMachine));
            }
            catch (CryptographicException)
            {
                return Decrypt(sTexto, sGazua1);
            }
        }

        // AES com a chave tirada de sChave; o IV vai à frente do texto cifrado, tudo em Base64
        public static string Decrypt(string sTexto, string sChave)
        {
            // The decoded data must hold at least the 16-byte IV; shorter data makes Array.Copy
            // throw. The cipher text starts at offset 16, which is why TransformFinalBlock is
            // given 16 and Length - 16.
            byte[] aDados = Convert.FromBase64String(sTexto);
            using (Aes oAes = NovoAes(sChave))
            {
                byte[] aIV = new byte[16];
                Array.Copy(aDados, aIV, 16);
                oAes.IV = aIV;
                using (ICryptoTransform oDecifra = oAes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(oDecifra.TransformFinalBlock(aDados, 16, aDados.Length - 16));
                }
            }
        }

        /// <summary>
        /// Produces the layout Decrypt expects. For example, 5 UTF-8 bytes pad to one 16-byte
        /// block, plus the 16-byte IV, for 32 bytes or 44 Base64 characters.
        /// </summary>
        private static string Encrypt(string sTexto, string sChave)
        {
            using (Aes oAes = NovoAes(sChave))
            using (ICryptoTransform oCifra = oAes.CreateEncryptor())
            {
                byte[] aTexto = Encoding.UTF8.GetBytes(sTexto);
                byte[] aCifrado = oCifra.TransformFinalBlock(aTexto, 0, aTexto.Length);
                byte[] aDados = new byte[16 + aCifrado.Length];
                // The IV read here is the random one Aes.Create generated and the encryptor was
                // built with, so it matches the bytes just encrypted.
                oAes.IV.CopyTo(aDados, 0);
                aCifrado.CopyTo(aDados, 16);
                return Convert.ToBase64String(aDados);
            }
        }

        /// <summary>
        /// SHA-256 turns a key string of any length into 32 bytes, so the cipher always runs as
        /// AES-256. The caller owns the returned object and disposes of it.
        /// </summary>
        private static Aes NovoAes(string sChave)
        {
            Aes oAes = Aes.Create();
            using (SHA256 oSha = SHA256.Create())
            {
                oAes.Key = oSha.ComputeHash(Encoding.UTF8.GetBytes(sChave));
            }
            return oAes;
        }

        // Um ficheiro por dia na pasta Log ao lado do programa
        public static void pWriteLog(string sTexto)
        {
            // CreateDirectory does nothing when the folder already exists. The file name takes the
            // local date in year, month and day digits, so each day gets a new file, and each line
            // has a timestamp to the millisecond.
            string sPastaLog = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            Directory.CreateDirectory(sPastaLog);
            File.AppendAllText(Path.Combine(sPastaLog, "Log_" + DateTime.Now.ToString("yyyyMMdd") + ".txt"),
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + sTexto + Environment.NewLine);
        }

        /// <summary>
        /// A line is written when bRegista (the default), bErro or the global bFazTempos is set.
        /// sLogError collects "title: detail" lines only for errors with bAcumula, so callers can
        /// pass it along to gather all errors of a run.
        /// </summary>
        public static void AddLog(string sTitulo, string sDetalhe, int iOrigem, ref string sLogError, bool bRegista = true, bool bErro = false, bool bAcumula = true)
        {
            if (bRegista || bErro || bFazTempos)
                pWriteLog(iOrigem + ", " + sTitulo + ", " + sDetalhe);

            if (bErro && bAcumula)
                sLogError += sTitulo + ": " + sDetalhe + Environment.NewLine;
        }

        /// <summary>
        /// dtUltimoTempo is updated even when timing is off, so turning bFazTempos on between calls
        /// still measures from the last call. The cast to long truncates, so 12.7 ms is logged as
        /// 12 ms.
        /// </summary>
        public static void Elapsed_Time(int iPasso, string sTexto)
        {
            DateTime dtAgora = DateTime.Now;
            if (bFazTempos)
                pWriteLog("Passo " + iPasso + " - " + sTexto + ": " + (long)(dtAgora - dtUltimoTempo).TotalMilliseconds + " ms");

            dtUltimoTempo = dtAgora;
        }

        // Tipo de processo de stock das linhas a integrar: ENTRADA, SAIDA ou TRANSF
        public static string GetTipoProcesso()
        {
            // With a null table the result is ENTRADA. A row with a non-empty WarehouseOut returns
            // TRANSF at once, ahead of any negative quantity. Otherwise any negative Qty gives
            // SAIDA, and null quantities are skipped. For example, Qty 5 and -2 with no
            // WarehouseOut give SAIDA, while -2 followed by a row with WarehouseOut "A2" gives
            // TRANSF.
            string sTipo = "ENTRADA";
            if (dtklinhas == null)
                return sTipo;

            foreach (DataRow oLinha in dtklinhas.Rows)
            {
                if (oLinha["WarehouseOut"].ToString().Trim() != "")
                    return "TRANSF";

                if (!(oLinha["Qty"] is DBNull) && Convert.ToDecimal(oLinha["Qty"]) < 0)
                    sTipo = "SAIDA";
            }

            return sTipo;
        }
    }
}
