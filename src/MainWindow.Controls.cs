/*
 * Builds and drives the driver's configuration window: InitializeComponent creates every control
 * in code through NewGrid, Place and PlaceRequestFields and wires the button and selection
 * handlers. Choosing a company runs Change_Company, which reconnects with the general database
 * credentials, loads the stored settings with ERP_Settings_Get and copies them into the form. The
 * test button checks the general database, then the ERP database, then starts and disposes the ERP
 * API chosen by cAppUtils.ERP. The print and integration buttons write form values into cAppUtils
 * before calling the ERP code. Most state is shared through static cAppUtils and cDatabase
 * members, so the order in which handlers run matters.
 */
using KappsUtils;
using MSSDUtils;
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq.Expressions;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Policy;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Xaml;
using static System.Net.WebRequestMethods;
using File = System.IO.File;


namespace Driver_GALDERO_V40
{
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Runs up to three checks in sequence, each reported in a message box: the general
        /// database from the _G fields, the ERP database from the main fields, and the ERP API. A
        /// failed general test returns at once. With no company selected, the handler returns after
        /// the general test and skips the rest. Errors in the ERP database stage are caught and
        /// shown, and the API test still runs afterwards.
        /// </summary>
        private void TestERPBtn_Click(object sender, RoutedEventArgs e)
        {
            AppDomain CurrentDomain = AppDomain.CurrentDomain;
            // Each handler is removed before it is added, so repeated clicks never attach the same
            // resolver twice. Removing a handler that is not attached does nothing.
            CurrentDomain.AssemblyResolve -= new ResolveEventHandler(currentDomain_AssemblyResolve);
            CurrentDomain.AssemblyResolve += new ResolveEventHandler(currentDomain_AssemblyResolve);
            CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolvePRI);
            CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolvePRI);

            ActualizarVariaveisGlobais();

            //testar BD general
            System.Windows.Input.Cursor saveState = Cursor;

            // result is passed by ref to every connect and query call below, so it carries
            // whatever message the latest call left in it.
            string result = "";
            // i records the API test outcome. It stays -1 when no case in the switch matches,
            // becomes 0 when the API starts, and takes a nonzero value on a failed start.
            int i = -1;

            try
            {

                Cursor = System.Windows.Input.Cursors.Wait;
                // The first argument is empty, and ServerTB_G goes in the fourth position. That is
                // the same position the ERP test below fills with sInstance.
                if (!KappsUtils.cDatabase.ERP_ConnectTest("", UserTB_G.Text, PassordTB_G.Password, ServerTB_G.Text, DatabaseTB_G.Text, ref result))
                {
                    cUtils.ShowInfo("Erro ao ligar à Base de Dados General: " + result, "Testar ligação Base de dados General");
                    // There is no finally block, so the cursor is restored by hand before each
                    // early return.
                    Cursor = saveState;
                    return;
                }

                cUtils.ShowInfo("Ligação efetuada com sucesso à base de dados " + DatabaseTB_G.Text + "!", "Testar ligação Base de dados General");

                // The _G globals are updated only after a successful test. Change_Company later
                // copies them into the working SERVIDOR, BD and SQL user/password fields.
                KappsUtils.cAppUtils.SERVIDOR_G = ServerTB_G.Text;
                KappsUtils.cAppUtils.BD_G = DatabaseTB_G.Text;
                KappsUtils.cAppUtils.UTILIZADOR_SQL_G = UserTB_G.Text;
                KappsUtils.cAppUtils.PASSWORD_SQL_G = PassordTB_G.Password;

                Cursor = saveState;


                //teste à base de dados do ERP
                if (COMPANY_CB.SelectedIndex == -1)
                {
                    // Without a selected company there is nothing to test. The connected flag is
                    // cleared and the method exits, so the API test after the catch is not
                    // reached.
                    KappsUtils.cDatabase.ERP_Connected = false;
                    return;
                }

                Cursor = System.Windows.Input.Cursors.Wait;

                string sServer = "";
                string sInstance = "";

                // Index 0 of ConnectionTypeCB is the ODBC entry and sends the server text as the
                // first argument. Otherwise the same text is sent as the instance. For example,
                // ServerTB "SRV01" with SQL Server selected calls ERP_ConnectTest("", user, pw,
                // "SRV01", db, ref result).
                if (ConnectionTypeCB.SelectedIndex == 0)
                {
                    sServer = ServerTB.Text;
                    sInstance = "";
                }
                else
                {
                    sServer = "";
                    sInstance = ServerTB.Text;
                }


                Cursor = System.Windows.Input.Cursors.Wait;

                // A failure here only shows a message. Execution goes on to the section/series
                // lookup.
                if (!KappsUtils.cDatabase.ERP_ConnectTest(sServer, UserTB.Text, PassordTB.Password, sInstance, DatabaseTB.Text, ref result))
                    cUtils.ShowInfo("Erro ao ligar ao ERP: " + result, "Testar ligação ao ERP");
                else
                    cUtils.ShowInfo("Ligação efetuada com sucesso à base de dados do ERP " + DatabaseTB.Text + "!", "Testar ligação ao ERP");

                Cursor = saveState;


                // The lookup runs only while sSeccao is still empty. Once it is filled, later
                // tests skip it until something else resets it.
                if (cAppUtils.sSeccao == "")
                {
                    // cAppUtils.ERP is held as text and parsed with int.Parse for each comparison.
                    // Only the listed codes read the series parameter, and any exception from
                    // parsing is caught below.
                    if (int.Parse(cAppUtils.ERP) == 1 || cAppUtils.ERP == "0" || int.Parse(cAppUtils.ERP) == 8 ||
                       int.Parse(cAppUtils.ERP) == 9 || int.Parse(cAppUtils.ERP) == 6 ||
                       int.Parse(cAppUtils.ERP) == 3 || int.Parse(cAppUtils.ERP) == 5)
                    {
                        if (!KappsUtils.cDatabase.ERP_Connect(ref result))
                            throw new Exception("Erro a ligar à base de dados do ERP");

                        // Reads one non-empty DST_SERIE parameter for APPCODE 'SYT' from
                        // u_Kapps_Parameters.
                        string Query = "SELECT TOP 1 par.ParameterValue, par.ParameterID FROM u_Kapps_Parameters par WHERE par.ParameterID='DST_SERIE' ";
                        Query += "and par.ParameterValue<>'' and par.APPCODE = 'SYT'";

                        DataTable rsQuery = KappsUtils.cDatabase.ERP_RunQryWithResult(Query, out result);
                        // A non-empty result marks a query error. It is logged and rethrown so the
                        // catch below shows it.
                        if (result != "")
                        {
                            cAppUtils.AddLog("Erro a verificar a seccao/série configurada no backoffice!", Query, cConst.MAIN_METHOD, ref sLogError, true, true, false);
                            throw new Exception(result);
                        }
                        // With no row, only a warning is shown and sSeccao stays empty, so the
                        // lookup repeats on the next test.
                        if (rsQuery.Rows.Count == 0)
                        {
                            cAppUtils.AddLog("Erro a verificar a seccao/série configurada no backoffice!", Query, cConst.MAIN_METHOD, ref sLogError, true, true, false);
                            cUtils.ShowWarning("Não configurou uma seccao/série no backoffice.", "Validar Secção/Série");
                        }
                        else
                        {
                            // The stored value is a comma-separated list. sysExtractString takes
                            // the entry at position 1 as the section.
                            cAppUtils.sSeccao = cStrings.sysExtractString(rsQuery.Rows[0].ItemArray[0].ToString(), 1, ",");
                        }
                    }
                   
                }

            }
            catch (Exception ex)
            {
                
                // Failures in the database stages are only shown. Control falls through to the API
                // test below.
                cUtils.ShowInfo("Erro ao ligar ao ERP: " + ex.Message, "Testar ligação ao ERP");
                
            }



            //Testar erp
            if (!KappsUtils.cDatabase.ERP_Connect(ref result))
                cUtils.ShowInfo("Erro ao ligar ao ERP: " + result, "Testar ligação ao ERP");

            Cursor = System.Windows.Input.Cursors.Wait;

            i = -1;
            try
            {
                // Each case starts one ERP API and disposes it at once, so the test leaves no API
                // session open. The code is the same number Change_Company puts into
                // ERPCB.SelectedIndex, so each case matches the entry at that index of the ERPCB
                // list.
                switch (int.Parse(cAppUtils.ERP))
                {
                    case 2:
                        if (Primavera9.Primavera9.pInitAPI(ref result))
                        {
                            i = 0;
                            Primavera9.Primavera9.pDisposeAPI();
                        }
                        else
                        {
                            // On failure, i is set to a nonzero value and the API's message is
                            // thrown. The success/"not compiled" check after the switch is
                            // therefore skipped, and the catch shows the message.
                            i = 12;
                            cAppUtils.AddLog("Erro a Inicializar a API", result, cConst.ERPPRI10, ref sLogError, true, true, false);
                            throw new Exception(result);
                        }
                        break;

                    case 3:
                        cAppUtils.AddLog("A Inicializar a API", "", cConst.ERPSAGE100C, ref sLogError, true, false, false);

                        if (Sage100c.Sage100c.pInitAPI(ref result))
                        {
                            i = 0;
                            Sage100c.Sage100c.pDisposeAPI();
                        }
                        else
                        {
                            i = 12;
                            // When the init fails with this exact text, a hint is appended. The
                            // hint asks the user to check whether the same user already has a
                            // session open in the ERP, which allows only one.
                            if (result == "Erro a inicializar API (-1)")
                            {
                                result = result + Environment.NewLine + Environment.NewLine + "Verifique se o utilizador está com a sessão aberta NO ERP (Limite 1 utilizador)";
                            }

                            cAppUtils.AddLog("Erro a Inicializar a API", result, cConst.ERPSAGE100C, ref sLogError, true, true, false);
                            throw new Exception(result);
                        }
                        break;

                    case 5:
                        cAppUtils.AddLog("A Inicializar a API", "", 7, ref sLogError, true, false, false);

                        if (Sage50c.Sage50c.pInitAPI(ref result))
                        {
                            i = 0;
                            Sage50c.Sage50c.pDisposeAPI();
                        }
                        else
                        {
                            i = 12;
                            cAppUtils.AddLog("Erro a Inicializar a API", result, 7, ref sLogError, true, true, false);
                            throw new Exception(result);
                        }
                        break;

                    case 6:
                        if (Primavera10.Primavera10.pInitAPI(ref result))
                        {
                            i = 0;
                            Primavera10.Primavera10.pDisposeAPI();
                        }
                        else
                        {
                            i = 12;
                            cAppUtils.AddLog("Erro a Inicializar a API", result, cConst.ERPPRI10PRIMAVERA, ref sLogError, true, true, false);
                            throw new Exception(result);
                        }
                        break;


                    case 8:
                        cAppUtils.AddLog("A Inicializar a API", "", cConst.ERPET19, ref sLogError, true, false, false);
                        // Cases 8 and 9 receive the connection values from cAppUtils as arguments.
                        if (Eticadata19.Eticadata19.pInitAPI(cAppUtils.SERVIDOR, cAppUtils.BDSISTEMA,
                                            cAppUtils.UTILIZADOR_SQL, cAppUtils.PASSWORD_SQL, cAppUtils.UTILIZADOR_ERP,
                                            cAppUtils.PASSWORD_ERP, cAppUtils.CODIGO_EMPRESA, ref result))
                        {
                            i = 0;
                            Eticadata19.Eticadata19.pDisposeAPI();
                        }
                        else
                        {
                            i = 12;
                            cAppUtils.AddLog("Erro a Inicializar a API", result, cConst.ERPET19, ref sLogError, true, true, false);
                            throw new Exception(result);
                        }
                        break;

                    case 9:
                        cAppUtils.AddLog("A Inicializar a API", "", cConst.ERPET2223, ref sLogError, true, false, false);
                        if (Eticadata22.Eticadata22.pInitAPI(cAppUtils.SERVIDOR, cAppUtils.BDSISTEMA,
                                            cAppUtils.UTILIZADOR_SQL, cAppUtils.PASSWORD_SQL, cAppUtils.UTILIZADOR_ERP,
                                            cAppUtils.PASSWORD_ERP, cAppUtils.CODIGO_EMPRESA, ref result))
                        {
                            i = 0;
                            Eticadata22.Eticadata22.pDisposeAPI();
                        }
                        else
                        {
                            i = 12;
                            cAppUtils.AddLog("Erro a Inicializar a API", result, cConst.ERPET2223, ref sLogError, true, true, false);
                            throw new Exception(result);
                        }

                        break;

                }

                // i == 0 reports success. If i is still -1, the configured code had no case and
                // the user is told it is not compiled in this version. Code 7 is the exception and
                // gets no message.
                if (i == 0)
                    cUtils.ShowInfo("Ligação à API efetuada com sucesso!", "Testar ligação à API");
                else if (i == -1 && !(int.Parse(cAppUtils.ERP) == 7))
                {
                    cUtils.ShowInfo("Erp não está compilado nesta versão", "Testar ligação à API");
                }

            }
            catch (Exception ex)
            {
                // The inner exception's message is appended when there is one.
                if (ex.InnerException != null)
                    cUtils.ShowInfo(ex.Message + " " + ex.InnerException.Message, "Erro ao ligar à API");
                else
                    cUtils.ShowInfo(ex.Message, "Erro ao ligar à API");

            }

            // Restores the cursor saved at the start, after both the database and API stages.
            Cursor = saveState;
        }

        /// <summary>
        /// Forces integration of one document. The target document, series and stamp fields must
        /// all be filled. Their trimmed values and the origin type are then written into cAppUtils,
        /// and IntegraDocumento reads those globals.
        /// </summary>
        private void IntegraBtn_Click(object sender, RoutedEventArgs e)
        {

            if (TBStamp.Text != "" && TBDocDestino.Text != "" && TBSerie.Text != "")
            {
                string Erros = "";

                cUtils.ShowInfo("Vai iniciar a integraçao, aguarde por favor!", "Integração");

                // Index 0 of CBTipoOrigem is "DCO". Any other selection, including none (-1),
                // gives "DSO".
                if (CBTipoOrigem.SelectedIndex == 0)
                    cAppUtils.sDocTipo = "DCO";
                else
                    cAppUtils.sDocTipo = "DSO";

                cAppUtils.sTipoDoc = TBDocDestino.Text.TrimEnd();
                cAppUtils.sFecha = "F";
                // This overwrites sSeccao, which TestERPBtn_Click fills only while it is empty.
                cAppUtils.sSeccao = TBSerie.Text.TrimEnd();
                cAppUtils.sInternalStamp = TBStamp.Text.TrimEnd();

                IntegraDocumento(ref Erros, false);

                // The fields are cleared only when IntegraDocumento reports no errors. A failed
                // run keeps the input for another attempt.
                if (Erros == "")
                {
                    TBDocDestino.Text = "";
                    TBSerie.Text = "";
                    TBStamp.Text = "";
                }
            }
            else
                cUtils.ShowInfo("Tem de preencher todos os campos!", "Integração");

        }

        private static Assembly CurrentDomain_AssemblyResolvePRI(object sender, ResolveEventArgs args)
        {
            string sAssemblyLocation;

            AssemblyName sAssembly = new AssemblyName(args.Name);
            sAssemblyLocation = Path.Combine(cAppUtils.PATH_API, sAssembly.Name + ".dll");
            if (File.Exists(sAssemblyLocation))
                return Assembly.LoadFile(sAssemblyLocation);
            else
                return null;
        }

        // Teste aos cálculos

        private void TesteBtn_Click(object sender, RoutedEventArgs e)
        {
            // Calls SP_u_Kapps_ProductPriceUSR once with fixed sample values. The price is kept
            // only when the first column of the first row is "S". Only errors produce a message.
            string Result = "";
            try
            {
                string Check = "C";
                string PriceClient = "";
                string Price = "";

                string Pre = "56546GGG";
                
                string SecFam = "DDF";
                string Art = "DVFDDF";
                string Embalagem = "1";
                string Cust = "56";
                string Moeda = "KG";
                string Uni2 = "1*1";
                string result = "0";

                // Check is "C", so Pre goes into PriceClient and Price stays empty.
                if (Check == "F")
                    Price = Pre;
                else
                    PriceClient = Pre;

                // The call is built by concatenation. Text values are quoted, while Cust is
                // inserted bare as a number. With the values above it runs: EXEC
                // SP_u_Kapps_ProductPriceUSR 'DDF', 'DVFDDF', '1', '', 56, '56546GGG', '', 0, '',
                // '1*1', 'KG'.
                DataTable dt = cDatabase.ERP_RunQryWithResult("EXEC SP_u_Kapps_ProductPriceUSR '" + SecFam + "', '" + Art + "', '" + Embalagem + "', '', " + Cust + ", '" + PriceClient + "', '" + Price + "', 0, '', '" + Uni2 + "', '" + Moeda + "'", out Result);

                if (Result != "")
                {
                   throw new Exception(Result);
                }

                if (dt != null && dt.Rows.Count > 0)
                {
                    // Column 0 holds the "S" flag and column 1 the value returned with it.
                    if (dt.Rows[0][0].ToString() == "S")
                        result = dt.Rows[0][1].ToString();
                }
            }
            catch (Exception ex)
            {
                cUtils.ShowInfo("Erro ao ligar ao ERP: " + ex.Message, "Erro a executar a SP_u_Kapps_ProductPriceUSR ");
            }

        }

        private void Imprimir_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Numero goes through sysStringToInt and Copias through Convert.ToInt16. A Copias
                // text that is not a valid short throws, and the catch shows the error.
                Imprimir_Doc(TipoDoc.Text, Serie.Text, MSSDUtils.cConversions.sysStringToInt(Numero.Text), Filial.Text, Convert.ToInt16(Copias.Text), Report.Text);
            }
            catch (Exception ex)
            {
                cUtils.ShowInfo("Erro a imprimir: " + ex.Message, "Imprimir");
            }
        }

        /// <summary>
        /// Prints one document through the ERP module chosen by cAppUtils.ERP. Only codes 2 and 6
        /// call a print routine. For any other code, Result stays empty.
        /// </summary>
        private void Imprimir_Doc(string TipoDoc, string Serie, int NumeroDoc, string Filial, short Copias, string Report)
        {

            cAppUtils.AddLog("Debug", "A imprimir via param", cConst.MAIN_METHOD, ref sLogError, false, false, false);

            string Result = "";

            AppDomain CurrentDomain = AppDomain.CurrentDomain;
            // The resolvers are registered here too, with the same remove-then-add pattern. This
            // lets the ERP assemblies load even if TestERPBtn_Click never ran.
            CurrentDomain.AssemblyResolve -= new ResolveEventHandler(currentDomain_AssemblyResolve);
            CurrentDomain.AssemblyResolve += new ResolveEventHandler(currentDomain_AssemblyResolve);
            CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolvePRI);
            CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolvePRI);

            switch (int.Parse(cAppUtils.ERP))
            {
                case 2:
                    Primavera9.Primavera9.Imprime(TipoDoc, Serie, NumeroDoc, Filial, Copias, Report, ref Result);
                    break;

                case 6:
                    Primavera10.Primavera10.Imprime(TipoDoc, Serie, NumeroDoc, Filial, Copias, Report, ref Result);
                    break;
            }

            // When sDocTipo is "IMP" in any letter case, the outcome is only written to the log.
            // Otherwise it is shown in a message box.
            if (cAppUtils.sDocTipo.ToUpper() == "IMP")
            {
                if (Result != "")
                    cAppUtils.AddLog("Erro a imprimir: ", Result, cConst.ERPPRI10, ref sLogError, true, true, false);
                else
                    cAppUtils.AddLog("Documento impresso", "", cConst.ERPPRI10, ref sLogError, true, false, false);

            }
            else
            {
                if (Result != "")
                    cUtils.ShowInfo("Erro a imprimir: " + Result, "Imprimir");
                else
                    cUtils.ShowInfo("Documento impresso", "Ok");
            }

        }

        private void COMPANY_CB_DropDownClosed(object sender, EventArgs e)
        {
            // Acts only when a company is selected after the dropdown closes. Any exception from
            // Change_Company is shown as a warning instead of propagating.
            if (COMPANY_CB.SelectedIndex > -1)
            {
                try
                {
                    Change_Company();
                }
                catch (Exception ex)
                {
                    cUtils.ShowWarning(ex.Message, "Aviso");
                }
            }
        }

        private void Change_Company()
        {
            // sCompanyID is set first, so it is already in place when ERP_Settings_Get runs below.
            cAppUtils.sCompanyID = COMPANY_CB.SelectedValue.ToString();

            string Result = null;
            // An open connection is closed first. If closing fails, the switch is aborted with an
            // exception.
            if (KappsUtils.cDatabase.ERP_Connected)
            {
                if (!KappsUtils.cDatabase.ERP_Disconnect(out Result))
                    throw new Exception("Erro ao desligar da base de dados Geral");
            }

            // The working connection fields are reset from the _G globals, which TestERPBtn_Click
            // fills after a successful general test. This makes the ERP_Connect below open the
            // general database.
            KappsUtils.cAppUtils.SERVIDOR = KappsUtils.cAppUtils.SERVIDOR_G;
            KappsUtils.cAppUtils.BD = KappsUtils.cAppUtils.BD_G;
            KappsUtils.cAppUtils.UTILIZADOR_SQL = KappsUtils.cAppUtils.UTILIZADOR_SQL_G;
            KappsUtils.cAppUtils.PASSWORD_SQL = KappsUtils.cAppUtils.PASSWORD_SQL_G;
            if (!KappsUtils.cDatabase.ERP_Connect(ref Result))
            {
                throw new Exception("Erro a ligar à base de dados do ERP - " + KappsUtils.cAppUtils.BD);
            }

            ERP_Settings_Get();

            // After the settings load, the connection is dropped and reopened. Failures at this
            // point only warn, and the form is still filled.
            if (!KappsUtils.cDatabase.ERP_Disconnect(out Result))
            {
                cUtils.ShowWarning("Erro ao desligar da base de dados Geral " + Environment.NewLine + Result, "Aviso");

            }
            if (!KappsUtils.cDatabase.ERP_Connect(ref Result))
            {
                cUtils.ShowWarning("Erro a ligar à base de dados do ERP " + KappsUtils.cAppUtils.BD + Environment.NewLine + Result, "Aviso");
            }

            // cAppUtils.ERP doubles as the index into ERPCB's list. An empty value clears the
            // selection and tells the user the driver is not configured yet.
            if (!string.IsNullOrEmpty(cAppUtils.ERP))
                ERPCB.SelectedIndex = Convert.ToInt32(cAppUtils.ERP);
            else
            {
                ERPCB.SelectedIndex = -1;
                cUtils.ShowInfo("O driver ainda não está configurado", "Aviso");
            }

            ServerTB.Text = cAppUtils.SERVIDOR;
            DatabaseTB.Text = cAppUtils.BD;
            UserTB.Text = cAppUtils.UTILIZADOR_SQL;
            PassordTB.Password = cAppUtils.PASSWORD_SQL;

            //Tab Geral driver
            TBPathApi.Text = cAppUtils.PATH_API;
            CodigoEmpresaTB.Text = cAppUtils.CODIGO_EMPRESA;
            UserERPTB.Text = cAppUtils.UTILIZADOR_ERP;
            PassERPTB.Password = cAppUtils.PASSWORD_ERP;
            TBCodExer.Text = cAppUtils.CODEXER;
            TBServiceUrl.Text = cAppUtils.ServiceURL;
            TBWorkstationID.Text = cAppUtils.WORKSTATIONID;

            // For the two Opcoes entries tested here, TBSistema shows INSTANCIA. For every other
            // selection it shows BDSISTEMA.
            if (ERPCB.SelectedIndex == (int)cConstants.Opcoes.Primavera10 ||
                ERPCB.SelectedIndex == (int)cConstants.Opcoes.Primavera9)
            {
                TBSistema.Text = cAppUtils.INSTANCIA;
            }
            else
            {
                TBSistema.Text = cAppUtils.BDSISTEMA;
            }

            // An empty ODBC setting selects index 1 ("SQL Server"), and any other value selects
            // index 0 ("ODBC"). Changing the index raises ConnectionTypeCB_SelectionChanged.
            if (cAppUtils.ODBC == "")
            {
                ConnectionTypeCB.SelectedIndex = 1;
            }
            else
            {
                ConnectionTypeCB.SelectedIndex = 0;
            }

            //pri main bd
            if (cAppUtils.iPlataforma == 1)
            {
                // iPlataforma 1 and 2 each check one radio button. Any other value unchecks both.
                RBPRIProfissional.IsChecked = true;
            }
            else if(cAppUtils.iPlataforma == 2)
            {
                RBPRIEmpresarial.IsChecked = true;
            }
            else
            {
                RBPRIProfissional.IsChecked = false;
                RBPRIEmpresarial.IsChecked = false;
            }


            //Sendys
            WebRequestVendasText.Text = cAppUtils.WebRequestVendas;
            // Each tab's WebRequest and Soap boxes take the matching pair of cAppUtils values.
            SoapVendasText.Text = cAppUtils.SoapVendas;

            WebRequestComprasText.Text = cAppUtils.WebRequestCompras;
            SoapComprasText.Text = cAppUtils.SoapCompras;

            WebRequestInventarioText.Text = cAppUtils.WebRequestInventario;
            SoapInventarioText.Text = cAppUtils.SoapInventario;

            WebRequestEntradaText.Text = cAppUtils.WebRequestEntradaStock;
            SoapEntradaStockText.Text = cAppUtils.SoapEntradaStock;

            WebRequestTransferenciaText.Text = cAppUtils.WebRequestTransferenciaStock;
            SoapTransferenciaText.Text = cAppUtils.SoapTransferenciaStock;
        }

        

        private void tClock1_Tick(object sender, EventArgs e)
        {
            // The timer is disabled before shutdown so it cannot fire a second time.
            tClock1.IsEnabled = false;
            System.Windows.Application.Current.Shutdown();
        }

        // Layout

        internal MainWindow master;
        /// <summary>
        /// Every control field from here on is created and placed by InitializeComponent. The
        /// handlers in this class read and write these fields directly.
        /// </summary>
        internal Grid GridPrincipal;
        internal Grid grid_general;
        internal Label LBServer_G;
        internal TextBox ServerTB_G;
        internal Label DatabaseLB_G;
        internal TextBox DatabaseTB_G;
        internal Label UserLB_G;
        internal TextBox UserTB_G;
        internal Label PasswordLB_G;
        internal PasswordBox PassordTB_G;
        internal Label COMPANY_LBL;
        internal ComboBox COMPANY_CB;
        internal CheckBox DebugDetalhado;
        internal Grid Grid1;
        internal RowDefinition row_Grid_Main;
        internal RowDefinition row_Grid_API;
        internal Grid gridmain;
        internal Label ERPLB;
        /// <summary>
        /// Item order matters: the selected index is the stored ERP code that the switches in this
        /// class test.
        /// </summary>
        internal ComboBox ERPCB;
        internal Label ConnectionLB;
        /// <summary>
        /// Index 0 is "ODBC" and 1 is "SQL Server". TestERPBtn_Click and Change_Company rely on
        /// this order.
        /// </summary>
        internal ComboBox ConnectionTypeCB;
        internal Label LBServer;
        internal TextBox ServerTB;
        internal Label DatabaseLB;
        internal TextBox DatabaseTB;
        internal Label UserLB;
        internal TextBox UserTB;
        internal Label PasswordLB;
        internal PasswordBox PassordTB;
        internal Label PRIPlataformaLB;
        internal Grid Grid_Plataforma;
        internal RadioButton RBPRIProfissional;
        internal RadioButton RBPRIEmpresarial;
        internal Label LBPRIVersao;
        internal Grid Grid_API;
        internal Grid Grid2;
        internal Grid GridPathAPI;
        internal Label LBPathApi;
        internal TextBox TBPathApi;
        internal Button APIBtn;
        internal Image APIBtnApi;
        internal Grid GridBDSistema;
        internal Label LBSistema;
        internal Label LBWorkstationID;
        internal Label UserERPLB;
        internal Label LBCodExercicio;
        internal Label PassERPLB;
        internal Label CodigoEmpresaLB;
        internal Label LBServiceURL;
        internal TextBox TBSistema;
        internal TextBox TBWorkstationID;
        internal TextBox UserERPTB;
        internal TextBox CodigoEmpresaTB;
        internal TextBox TBCodExer;
        internal TextBox TBServiceUrl;
        internal PasswordBox PassERPTB;
        internal Grid Grid_ForcarIntegracao;
        /// <summary>
        /// Index 0 ("DCO") and 1 ("DSO") map to cAppUtils.sDocTipo in IntegraBtn_Click.
        /// </summary>
        internal ComboBox CBTipoOrigem;
        internal TextBox TBDocDestino;
        internal TextBox TBSerie;
        internal TextBox TBStamp;
        internal Grid GridSendys;
        internal TabControl TabSendys;
        internal Grid vendas;
        internal Label WebRequestVendas;
        internal Label SoapVendas;
        internal TextBox WebRequestVendasText;
        internal TextBox SoapVendasText;
        internal Grid compras;
        internal Label WebRequestCompras;
        internal Label SoapCompras;
        internal TextBox WebRequestComprasText;
        internal TextBox SoapComprasText;
        internal Grid inventario;
        internal Label WebRequestInventario;
        internal Label SoapInventario;
        internal TextBox WebRequestInventarioText;
        internal TextBox SoapInventarioText;
        internal Grid entradastock;
        internal Label WebRequestEntStock;
        internal Label SoapEntStock;
        internal TextBox WebRequestEntradaText;
        internal TextBox SoapEntradaStockText;
        internal Grid transfstock;
        internal Label WebRequestTransf;
        internal Label SoapTransf;
        internal TextBox WebRequestTransferenciaText;
        internal TextBox SoapTransferenciaText;
        internal Grid Diversos;
        internal CheckBox CBIntegraUnidade;
        internal Grid GridButtons;
        internal Button SaveBtn;
        internal Button TestERPBtn;
        internal Button ExitBtn;
        /// <summary>
        /// The six text boxes on the second button row are the inputs read by Imprimir_Click.
        /// Numero and Copias must hold numbers.
        /// </summary>
        internal TextBox TipoDoc;
        internal TextBox Serie;
        internal TextBox Numero;
        internal TextBox Filial;
        internal TextBox Report;
        internal TextBox Copias;
        internal Button ImprimirButton;
        internal Button TesteBtn;
        internal Button IntegraBtn;

        public void InitializeComponent()
        {
            master = this;

            GridPrincipal = NewGrid(4, 1);

            //Base de dados general
            grid_general = NewGrid(6, 2);
            LBServer_G = new Label { Content = "Servidor" };
            ServerTB_G = new TextBox();
            DatabaseLB_G = new Label { Content = "Base de dados" };
            DatabaseTB_G = new TextBox();
            UserLB_G = new Label { Content = "Utilizador" };
            UserTB_G = new TextBox();
            PasswordLB_G = new Label { Content = "Password" };
            PassordTB_G = new PasswordBox();
            COMPANY_LBL = new Label { Content = "Empresa" };
            COMPANY_CB = new ComboBox();
            COMPANY_CB.DropDownClosed += new EventHandler(COMPANY_CB_DropDownClosed);
            DebugDetalhado = new CheckBox { Content = "Debug detalhado" };
            Place(grid_general, LBServer_G, 0, 0);
            Place(grid_general, ServerTB_G, 0, 1);
            Place(grid_general, DatabaseLB_G, 1, 0);
            Place(grid_general, DatabaseTB_G, 1, 1);
            Place(grid_general, UserLB_G, 2, 0);
            Place(grid_general, UserTB_G, 2, 1);
            Place(grid_general, PasswordLB_G, 3, 0);
            Place(grid_general, PassordTB_G, 3, 1);
            Place(grid_general, COMPANY_LBL, 4, 0);
            Place(grid_general, COMPANY_CB, 4, 1);
            Place(grid_general, DebugDetalhado, 5, 1);
            Place(GridPrincipal, grid_general, 0, 0);

            //ERP
            Grid1 = new Grid();
            row_Grid_Main = new RowDefinition { Height = GridLength.Auto };
            row_Grid_API = new RowDefinition { Height = GridLength.Auto };
            Grid1.RowDefinitions.Add(row_Grid_Main);
            Grid1.RowDefinitions.Add(row_Grid_API);

            gridmain = NewGrid(8, 2);
            ERPLB = new Label { Content = "ERP" };
            ERPCB = new ComboBox { ItemsSource = new[] { "ERP 0", "ERP 1", "Primavera (até v10)", "Sage 100c", "Sendys", "Sage 50c", "Primavera (v10 e seguintes)", "ERP 7", "Eticadata 19", "Eticadata 22" } };
            ERPCB.SelectionChanged += new SelectionChangedEventHandler(ERPCB_SelectionChanged);
            ConnectionLB = new Label { Content = "Tipo de ligação" };
            ConnectionTypeCB = new ComboBox { ItemsSource = new[] { "ODBC", "SQL Server" } };
            ConnectionTypeCB.SelectionChanged += new SelectionChangedEventHandler(ConnectionTypeCB_SelectionChanged);
            LBServer = new Label { Content = "Servidor" };
            ServerTB = new TextBox();
            DatabaseLB = new Label { Content = "Base de dados" };
            DatabaseTB = new TextBox();
            UserLB = new Label { Content = "Utilizador" };
            UserTB = new TextBox();
            PasswordLB = new Label { Content = "Password" };
            PassordTB = new PasswordBox();
            PRIPlataformaLB = new Label { Content = "Plataforma" };
            Grid_Plataforma = NewGrid(1, 2);
            RBPRIProfissional = new RadioButton { Content = "Profissional" };
            RBPRIEmpresarial = new RadioButton { Content = "Empresarial" };
            Place(Grid_Plataforma, RBPRIProfissional, 0, 0);
            Place(Grid_Plataforma, RBPRIEmpresarial, 0, 1);
            LBPRIVersao = new Label();
            Place(gridmain, ERPLB, 0, 0);
            Place(gridmain, ERPCB, 0, 1);
            Place(gridmain, ConnectionLB, 1, 0);
            Place(gridmain, ConnectionTypeCB, 1, 1);
            Place(gridmain, LBServer, 2, 0);
            Place(gridmain, ServerTB, 2, 1);
            Place(gridmain, DatabaseLB, 3, 0);
            Place(gridmain, DatabaseTB, 3, 1);
            Place(gridmain, UserLB, 4, 0);
            Place(gridmain, UserTB, 4, 1);
            Place(gridmain, PasswordLB, 5, 0);
            Place(gridmain, PassordTB, 5, 1);
            Place(gridmain, PRIPlataformaLB, 6, 0);
            Place(gridmain, Grid_Plataforma, 6, 1);
            Place(gridmain, LBPRIVersao, 7, 1);
            Place(Grid1, gridmain, 0, 0);

            //API
            Grid_API = NewGrid(1, 1);
            Grid2 = NewGrid(3, 1);

            GridPathAPI = NewGrid(1, 3);
            LBPathApi = new Label { Content = "Caminho da API" };
            TBPathApi = new TextBox();
            APIBtnApi = new Image();
            APIBtn = new Button { Content = APIBtnApi };
            APIBtn.Click += new RoutedEventHandler(APIBtn_Click);
            Place(GridPathAPI, LBPathApi, 0, 0);
            Place(GridPathAPI, TBPathApi, 0, 1);
            Place(GridPathAPI, APIBtn, 0, 2);
            Place(Grid2, GridPathAPI, 0, 0);

            GridBDSistema = NewGrid(7, 2);
            LBSistema = new Label { Content = "Sistema" };
            LBWorkstationID = new Label { Content = "Workstation ID" };
            UserERPLB = new Label { Content = "Utilizador ERP" };
            LBCodExercicio = new Label { Content = "Código exercício" };
            PassERPLB = new Label { Content = "Password ERP" };
            CodigoEmpresaLB = new Label { Content = "Código empresa" };
            LBServiceURL = new Label { Content = "Service URL" };
            TBSistema = new TextBox();
            TBWorkstationID = new TextBox();
            UserERPTB = new TextBox();
            CodigoEmpresaTB = new TextBox();
            TBCodExer = new TextBox();
            TBServiceUrl = new TextBox();
            PassERPTB = new PasswordBox();
            Place(GridBDSistema, LBSistema, 0, 0);
            Place(GridBDSistema, LBWorkstationID, 1, 0);
            Place(GridBDSistema, UserERPLB, 2, 0);
            Place(GridBDSistema, LBCodExercicio, 3, 0);
            Place(GridBDSistema, PassERPLB, 4, 0);
            Place(GridBDSistema, CodigoEmpresaLB, 5, 0);
            Place(GridBDSistema, LBServiceURL, 6, 0);
            Place(GridBDSistema, TBSistema, 0, 1);
            Place(GridBDSistema, TBWorkstationID, 1, 1);
            Place(GridBDSistema, UserERPTB, 2, 1);
            Place(GridBDSistema, TBCodExer, 3, 1);
            Place(GridBDSistema, PassERPTB, 4, 1);
            Place(GridBDSistema, CodigoEmpresaTB, 5, 1);
            Place(GridBDSistema, TBServiceUrl, 6, 1);
            Place(Grid2, GridBDSistema, 1, 0);

            Grid_ForcarIntegracao = NewGrid(1, 4);
            CBTipoOrigem = new ComboBox { ItemsSource = new[] { "DCO", "DSO" } };
            TBDocDestino = new TextBox();
            TBSerie = new TextBox();
            TBStamp = new TextBox();
            Place(Grid_ForcarIntegracao, CBTipoOrigem, 0, 0);
            Place(Grid_ForcarIntegracao, TBDocDestino, 0, 1);
            Place(Grid_ForcarIntegracao, TBSerie, 0, 2);
            Place(Grid_ForcarIntegracao, TBStamp, 0, 3);
            Place(Grid2, Grid_ForcarIntegracao, 2, 0);

            Place(Grid_API, Grid2, 0, 0);
            Place(Grid1, Grid_API, 1, 0);
            Place(GridPrincipal, Grid1, 1, 0);

            //Sendys
            GridSendys = NewGrid(1, 1);
            TabSendys = new TabControl();

            vendas = NewGrid(2, 2);
            WebRequestVendas = new Label { Content = "WebRequest" };
            SoapVendas = new Label { Content = "Soap" };
            WebRequestVendasText = new TextBox();
            SoapVendasText = new TextBox();
            PlaceRequestFields(vendas, WebRequestVendas, SoapVendas, WebRequestVendasText, SoapVendasText);
            TabSendys.Items.Add(new TabItem { Header = "Vendas", Content = vendas });

            compras = NewGrid(2, 2);
            WebRequestCompras = new Label { Content = "WebRequest" };
            SoapCompras = new Label { Content = "Soap" };
            WebRequestComprasText = new TextBox();
            SoapComprasText = new TextBox();
            PlaceRequestFields(compras, WebRequestCompras, SoapCompras, WebRequestComprasText, SoapComprasText);
            TabSendys.Items.Add(new TabItem { Header = "Compras", Content = compras });

            inventario = NewGrid(2, 2);
            WebRequestInventario = new Label { Content = "WebRequest" };
            SoapInventario = new Label { Content = "Soap" };
            WebRequestInventarioText = new TextBox();
            SoapInventarioText = new TextBox();
            PlaceRequestFields(inventario, WebRequestInventario, SoapInventario, WebRequestInventarioText, SoapInventarioText);
            TabSendys.Items.Add(new TabItem { Header = "Inventário", Content = inventario });

            entradastock = NewGrid(2, 2);
            WebRequestEntStock = new Label { Content = "WebRequest" };
            SoapEntStock = new Label { Content = "Soap" };
            WebRequestEntradaText = new TextBox();
            SoapEntradaStockText = new TextBox();
            PlaceRequestFields(entradastock, WebRequestEntStock, SoapEntStock, WebRequestEntradaText, SoapEntradaStockText);
            TabSendys.Items.Add(new TabItem { Header = "Entrada de stock", Content = entradastock });

            transfstock = NewGrid(2, 2);
            WebRequestTransf = new Label { Content = "WebRequest" };
            SoapTransf = new Label { Content = "Soap" };
            WebRequestTransferenciaText = new TextBox();
            SoapTransferenciaText = new TextBox();
            PlaceRequestFields(transfstock, WebRequestTransf, SoapTransf, WebRequestTransferenciaText, SoapTransferenciaText);
            TabSendys.Items.Add(new TabItem { Header = "Transferência de stock", Content = transfstock });

            Diversos = NewGrid(1, 1);
            CBIntegraUnidade = new CheckBox { Content = "Integra unidade" };
            Place(Diversos, CBIntegraUnidade, 0, 0);
            TabSendys.Items.Add(new TabItem { Header = "Diversos", Content = Diversos });

            Place(GridSendys, TabSendys, 0, 0);
            Place(GridPrincipal, GridSendys, 2, 0);

            //Botões
            GridButtons = NewGrid(2, 7);
            SaveBtn = new Button { Content = "Gravar" };
            SaveBtn.Click += new RoutedEventHandler(SaveBtn_Click);
            TestERPBtn = new Button { Content = "Testar ligação" };
            TestERPBtn.Click += new RoutedEventHandler(TestERPBtn_Click);
            ExitBtn = new Button { Content = "Sair" };
            ExitBtn.Click += new RoutedEventHandler(ExitBtn_Click);
            TipoDoc = new TextBox();
            Serie = new TextBox();
            Numero = new TextBox();
            Filial = new TextBox();
            Report = new TextBox();
            Copias = new TextBox();
            ImprimirButton = new Button { Content = "Imprimir" };
            ImprimirButton.Click += new RoutedEventHandler(Imprimir_Click);
            TesteBtn = new Button { Content = "Teste" };
            TesteBtn.Click += new RoutedEventHandler(TesteBtn_Click);
            IntegraBtn = new Button { Content = "Integrar" };
            IntegraBtn.Click += new RoutedEventHandler(IntegraBtn_Click);
            Place(GridButtons, SaveBtn, 0, 0);
            Place(GridButtons, TestERPBtn, 0, 1);
            Place(GridButtons, ExitBtn, 0, 2);
            Place(GridButtons, TesteBtn, 0, 3);
            Place(GridButtons, IntegraBtn, 0, 4);
            Place(GridButtons, TipoDoc, 1, 0);
            Place(GridButtons, Serie, 1, 1);
            Place(GridButtons, Numero, 1, 2);
            Place(GridButtons, Filial, 1, 3);
            Place(GridButtons, Report, 1, 4);
            Place(GridButtons, Copias, 1, 5);
            Place(GridButtons, ImprimirButton, 1, 6);
            Place(GridPrincipal, GridButtons, 3, 0);

            Content = GridPrincipal;
        }

        /// <summary>
        /// Rows get Auto height and size to their content. Columns keep the default star width and
        /// share the space equally. A count of zero adds no definitions of that kind.
        /// </summary>
        private static Grid NewGrid(int rows, int columns)
        {
            Grid grid = new Grid();
            for (int r = 0; r < rows; r++)
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            for (int c = 0; c < columns; c++)
                grid.ColumnDefinitions.Add(new ColumnDefinition());
            return grid;
        }

        private static void Place(Grid grid, UIElement element, int row, int column)
        {
            // Row and column are attached before the element is added. Indices beyond the grid's
            // definitions are clamped by WPF to the last row or column.
            Grid.SetRow(element, row);
            Grid.SetColumn(element, column);
            grid.Children.Add(element);
        }

        private static void PlaceRequestFields(Grid grid, Label webRequestLabel, Label soapLabel, TextBox webRequestText, TextBox soapText)
        {
            // One tab layout: labels go in column 0 and text boxes in column 1, with WebRequest on
            // row 0 and Soap on row 1.
            Place(grid, webRequestLabel, 0, 0);
            Place(grid, soapLabel, 1, 0);
            Place(grid, webRequestText, 0, 1);
            Place(grid, soapText, 1, 1);
        }

    }
}
