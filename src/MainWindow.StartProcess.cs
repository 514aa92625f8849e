/*
 * Drives the window's start-up: reads positional command-line arguments into shared cAppUtils
 * fields, loads the stored configuration and copies it into the settings controls, then runs the
 * task the arguments select. A first argument starting with a slash selects a one-off operation:
 * API test, ATComunica, lot creation or update, Create_Attachements, or printing. Each is
 * dispatched on the numeric ERP code to the matching wrapper's pInitAPI, operation and pDisposeAPI
 * calls; otherwise INV or a document type leads to IntegraDocumento. Known failures set iExitCode
 * and then throw, and the outer catch passes that code, or 3 when none was set, to pEndProcess.
 * With no arguments the method only prepares the configuration view and returns, leaving the
 * window open.
 */
using KappsUtils;
using System;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Primavera9;
using Primavera10;
using Eticadata19;
using Eticadata22;
using Sage100c;
using Sage50c;
using Sendys;
using MSSDUtils;

namespace Driver_GALDERO_V40
{
    /// <summary>
    ///     Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private void pStartProcess()
        {
            // Exit code handed to pEndProcess. It stays 0 on success and is set to a specific
            // value before each throw, so the outer catch can tell a classified failure from an
            // unexpected one.
            int iExitCode = 0;
            // Receives error text from the ERP wrappers through ref parameters. It is never
            // cleared between calls, and several branches treat any non-empty value after an
            // operation as a failure.
            string sMessage = "";
            // Cleared before any logging, because every AddLog call below appends to it by
            // reference.
            sLogError = "";
            // Caps the outer layout height. The invalid-configuration paths below later shrink
            // master to 200.
            master.MaxHeight = 580;
            // Records the designed height of the window and of each panel in fields before any
            // panel is collapsed or master is resized below, so the original sizes stay available
            // to the rest of the window.
            HeightInicial = Height;
            HeightForcarIntegracao = Grid_ForcarIntegracao.Height;
            HeightMain = gridmain.Height;
            HeightAPI = Grid_API.Height;
            HeightPathAPI = GridPathAPI.Height;
            HeightBDSistema = GridBDSistema.Height;
            HeightGrid2 = Grid2.Height;
            HeightSendys = GridSendys.Height;
            try
            {
                // Index 0 is the executable path, so a count above 1 means at least one real
                // argument was passed. The array is kept in cAppUtils because later checks compare
                // its length.
                cAppUtils.myCommandLineArgs = Environment.GetCommandLineArgs();
                var sPrintTest = "";
                // sPrintTest holds the argument at index 1 and is used later as one of the ways to
                // request printing.
                if (cAppUtils.myCommandLineArgs.Count() > 1)
                    sPrintTest = cAppUtils.myCommandLineArgs[1];

                try
                {
                    // The log stamp is taken once here, so every log entry of this run shares it.
                    sLogStamp = cConversions.sysDateToStringStamp(DateTime.Now);

                    if (cAppUtils.myCommandLineArgs.Count() > 1)
                    {
                        // Maps each argument to a shared cAppUtils field by position. Index 0
                        // matches no case, indices 1 to 13 fill the fields below, and any further
                        // argument is ignored. For example, the arguments exe, INV, X give
                        // sDocTipo "INV" and sInternalStamp "X", and leave every other field
                        // unchanged.
                        var i = 0;
                        foreach (var sInput in cAppUtils.myCommandLineArgs)
                        {
                            switch (i)
                            {
                                case 1:
                                    cAppUtils.sDocTipo = sInput;
                                    break;
                                case 2:
                                    cAppUtils.sInternalStamp = sInput;
                                    break;
                                case 3:
                                    cAppUtils.sTipoDoc = sInput;
                                    break;
                                case 4:
                                    cAppUtils.sFecha = sInput;
                                    break;
                                case 5:
                                    cAppUtils.sSeccao = sInput;
                                    break;
                                case 6:
                                    cAppUtils.sTerminalID = sInput;
                                    break;
                                case 7:
                                    cAppUtils.sModulo = sInput;
                                    break;
                                case 8:
                                    cAppUtils.sUserIntegracao = sInput;
                                    break;
                                case 9:
                                    cAppUtils.sProcessIDSelecionado = sInput;
                                    break;
                                case 10:
                                    cAppUtils.sCompanyID = sInput;
                                    break;
                                case 11:
                                    cAppUtils.sTipoContagem = sInput;
                                    break;
                                case 12:
                                    // The only positional argument converted before storing; it
                                    // goes through sysStringToInt instead of being kept as text.
                                    cAppUtils.LoadNr = cConversions.sysStringToInt(sInput);
                                    break;
                                case 13:
                                    cAppUtils.ImprimeDoc = sInput;
                                    break;
                            }

                            // The counter advances on every argument, including those that match
                            // no case, so positions stay aligned with the array index.
                            i++;
                        }


                        // TerminarProcesso decides how the window appears while a command-line
                        // task runs: minimized, or restored, activated and shown.
                        if (TerminarProcesso)
                            WindowState = WindowState.Minimized;
                        else
                        {
                            WindowState = WindowState.Normal;
                            Activate();
                            Show();
                        }
                    }
                }
                catch (Exception)
                {
                    // A failure while reading arguments does not stop start-up; execution
                    // continues with code 15. Because the outer catch only replaces a zero code, a
                    // later unexpected exception in the same run still ends with 15.
                    iExitCode = 15;
                }

                // The test controls stay hidden unless the working directory matches a fixed path
                // (both sides lower-cased, so the comparison ignores case) or the first eight
                // characters of the current timestamp equal a fixed value.
                var sVisible = Visibility.Hidden;
                if (Environment.CurrentDirectory.ToLower() == @"I:\Software\Logistica v4.0\Driver\Driver_GALDERO_V40\bin\Debug".ToLower() ||
                    cStrings.sysLeft(cConversions.sysDateToStringStamp(DateTime.Now), 8) == "20230111")
                    sVisible = Visibility.Visible;

                // One visibility value is applied to the test button, the print button and the
                // print input fields together.
                TesteBtn.Visibility = sVisible;
                Report.Visibility = sVisible;
                TipoDoc.Visibility = sVisible;
                Serie.Visibility = sVisible;
                Numero.Visibility = sVisible;
                Filial.Visibility = sVisible;
                Report.Visibility = sVisible;
                Copias.Visibility = sVisible;
                ImprimirButton.Visibility = sVisible;


                //caso seja grid de configurações
                if (!GridPrincipal.RowDefinitions[1].Height.IsAuto)
                    gl1 = GridPrincipal.RowDefinitions[1].Height;
                // Row 1's previous height is saved into gl1 above only when it is not already
                // Auto, so a repeated run never overwrites the saved value with Auto. Rows 1 to 3
                // then size to their content.
                GridPrincipal.RowDefinitions[1].Height = GridLength.Auto;
                GridPrincipal.RowDefinitions[2].Height = GridLength.Auto;
                GridPrincipal.RowDefinitions[3].Height = GridLength.Auto;


                // Loads the stored configuration into cAppUtils. Its result decides below whether
                // the settings view is shown at all.
                var bValid = pConnectAndLoadConfigurations();


                // This check runs before the bValid check. When arguments were passed, a null ERP
                // value ends the process with 999 instead of opening the reduced window. With no
                // arguments, a null ERP is left to the checks below.
                if (cAppUtils.ERP == null && cAppUtils.myCommandLineArgs.Count() > 1)
                {
                    sMessage = "O código da empresa é inválido - " + cAppUtils.sCompanyID;
                    iExitCode = 999;
                    throw new Exception(sMessage);
                }

                // On invalid configuration every settings panel is collapsed, the window is
                // restored at height 200, and the method returns without calling pEndProcess. The
                // process keeps running with only the remaining content visible.
                if (bValid == false)
                {
                    Grid1.Visibility = Visibility.Collapsed;
                    gridmain.Visibility = Visibility.Collapsed;
                    Grid_Plataforma.Visibility = Visibility.Collapsed;
                    Grid_API.Visibility = Visibility.Collapsed;
                    Grid2.Visibility = Visibility.Collapsed;
                    GridPathAPI.Visibility = Visibility.Collapsed;
                    GridBDSistema.Visibility = Visibility.Collapsed;
                    Grid_ForcarIntegracao.Visibility = Visibility.Collapsed;
                    GridSendys.Visibility = Visibility.Collapsed;
                    WindowState = WindowState.Normal;
                    master.Height = 200;
                    if (Activate()) Show();
                    return;
                }

                // An empty company ID collapses the same panels as above but does not return, so
                // field loading and the argument checks below still run.
                if (cAppUtils.sCompanyID == "")
                {
                    Grid1.Visibility = Visibility.Collapsed;
                    gridmain.Visibility = Visibility.Collapsed;
                    Grid_Plataforma.Visibility = Visibility.Collapsed;
                    Grid_API.Visibility = Visibility.Collapsed;
                    Grid2.Visibility = Visibility.Collapsed;
                    GridPathAPI.Visibility = Visibility.Collapsed;
                    GridBDSistema.Visibility = Visibility.Collapsed;
                    Grid_ForcarIntegracao.Visibility = Visibility.Collapsed;
                    GridSendys.Visibility = Visibility.Collapsed;
                    master.Height = 200;
                }

                // A stored ODBC name selects the first connection type and is shown in the server
                // box. Otherwise the second type is selected and the server name is shown instead.
                if (cAppUtils.ODBC != "")
                {
                    ConnectionTypeCB.SelectedIndex = 0;
                    ServerTB.Text = cAppUtils.ODBC;
                }
                else
                {
                    ConnectionTypeCB.SelectedIndex = 1;
                    ServerTB.Text = cAppUtils.SERVIDOR;
                }

                // Every configuration value from cAppUtils is copied into its control, so the
                // settings view opens with the stored values.
                UserTB.Text = cAppUtils.UTILIZADOR_SQL;
                PassordTB.Password = cAppUtils.PASSWORD_SQL;
                DatabaseTB.Text = cAppUtils.BD;
                TBPathApi.Text = cAppUtils.PATH_API;
                // For the two ERP codes matching the Primavera9 and Primavera10 options, the
                // system box shows INSTANCIA; every other code shows BDSISTEMA.
                if (cConversions.sysStringToInt(cAppUtils.ERP) == (int)cConstants.Opcoes.Primavera10 || cConversions.sysStringToInt(cAppUtils.ERP) == (int)cConstants.Opcoes.Primavera9)
                    TBSistema.Text = cAppUtils.INSTANCIA;
                else
                    TBSistema.Text = cAppUtils.BDSISTEMA;
                UserERPTB.Text = cAppUtils.UTILIZADOR_ERP;
                PassERPTB.Password = cAppUtils.PASSWORD_ERP;
                CodigoEmpresaTB.Text = cAppUtils.CODIGO_EMPRESA;
                TBWorkstationID.Text = cAppUtils.WORKSTATIONID;
                // Only the value 2 sets the radio button; any other platform value leaves it in
                // its designed state.
                if (cAppUtils.iPlataforma == 2) RBPRIEmpresarial.IsChecked = true;
                TBCodExer.Text = cAppUtils.CODEXER;
                TBServiceUrl.Text = cAppUtils.ServiceURL;
                WebRequestVendasText.Text = cAppUtils.WebRequestVendas;
                SoapVendasText.Text = cAppUtils.SoapVendas;
                WebRequestComprasText.Text = cAppUtils.WebRequestCompras;
                SoapComprasText.Text = cAppUtils.SoapCompras;
                WebRequestInventarioText.Text = cAppUtils.WebRequestInventario;
                SoapInventarioText.Text = cAppUtils.SoapInventario;
                WebRequestEntradaText.Text = cAppUtils.WebRequestEntradaStock;
                SoapEntradaStockText.Text = cAppUtils.SoapEntradaStock;
                WebRequestTransferenciaText.Text = cAppUtils.WebRequestTransferenciaStock;
                SoapTransferenciaText.Text = cAppUtils.SoapTransferenciaStock;
                CBIntegraUnidade.IsChecked = cAppUtils.SendysIntegraUnidade;

                // tblNUM is reset to 0 before any task runs.
                cAppUtils.tblNUM = 0;


                // Rejects a partial argument list. A document type other than INV or empty, with a
                // total of 3 to 10 arguments (executable included), throws. For example, 5
                // arguments fail, while 2 or 11 pass. Because iExitCode is 0 here, the outer catch
                // turns this into exit 3 and logs it as a general error.
                if (cAppUtils.sDocTipo != "INV" && cAppUtils.sDocTipo != "" && (cAppUtils.myCommandLineArgs.Count() > 2 && cAppUtils.myCommandLineArgs.Count() < 11))
                {
                    sMessage = "Parâmetros insuficientes, verificar se está definida a série de integração nos parâmetros ERP ";
                    iExitCode = 0;
                    throw new Exception(sMessage);
                }


                // Connection test for the configured ERP code: initialises and disposes the
                // matching API and logs success. An initialisation failure sets 12 (codes 2, 3, 5
                // and 6) or 14 (codes 8 and 9), logs, and throws so the outer catch ends with that
                // code.
                if (cAppUtils.sDocTipo == "/APITESTE")
                {
                    // Both resolvers are registered before the first wrapper call, so an assembly
                    // that fails to load by normal probing during that call is offered to these
                    // handlers.
                    var currentDomain = AppDomain.CurrentDomain;
                    currentDomain.AssemblyResolve += currentDomain_AssemblyResolve;
                    currentDomain.AssemblyResolve += CurrentDomain_AssemblyResolvePRI;

                    // int.Parse throws on a null or non-numeric ERP value, which reaches the outer
                    // catch as exit 3. An ERP code with no case here runs nothing, and execution
                    // goes on to the next checks.
                    switch (int.Parse(cAppUtils.ERP))
                    {
                        case 2:
                            cAppUtils.AddLog("A inicializar a API", "", cConst.ERPPRI10, ref sLogError);
                            // The Primavera9 wrapper takes only the message reference here. The
                            // code 8 and 9 wrappers are instead passed the server, system
                            // database, SQL and ERP credentials and the company code read from
                            // configuration.
                            if (Primavera9.Primavera9.pInitAPI(ref sMessage))
                            {
                                Primavera9.Primavera9.pDisposeAPI();
                                cAppUtils.AddLog("Teste ligação à API", "Ligação à API efetuada com sucesso!",
                                    cConst.APITEST, ref sLogError);
                            }
                            else
                            {
                                iExitCode = 12;
                                cAppUtils.AddLog("Erro a Inicializar a API", sMessage, cConst.ERPPRI10, ref sLogError, true, true);
                                throw new Exception(sMessage);
                            }

                            // Reached only after a successful test, since a failure throws first.
                            // iExitCode still holds any earlier value, normally 0.
                            pEndProcess(iExitCode);
                            break;
                        case 6:
                            cAppUtils.AddLog("A inicializar a API", "", cConst.ERPPRI10PRIMAVERA, ref sLogError);
                            if (Primavera10.Primavera10.pInitAPI(ref sMessage))
                            {
                                Primavera10.Primavera10.pDisposeAPI();
                                cAppUtils.AddLog("Teste ligação à API", "Ligação à API efetuada com sucesso!",
                                    cConst.APITEST, ref sLogError);
                            }
                            else
                            {
                                iExitCode = 12;
                                cAppUtils.AddLog("Erro a Inicializar a API", sMessage, cConst.ERPPRI10PRIMAVERA, ref sLogError, true, true);
                                throw new Exception(sMessage);
                            }

                            pEndProcess(iExitCode);
                            break;
                        case 8:
                            cAppUtils.AddLog("A Inicializar a API", "", cConst.ERPET19, ref sLogError);
                            if (Eticadata19.Eticadata19.pInitAPI(cAppUtils.SERVIDOR, cAppUtils.BDSISTEMA,
                                    cAppUtils.UTILIZADOR_SQL, cAppUtils.PASSWORD_SQL, cAppUtils.UTILIZADOR_ERP,
                                    cAppUtils.PASSWORD_ERP, cAppUtils.CODIGO_EMPRESA, ref sMessage))
                            {
                                Eticadata19.Eticadata19.pDisposeAPI();
                                cAppUtils.AddLog("Teste ligação à API", "Ligação à API efetuada com sucesso!",
                                    cConst.APITEST, ref sLogError);
                            }
                            else
                            {
                                iExitCode = 14;
                                cAppUtils.AddLog("Erro a Inicializar a API", sMessage, cConst.ERPET19, ref sLogError, true, true);
                                throw new Exception(sMessage);
                            }

                            pEndProcess(iExitCode);
                            break;
                        case 9:
                            // Only the first comma-separated item of sSeccao is kept before the
                            // API starts; case 8 of this test leaves sSeccao unchanged.
                            cAppUtils.sSeccao = cStrings.sysExtractString(cAppUtils.sSeccao, 1, ",");
                            cAppUtils.AddLog("A Inicializar a API", "", cConst.ERPET2223, ref sLogError);
                            if (Eticadata22.Eticadata22.pInitAPI(cAppUtils.SERVIDOR, cAppUtils.BDSISTEMA,
                                    cAppUtils.UTILIZADOR_SQL, cAppUtils.PASSWORD_SQL, cAppUtils.UTILIZADOR_ERP,
                                    cAppUtils.PASSWORD_ERP, cAppUtils.CODIGO_EMPRESA, ref sMessage))
                            {
                                Eticadata22.Eticadata22.pDisposeAPI();
                                cAppUtils.AddLog("Teste ligação à API", "Ligação à API efetuada com sucesso!",
                                    cConst.APITEST, ref sLogError);
                            }
                            else
                            {
                                iExitCode = 14;
                                cAppUtils.AddLog("Erro a Inicializar a API", sMessage, cConst.ERPET2223, ref sLogError, true, true);
                                throw new Exception(sMessage);
                            }

                            pEndProcess(iExitCode);
                            break;
                        case 3:
                            iExitCode = 0;
                            cAppUtils.AddLog("A Inicializar a API", "", cConst.ERPSAGE100C, ref sLogError);
                            if (Sage100c.Sage100c.pInitAPI(ref sMessage))
                            {
                                Sage100c.Sage100c.pDisposeAPI();
                                cAppUtils.AddLog("Teste ligação à API", "Ligação à API efetuada com sucesso!",
                                    cConst.APITEST, ref sLogError);
                            }
                            else
                            {
                                iExitCode = 12;
                                cAppUtils.AddLog("Erro a Inicializar a API", sMessage, cConst.ERPSAGE100C, ref sLogError, true, true);
                                throw new Exception(sMessage);
                            }

                            pEndProcess(iExitCode);
                            break;
                        case 5:
                            iExitCode = 0;
                            // This case passes the literal 7 as the log category, where the other
                            // cases use named cConst values.
                            cAppUtils.AddLog("A Inicializar a API", "", 7, ref sLogError);
                            if (Sage50c.Sage50c.pInitAPI(ref sMessage))
                            {
                                Sage50c.Sage50c.pDisposeAPI();
                                cAppUtils.AddLog("Teste ligação à API", "Ligação à API efetuada com sucesso!",
                                    cConst.APITEST, ref sLogError);
                            }
                            else
                            {
                                iExitCode = 12;
                                cAppUtils.AddLog("Erro a Inicializar a API", sMessage, 7, ref sLogError, true, true);
                                throw new Exception(sMessage);
                            }

                            pEndProcess(iExitCode);
                            break;
                    }
                }

                // ATComunica request: sInternalStamp, with single quotes removed, carries six
                // '*'-separated fields passed in order to ATComunica. For example "a*b*c*d*e*f"
                // gives sopcod "a" through skey "f".
                if (cAppUtils.sDocTipo == "/ATCOMUNICA")
                {
                    var sDados = cAppUtils.sInternalStamp.Replace("'", "");
                    var sopcod = cStrings.sysExtractString(sDados, 1, "*");
                    var sopvar = cStrings.sysExtractString(sDados, 2, "*");
                    var sentdoc = cStrings.sysExtractString(sDados, 3, "*");
                    var sterm = cStrings.sysExtractString(sDados, 4, "*");
                    var swstamp = cStrings.sysExtractString(sDados, 5, "*");
                    var skey = cStrings.sysExtractString(sDados, 6, "*");

                    var currentDomain = AppDomain.CurrentDomain;
                    currentDomain.AssemblyResolve += currentDomain_AssemblyResolve;
                    currentDomain.AssemblyResolve += CurrentDomain_AssemblyResolvePRI;

                    // Only ERP code 2 is handled. For any other code nothing is called, and the
                    // message check after the switch settles the exit code.
                    switch (int.Parse(cAppUtils.ERP))
                    {
                        //PRIMAVERA ATÉ 10.0
                        case 2:
                            cAppUtils.AddLog("A inicializar a API", "", cConst.ERPPRI10, ref sLogError);

                            if (Primavera9.Primavera9.pInitAPI(ref sMessage))
                            {
                                var bAT =
                                    Primavera9.Primavera9.ATComunica(sopcod, sopvar, sentdoc, sterm, swstamp, skey,
                                        ref sMessage);
                                // A false return marks a failed call: exit 2, logged with the
                                // wrapper's message, then thrown.
                                if (bAT == false)
                                {
                                    iExitCode = 2;
                                    cAppUtils.AddLog("Erro a comunicar à AT", sMessage, cConst.ERPPRI10, ref sLogError,
                                        true, true);
                                    throw new Exception(sMessage);
                                }

                                cAppUtils.AddLog("Documento comunicado com sucesso", "", cConst.ERPPRI10,
                                    ref sLogError);
                                // The API is disposed only on success; the failure paths throw
                                // before reaching this line.
                                Primavera9.Primavera9.pDisposeAPI();
                            }
                            else
                            {
                                iExitCode = 12;
                                cAppUtils.AddLog("Erro a Inicializar a API", sMessage, cConst.ERPPRI10, ref sLogError,
                                    true, true);
                                throw new Exception(sMessage);
                            }

                            pEndProcess(iExitCode);
                            break;
                            //FIM PRIMAVERA ATÉ 10.0
                    }

                    // Any remaining message marks the run with exit 1. An unhandled ERP code with
                    // no message ends with the current code, normally 0.
                    if (sMessage != "") iExitCode = 1;
                    pEndProcess(iExitCode);
                }

                if (cAppUtils.sDocTipo == "/CREATELOTE")
                {
                    // The payload is split on the control character with code 7 into article, lot,
                    // expiry date and production date. Fewer than four parts makes the indexing
                    // throw, which the outer catch reports as exit 3.
                    var sBuffer = cAppUtils.sInternalStamp.Split(Convert.ToChar(7));
                    var sARTIGO = sBuffer[0];
                    var sLOTE = sBuffer[1];
                    var sDATA_VALIDADE = sBuffer[2];
                    var sDATA_PRODUCAO = sBuffer[3];

                    var currentDomain = AppDomain.CurrentDomain;
                    currentDomain.AssemblyResolve += currentDomain_AssemblyResolve;
                    currentDomain.AssemblyResolve += CurrentDomain_AssemblyResolvePRI;

                    // Codes 2 and 6 call CriarLote, which reports errors through the ref message.
                    // Codes 8 and 9 call CriarLoteSeNaoExistir, whose return value replaces
                    // sMessage. In all four cases a non-empty message after the call means failure
                    // with exit 2.
                    switch (int.Parse(cAppUtils.ERP))
                    {
                        //PRIMAVERA ATÉ 10.0
                        case 2:
                            cAppUtils.AddLog("A inicializar a API", "", cConst.ERPPRI10, ref sLogError);

                            if (Primavera9.Primavera9.pInitAPI(ref sMessage))
                            {
                                cAppUtils.AddLog("A criar o lote",
                                    "Artigo: " + sARTIGO + " Lote: " + sLOTE + " Data de Validade: " + sDATA_VALIDADE +
                                    " Data de Produção: " + sDATA_PRODUCAO, cConst.ERPPRI10, ref sLogError);
                                Primavera9.Primavera9.CriarLote(sARTIGO, sLOTE, sDATA_VALIDADE, sDATA_PRODUCAO,
                                    ref sMessage);
                                // sMessage is not cleared after pInitAPI, so any text it left
                                // there is also treated as a lot failure.
                                if (sMessage != "")
                                {
                                    iExitCode = 2;
                                    cAppUtils.AddLog("Erro a criar o lote", sMessage, cConst.ERPPRI10, ref sLogError,
                                        true, true);
                                    throw new Exception(sMessage);
                                }

                                cAppUtils.AddLog("Lote foi criado com sucesso", "", cConst.ERPPRI10, ref sLogError);
                                Primavera9.Primavera9.pDisposeAPI();
                            }
                            else
                            {
                                iExitCode = 12;
                                cAppUtils.AddLog("Erro a Inicializar a API", sMessage, cConst.ERPPRI10, ref sLogError,
                                    true, true);
                                throw new Exception(sMessage);
                            }

                            pEndProcess(iExitCode);
                            break;
                        //FIM PRIMAVERA ATÉ 10.0

                        //PRIMAVERA A PARTIR DE 10.0
                        case 6:
                            cAppUtils.AddLog("A inicializar a API", "", cConst.ERPPRI10PRIMAVERA, ref sLogError);
                            if (Primavera10.Primavera10.pInitAPI(ref sMessage))
                            {
                                cAppUtils.AddLog("A criar o lote",
                                    "Artigo: " + sARTIGO + " Lote: " + sLOTE + " Data de Validade: " + sDATA_VALIDADE +
                                    " Data de Produção: " + sDATA_PRODUCAO, cConst.ERPPRI10PRIMAVERA, ref sLogError);
                                Primavera10.Primavera10.CriarLote(sARTIGO, sLOTE, sDATA_VALIDADE, sDATA_PRODUCAO,
                                    ref sMessage);
                                if (sMessage != "")
                                {
                                    iExitCode = 2;
                                    cAppUtils.AddLog("Erro a criar o lote", sMessage, cConst.ERPPRI10PRIMAVERA,
                                        ref sLogError, true, true);
                                    throw new Exception(sMessage);
                                }

                                cAppUtils.AddLog("Lote foi criado com sucesso", "", cConst.ERPPRI10PRIMAVERA,
                                    ref sLogError);
                                Primavera10.Primavera10.pDisposeAPI();
                            }
                            else
                            {
                                iExitCode = 12;
                                cAppUtils.AddLog("Erro a Inicializar a API", sMessage, cConst.ERPPRI10PRIMAVERA,
                                    ref sLogError, true, true);
                                throw new Exception(sMessage);
                            }

                            pEndProcess(iExitCode);
                            break;
                        //FIM PRIMAVERA A PARTIR DE 10.0

                        //ETICA
                        case 8:
                            // The section is cut to its first comma-separated item before the
                            // Eticadata19 API is initialised.
                            cAppUtils.sSeccao = cStrings.sysExtractString(cAppUtils.sSeccao, 1, ",");
                            cAppUtils.AddLog("A Inicializar a API", "", cConst.ERPET19, ref sLogError);
                            if (Eticadata19.Eticadata19.pInitAPI(cAppUtils.SERVIDOR, cAppUtils.BDSISTEMA,
                                    cAppUtils.UTILIZADOR_SQL, cAppUtils.PASSWORD_SQL, cAppUtils.UTILIZADOR_ERP,
                                    cAppUtils.PASSWORD_ERP, cAppUtils.CODIGO_EMPRESA, ref sMessage))
                            {
                                cAppUtils.AddLog("A criar o lote",
                                    "Artigo: " + sARTIGO + " Lote: " + sLOTE + " Data de Validade: " + sDATA_VALIDADE +
                                    " Data de Produção: " + sDATA_PRODUCAO, cConst.ERPPRI10PRIMAVERA, ref sLogError);
                                // Assigning the return value discards any text pInitAPI left in
                                // sMessage, so only the lot call's result is checked.
                                sMessage = Eticadata19.Eticadata19.CriarLoteSeNaoExistir(sARTIGO, sLOTE, sDATA_VALIDADE,
                                    sDATA_PRODUCAO);
                                if (sMessage != "")
                                {
                                    iExitCode = 2;
                                    cAppUtils.AddLog("Erro a criar o lote", sMessage, cConst.ERPET19, ref sLogError,
                                        true, true);
                                    throw new Exception(sMessage);
                                }

                                cAppUtils.AddLog("Lote foi criado com sucesso", "", cConst.ERPET19, ref sLogError);
                                Eticadata19.Eticadata19.pDisposeAPI();
                            }
                            else
                            {
                                iExitCode = 14;
                                cAppUtils.AddLog("Erro a Inicializar a API", sMessage, cConst.ERPET19, ref sLogError,
                                    true, true);
                                throw new Exception(sMessage);
                            }

                            pEndProcess(iExitCode);
                            break;
                        //FIM ETICA
                        case 9:
                            cAppUtils.sSeccao = cStrings.sysExtractString(cAppUtils.sSeccao, 1, ",");
                            cAppUtils.AddLog("A Inicializar a API", "", cConst.ERPET2223, ref sLogError);
                            if (Eticadata22.Eticadata22.pInitAPI(cAppUtils.SERVIDOR, cAppUtils.BDSISTEMA,
                                    cAppUtils.UTILIZADOR_SQL, cAppUtils.PASSWORD_SQL, cAppUtils.UTILIZADOR_ERP,
                                    cAppUtils.PASSWORD_ERP, cAppUtils.CODIGO_EMPRESA, ref sMessage))
                            {
                                cAppUtils.AddLog("A criar o lote",
                                    "Artigo: " + sARTIGO + " Lote: " + sLOTE + " Data de Validade: " + sDATA_VALIDADE +
                                    " Data de Produção: " + sDATA_PRODUCAO, cConst.ERPPRI10PRIMAVERA, ref sLogError);
                                sMessage = Eticadata22.Eticadata22.CriarLoteSeNaoExistir(sARTIGO, sLOTE, sDATA_VALIDADE,
                                    sDATA_PRODUCAO);
                                if (sMessage != "")
                                {
                                    iExitCode = 2;
                                    cAppUtils.AddLog("Erro a criar o lote", sMessage, cConst.ERPET2223, ref sLogError,
                                        true, true);
                                    throw new Exception(sMessage);
                                }

                                cAppUtils.AddLog("Lote foi criado com sucesso", "", cConst.ERPET2223, ref sLogError);
                                Eticadata22.Eticadata22.pDisposeAPI();
                            }
                            else
                            {
                                iExitCode = 14;
                                cAppUtils.AddLog("Erro a Inicializar a API", sMessage, cConst.ERPET2223, ref sLogError,
                                    true, true);
                                throw new Exception(sMessage);
                            }

                            pEndProcess(iExitCode);
                            break;
                    }

                    if (sMessage != "") iExitCode = 1;
                    pEndProcess(iExitCode);
                }

                // Print request, recognised when /IMPDOC appears in the argument at index 13 or in
                // the argument at index 1, read through either sDocTipo or sPrintTest.
                if (cAppUtils.ImprimeDoc == "/IMPDOC" || cAppUtils.sDocTipo == "/IMPDOC" ||
                    sPrintTest == "/IMPDOC")
                {
                    // Arms tClock1 to raise tClock1_Tick every two minutes (a TimeSpan of 0 days,
                    // 0 hours, 2 minutes and 0 seconds). The handler is added each time this block
                    // runs.
                    tClock1.Tick += tClock1_Tick;
                    tClock1.Interval = new TimeSpan(0, 0, 2, 0);
                    tClock1.IsEnabled = true;

                    var currentDomain = AppDomain.CurrentDomain;
                    currentDomain.AssemblyResolve += currentDomain_AssemblyResolve;
                    currentDomain.AssemblyResolve += CurrentDomain_AssemblyResolvePRI;

                    // These cases end with break rather than pEndProcess, so the exit code is
                    // settled after the switch. Codes 2 and 6 print through Imprime. Codes 8 and 9
                    // initialise the API first and call PrintReport_Diferido.
                    switch (int.Parse(cAppUtils.ERP))
                    {
                        //PRIMAVERA ATÉ 10.0
                        case 2:
                            // Each print case parses its own copy of the quote-stripped payload,
                            // because the field layout depends on the ERP code.
                            var sDados = cAppUtils.sInternalStamp.Replace("'", "");
                            var TIPODOCV = cStrings.sysExtractString(sDados, 1, "*");
                            var SERIE = cStrings.sysExtractString(sDados, 2, "*");
                            // The number field goes through sysStringToInt, and the copies field
                            // is narrowed to short for Imprime. For example "FA*A*12*0*2*R" yields
                            // type FA, series A, number 12, branch 0, two copies and report R.
                            var NDOC = cConversions.sysStringToInt(cStrings.sysExtractString(sDados, 3, "*"));
                            var FILIAL = cStrings.sysExtractString(sDados, 4, "*");
                            var COPIAS = (short)cConversions.sysStringToInt(cStrings.sysExtractString(sDados, 5, "*"));
                            var REPORT = cStrings.sysExtractString(sDados, 6, "*");
                            // Imprime reports problems only through sMessage. This case does not
                            // throw, so the check after the switch turns a message into exit 1.
                            Primavera9.Primavera9.Imprime(TIPODOCV, SERIE, NDOC, FILIAL, COPIAS, REPORT, ref sMessage);
                            break;
                            //FIM PRIMAVERA ATÉ 10.0

                        //PRIMAVERA A PARTIR DE 10.0
                        case 6:
                            var sDados1 = cAppUtils.sInternalStamp.Replace("'", "");
                            var TIPODOCV1 = cStrings.sysExtractString(sDados1, 1, "*");
                            var SERIE1 = cStrings.sysExtractString(sDados1, 2, "*");
                            var NDOC1 = cConversions.sysStringToInt(cStrings.sysExtractString(sDados1, 3, "*"));
                            var FILIAL1 = cStrings.sysExtractString(sDados1, 4, "*");
                            var COPIAS1 = (short)cConversions.sysStringToInt(cStrings.sysExtractString(sDados1, 5, "*"));
                            var REPORT1 = cStrings.sysExtractString(sDados1, 6, "*");
                            Primavera10.Primavera10.Imprime(TIPODOCV1, SERIE1, NDOC1, FILIAL1, COPIAS1, REPORT1,
                                ref sMessage);
                            break;
                        //FIM PRIMAVERA A PARTIR DE 10.0

                        //ETICA
                        case 8:
                            // For codes 8 and 9 the '*' fields are, in order: type, e-mail
                            // address, subject, message text and document number.
                            var sDados2 = cAppUtils.sInternalStamp.Replace("'", "");
                            var TIPODOCV2 = cStrings.sysExtractString(sDados2, 1, "*");
                            var EMAIL2 = cStrings.sysExtractString(sDados2, 2, "*");
                            var subject = cStrings.sysExtractString(sDados2, 3, "*");
                            var msg = cStrings.sysExtractString(sDados2, 4, "*");
                            var NDOC2 = cConversions.sysStringToInt(cStrings.sysExtractString(sDados2, 5, "*"));
                            cAppUtils.AddLog("A Inicializar a API", "", cConst.ERPET19, ref sLogError);
                            if (Eticadata19.Eticadata19.pInitAPI(cAppUtils.SERVIDOR, cAppUtils.BDSISTEMA,
                                    cAppUtils.UTILIZADOR_SQL, cAppUtils.PASSWORD_SQL, cAppUtils.UTILIZADOR_ERP,
                                    cAppUtils.PASSWORD_ERP, cAppUtils.CODIGO_EMPRESA, ref sMessage))
                            {
                                cAppUtils.AddLog("Debug", "Imprimir Início", cConst.ERPET19, ref sLogError);
                                // PrintReport_Diferido is not given sMessage, so the check below
                                // sees only text left by pInitAPI.
                                Eticadata19.Eticadata19.PrintReport_Diferido(TIPODOCV2, subject, EMAIL2, msg, NDOC2);
                                if (sMessage != "")
                                {
                                    iExitCode = 2;
                                    cAppUtils.AddLog("Erro a imprimir", sMessage, cConst.ERPET19, ref sLogError,
                                        true, true);
                                    throw new Exception(sMessage);
                                }

                                cAppUtils.AddLog("Debug", "Imprimir Fim", cConst.ERPET19, ref sLogError);
                                Eticadata19.Eticadata19.pDisposeAPI();
                            }
                            else
                            {
                                iExitCode = 14;
                                cAppUtils.AddLog("Erro a Inicializar a API", sMessage, cConst.ERPET19, ref sLogError,
                                    true, true);
                                throw new Exception(sMessage);
                            }

                            break;
                        //FIM ETICA


                        case 9:
                            var sDados3 = cAppUtils.sInternalStamp.Replace("'", "");
                            var TIPODOCV3 = cStrings.sysExtractString(sDados3, 1, "*");
                            var EMAIL3 = cStrings.sysExtractString(sDados3, 2, "*");
                            var subject1 = cStrings.sysExtractString(sDados3, 3, "*");
                            var msg1 = cStrings.sysExtractString(sDados3, 4, "*");
                            var NDOC3 = cConversions.sysStringToInt(cStrings.sysExtractString(sDados3, 5, "*"));
                            // This case logs the initialisation step under the "Debug" label,
                            // unlike the other branches.
                            cAppUtils.AddLog("Debug", "A Inicializar a API", cConst.ERPET2223, ref sLogError);
                            if (Eticadata22.Eticadata22.pInitAPI(cAppUtils.SERVIDOR, cAppUtils.BDSISTEMA,
                                    cAppUtils.UTILIZADOR_SQL, cAppUtils.PASSWORD_SQL, cAppUtils.UTILIZADOR_ERP,
                                    cAppUtils.PASSWORD_ERP, cAppUtils.CODIGO_EMPRESA, ref sMessage))
                            {
                                cAppUtils.AddLog("Debug", "Imprimir Início", cConst.ERPET2223, ref sLogError);
                                Eticadata22.Eticadata22.PrintReport_Diferido(TIPODOCV3, subject1, EMAIL3, msg1, NDOC3);
                                if (sMessage != "")
                                {
                                    iExitCode = 2;
                                    cAppUtils.AddLog("Erro a imprimir", sMessage, cConst.ERPET2223, ref sLogError, true, true);
                                    throw new Exception(sMessage);
                                }

                                cAppUtils.AddLog("Debug", "Imprimir Fim", cConst.ERPET2223, ref sLogError);
                                Eticadata22.Eticadata22.pDisposeAPI();
                            }
                            else
                            {
                                iExitCode = 14;
                                cAppUtils.AddLog("Erro a Inicializar a API", sMessage, cConst.ERPET2223, ref sLogError,
                                    true, true);
                                throw new Exception(sMessage);
                            }

                            break;
                    }

                    // Ends every print request: exit 1 when any message remains, otherwise the
                    // current code.
                    if (sMessage != "") iExitCode = 1;
                    pEndProcess(iExitCode);
                }

                // Lot-line update, handled only for ERP code 6. The payload with quotes removed
                // goes whole to AtualizaLinhasLote, and any returned message ends the run with
                // exit 1.
                if (cAppUtils.sDocTipo == "/UPDATELOTE")
                {
                    var currentDomain = AppDomain.CurrentDomain;
                    currentDomain.AssemblyResolve += currentDomain_AssemblyResolve;
                    currentDomain.AssemblyResolve += CurrentDomain_AssemblyResolvePRI;

                    switch (int.Parse(cAppUtils.ERP))
                    {
                        //PRIMAVERA A PARTIR DE 10.0
                        case 6:
                            var stampToArr = cAppUtils.sInternalStamp.Replace("'", "");
                            Primavera10.Primavera10.AtualizaLinhasLote(stampToArr, ref sMessage);
                            break;
                            //FIM PRIMAVERA A PARTIR DE 10.0
                    }

                    if (sMessage != "") iExitCode = 1;
                    pEndProcess(iExitCode);
                }
                
                if (cAppUtils.sDocTipo == "/CREATEANEXOS")
                {
                    // The raw sInternalStamp, without quote stripping, is the identifier passed to
                    // Create_Attachements for ERP codes 8 and 9. Other codes skip straight to the
                    // message check after the switch.
                    var s_IDProduto = cAppUtils.sInternalStamp;
                    var currentDomain = AppDomain.CurrentDomain;
                    currentDomain.AssemblyResolve += currentDomain_AssemblyResolve;
                    currentDomain.AssemblyResolve += CurrentDomain_AssemblyResolvePRI;

                    switch (int.Parse(cAppUtils.ERP))
                    {
                        //ETICA
                        case 8:
                            // Only code 8 trims sSeccao to its first comma-separated item here;
                            // code 9 uses it as passed.
                            cAppUtils.sSeccao = cStrings.sysExtractString(cAppUtils.sSeccao, 1, ",");
                            cAppUtils.AddLog("A Inicializar a API", "", cConst.ERPET19, ref sLogError);

                            if (Eticadata19.Eticadata19.pInitAPI(cAppUtils.SERVIDOR, cAppUtils.BDSISTEMA,
                                    cAppUtils.UTILIZADOR_SQL, cAppUtils.PASSWORD_SQL, cAppUtils.UTILIZADOR_ERP,
                                    cAppUtils.PASSWORD_ERP, cAppUtils.CODIGO_EMPRESA, ref sMessage))
                            {
                                cAppUtils.AddLog("A criar o anexo ", "", cConst.ERPPRI10PRIMAVERA, ref sLogError);
                                Eticadata19.Eticadata19.Create_Attachements(s_IDProduto, ref sMessage);

                                // A non-empty message after Create_Attachements, including any
                                // text pInitAPI left, is treated as failure with exit 2.
                                if (sMessage != "")
                                {
                                    iExitCode = 2;
                                    cAppUtils.AddLog("Erro a associar os Anexos", sMessage, cConst.ERPET19,
                                        ref sLogError, true, true);
                                    throw new Exception(sMessage);
                                }

                                cAppUtils.AddLog("Anexos associados com sucesso", "", cConst.ERPET19, ref sLogError);
                                Eticadata19.Eticadata19.pDisposeAPI();
                            }
                            else
                            {
                                iExitCode = 14;
                                cAppUtils.AddLog("Erro a Inicializar a API", sMessage, cConst.ERPET19, ref sLogError,
                                    true, true);
                                throw new Exception(sMessage);
                            }

                            pEndProcess(iExitCode);
                            break;
                        //FIM ETICA
                        case 9:
                            cAppUtils.AddLog("A Inicializar a API", "", cConst.ERPET2223, ref sLogError);

                            if (Eticadata22.Eticadata22.pInitAPI(cAppUtils.SERVIDOR, cAppUtils.BDSISTEMA,
                                    cAppUtils.UTILIZADOR_SQL, cAppUtils.PASSWORD_SQL, cAppUtils.UTILIZADOR_ERP,
                                    cAppUtils.PASSWORD_ERP, cAppUtils.CODIGO_EMPRESA, ref sMessage))
                            {
                                cAppUtils.AddLog("A criar o anexo", "", cConst.ERPPRI10PRIMAVERA, ref sLogError);
                                Eticadata22.Eticadata22.Create_Attachements(s_IDProduto, ref sMessage);
                                if (sMessage != "")
                                {
                                    iExitCode = 2;
                                    cAppUtils.AddLog("Erro a criar o anexo", sMessage, cConst.ERPET2223, ref sLogError,
                                        true, true);
                                    throw new Exception(sMessage);
                                }

                                cAppUtils.AddLog("Anexo foi criado com sucesso", "", cConst.ERPET2223, ref sLogError);
                                Eticadata22.Eticadata22.pDisposeAPI();
                            }
                            else
                            {
                                iExitCode = 14;
                                cAppUtils.AddLog("Erro a Inicializar a API", sMessage, cConst.ERPET2223, ref sLogError,
                                    true, true);
                                throw new Exception(sMessage);
                            }

                            pEndProcess(iExitCode);
                            break;
                    }

                    if (sMessage != "") iExitCode = 1;
                    pEndProcess(iExitCode);
                }
                

                // Document integration runs when the first argument is INV or a non-empty document
                // type was given at index 3. IntegraDocumento also receives TerminarProcesso.
                if (cAppUtils.sDocTipo == "INV" || (cAppUtils.sTipoDoc != null && cAppUtils.sTipoDoc != ""))
                {
                    // sMessage is passed by reference and is not checked here; the method returns
                    // right after.
                    IntegraDocumento(ref sMessage, TerminarProcesso);
                }
                // With no recognised task the method returns and the window stays open. This is
                // the path taken when the program starts without arguments, leaving the
                // configuration fields loaded above in view.
                return;
            }
            catch (Exception ex)
            {
                // A zero code means no branch classified the failure, so it becomes 3 and the
                // exception message is logged as a general error. A code set before the throw is
                // kept as it is.
                if (iExitCode == 0)
                {
                    iExitCode = 3;
                    cAppUtils.AddLog("Erro Geral", ex.Message, cConst.MAIN_METHOD, ref sLogError, false, true);
                }

                // pEndProcess receives the final code on every caught failure.
                pEndProcess(iExitCode);
            }
        }
    }
}
