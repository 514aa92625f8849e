/*
 * Tests the KappsUtils helpers against real files and a real ODBC data source: the ini round-trip
 * with the SQL password stored encrypted, the ERP connection over ODBC and how it reports errors,
 * how AddLog collects errors and writes the daily log, and how GetTipoProcesso classifies the
 * lines in dtklinhas. Each test sets static fields of cAppUtils before calling the code under
 * test, then reads the results back from those same fields.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using KappsUtils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Driver_GALDERO_V40.Tests
{
    /// <summary>
    /// All tests share the static state of cAppUtils and the ini file in the program folder, which
    /// is why the assembly turns off parallel test runs.
    /// </summary>
    public class KappsUtilsTests
    {
        /// <summary>
        /// Both the ini file and the Log folder are expected beside the test binaries.
        /// </summary>
        private static readonly string sPastaPrograma = AppDomain.CurrentDomain.BaseDirectory;

        [Fact]
        public void pSaveIni_pLoadIni_GuardamALigacaoGeralComAPasswordCifrada()
        {
            cAppUtils.SERVIDOR_G = @"SRV01\SQL2019";
            cAppUtils.PORT_G = "1433";
            cAppUtils.BD_G = "KAPPS_GERAL";
            cAppUtils.UTILIZADOR_SQL_G = "sa";
            cAppUtils.PASSWORD_SQL_G = "Segredo#2024";
            cAppUtils.bFazTempos = true;
            cAppUtils.pSaveIni();

            cAppUtils.SERVIDOR_G = cAppUtils.PORT_G = cAppUtils.BD_G = cAppUtils.UTILIZADOR_SQL_G = cAppUtils.PASSWORD_SQL_G = "";
            cAppUtils.bFazTempos = false;
            cAppUtils.pLoadIni();

            Assert.Equal(@"SRV01\SQL2019", cAppUtils.SERVIDOR_G);
            Assert.Equal("1433", cAppUtils.PORT_G);
            Assert.Equal("KAPPS_GERAL", cAppUtils.BD_G);
            Assert.Equal("sa", cAppUtils.UTILIZADOR_SQL_G);
            Assert.Equal("Segredo#2024", cAppUtils.PASSWORD_SQL_G);
            Assert.True(cAppUtils.bFazTempos);

            string sFicheiro = Path.Combine(sPastaPrograma, "Driver_GALDERO_V40.ini");
            Assert.DoesNotContain("Segredo#2024", File.ReadAllText(sFicheiro));

            // A password guardada não se lê com a chave que está no programa
            string sGuardada = File.ReadAllLines(sFicheiro)[5].Substring("PASSWORD_SQL_G=".Length);
            // If Decrypt throws, sLida stays null, so the assertion passes both when decryption
            // fails and when it yields other text.
            string sLida = null;
            try { sLida = cAppUtils.Decrypt(sGuardada, cAppUtils.sGazua1); } catch (CryptographicException) { }
            Assert.NotEqual("Segredo#2024", sLida);

            // Um ficheiro ainda cifrado com essa chave continua a ler-se
            MethodInfo oEncrypt = typeof(cAppUtils).GetMethod("Encrypt", BindingFlags.NonPublic | BindingFlags.Static);
            // Encrypt is private, so it is called by reflection, and the rewritten file holds only
            // the password line.
            File.WriteAllText(sFicheiro, "PASSWORD_SQL_G=" + oEncrypt.Invoke(null, new object[] { "Segredo#2024", cAppUtils.sGazua1 }));
            cAppUtils.pLoadIni();
            Assert.Equal("Segredo#2024", cAppUtils.PASSWORD_SQL_G);

            // Sem ficheiro, os valores ficam vazios
            File.Delete(sFicheiro);
            cAppUtils.pLoadIni();
            Assert.Equal("", cAppUtils.SERVIDOR_G);
            Assert.Equal("", cAppUtils.PASSWORD_SQL_G);
            Assert.False(cAppUtils.bFazTempos);
        }

        [Fact]
        public void ERP_Connect_PorODBC_DevolveLinhasEErrosSemExcecao()
        {
            string sPasta = Path.Combine(Path.GetTempPath(), "Driver_GALDERO_V40_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sPasta);
            string sOdbcIni = Path.Combine(sPasta, "odbc.ini");
            // The Driver entry must name an ODBC driver installed on the machine, and the database
            // file is created inside the temporary folder.
            File.WriteAllText(sOdbcIni, "[KappsTeste]\nDriver=SQLite3\nDatabase=" + Path.Combine(sPasta, "kapps.db") + "\n");
            // ODBCINI points the ODBC driver manager at this temporary file, so the KappsTeste DSN
            // resolves without a system-wide setup.
            Environment.SetEnvironmentVariable("ODBCINI", sOdbcIni);

            using (OdbcConnection oLigacao = new OdbcConnection("DSN=KappsTeste"))
            {
                oLigacao.Open();
                OdbcCommand oComando = oLigacao.CreateCommand();
                oComando.CommandText = "CREATE TABLE CompaniesProperties (CompanyID int, ParameterID varchar(50), ParameterValue varchar(250))";
                oComando.ExecuteNonQuery();
                // Company 1 gets two properties and company 2 gets one, so the later queries
                // expect 2 rows and then 1 row.
                oComando.CommandText = "INSERT INTO CompaniesProperties VALUES (1, 'Driver_ERP_Index', '6'), (1, 'Driver_API_Path', 'C:\\PRIMAVERA\\'), (2, 'Driver_ERP_Index', '8')";
                oComando.ExecuteNonQuery();
            }

            cAppUtils.ODBC = "KappsTeste";
            cAppUtils.UTILIZADOR_SQL = "";
            cAppUtils.PASSWORD_SQL = "";
            string sErro = "";
            Assert.True(cDatabase.ERP_Connect(ref sErro), sErro);
            Assert.True(cDatabase.ERP_Connected);

            string sMsg;
            DataTable dtProps = cDatabase.ERP_RunQryWithResult("SELECT ParameterID, ParameterValue FROM CompaniesProperties Where CompanyID = 1", out sMsg);
            Assert.Equal("", sMsg);
            Assert.Equal(2, dtProps.Rows.Count);
            Assert.Equal("6", dtProps.Rows[0]["ParameterValue"].ToString());

            // This table is never created, so the query fails and the test expects the error in
            // sMsg and an empty table instead of an exception.
            DataTable dtErro = cDatabase.ERP_RunQryWithResult("SELECT * FROM u_Kapps_Parameters", out sMsg);
            Assert.NotEqual("", sMsg);
            Assert.Empty(dtErro.Rows);

            // O teste a outra ligação falha sem mexer na ligação aberta
            string sResultado = "";
            Assert.False(cDatabase.ERP_ConnectTest("DSNQueNaoExiste", "", "", "", "", ref sResultado));
            Assert.NotEqual("", sResultado);
            // The connection still returns company 2's single row after the failed test of another
            // DSN.
            Assert.Single(cDatabase.ERP_RunQryWithResult("SELECT * FROM CompaniesProperties WHERE CompanyID = 2", out sMsg).Rows);

            Assert.True(cDatabase.ERP_Disconnect(out sErro));
            Assert.False(cDatabase.ERP_Connected);
            // Once disconnected, a query again returns an empty table and reports the error
            // through sMsg.
            Assert.Empty(cDatabase.ERP_RunQryWithResult("SELECT * FROM CompaniesProperties", out sMsg).Rows);
            Assert.NotEqual("", sMsg);

            cAppUtils.ODBC = "DSNQueNaoExiste";
            Assert.False(cDatabase.ERP_Connect(ref sErro));
            Assert.NotEqual("", sErro);
            Assert.False(cDatabase.ERP_Connected);
            // Clears the invalid DSN so that later tests do not inherit it.
            cAppUtils.ODBC = "";
        }

        [Fact]
        public void AddLog_AcumulaSoOsErrosEEscreveNoLogDoDia()
        {
            string sLogError = "";
            // The Guid keeps the title unique, so the search in the daily log can only match this
            // run.
            string sTitulo = "Erro a Inicializar a API " + Guid.NewGuid().ToString("N");

            cAppUtils.AddLog(sTitulo, "A pasta da API não existe", cConst.ERPET19, ref sLogError, true, true);
            Assert.Contains(sTitulo, sLogError);
            Assert.Contains("A pasta da API não existe", sLogError);

            string sAntes = sLogError;
            // Neither this call nor the next one changes sLogError, so only the first call adds to
            // it.
            cAppUtils.AddLog("Erro a verificar a seccao/série", "SELECT", 1, ref sLogError, true, true, false);
            cAppUtils.AddLog("A Inicializar a API", "", cConst.ERPET19, ref sLogError);
            Assert.Equal(sAntes, sLogError);

            // The day's log is Log_yyyyMMdd.txt in the Log folder, and each line holds the ERP
            // index, the title and the detail, separated by ", ".
            string sLog = File.ReadAllText(Path.Combine(sPastaPrograma, "Log", "Log_" + DateTime.Now.ToString("yyyyMMdd") + ".txt"));
            Assert.Contains(cConst.ERPET19 + ", " + sTitulo + ", A pasta da API não existe", sLog);
        }

        [Fact]
        public void GetTipoProcesso_DistingueTransferenciaSaidaEEntrada()
        {
            cAppUtils.dtklinhas = new DataTable();
            cAppUtils.dtklinhas.Columns.Add("Qty", typeof(decimal));
            cAppUtils.dtklinhas.Columns.Add("WarehouseOut", typeof(string));

            // The rows pile up: one positive quantity gives ENTRADA, an added negative quantity
            // makes it SAIDA, and a row with a WarehouseOut value then makes it TRANSF.
            cAppUtils.dtklinhas.Rows.Add(5m, "");
            Assert.Equal("ENTRADA", cAppUtils.GetTipoProcesso());

            cAppUtils.dtklinhas.Rows.Add(-2m, "");
            Assert.Equal("SAIDA", cAppUtils.GetTipoProcesso());

            cAppUtils.dtklinhas.Rows.Add(1m, "A02");
            Assert.Equal("TRANSF", cAppUtils.GetTipoProcesso());

            // dtklinhas is shared static state, so it is reset for the other tests.
            cAppUtils.dtklinhas = null;
        }
    }
}
