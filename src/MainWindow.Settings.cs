/*
 * Loads, shows, edits and saves the driver's connection settings, all kept in static fields of
 * KappsUtils.cAppUtils, and decides which ERP-specific controls the settings window shows. At
 * startup pConnectAndLoadConfigurations reads the ini file, fills the general-database boxes and
 * connects to that database with the general values. It then either offers the company list or
 * calls ERP_Settings_Get, which overwrites the working connection fields with the chosen company's
 * CompaniesProperties rows before a second connect. Saving runs the other way:
 * ActualizarVariaveisGlobais copies the controls into the same static fields, then pSaveIni writes
 * them and pLoadIni reloads them. The two SelectionChanged handlers only toggle visibility, labels
 * and window height, pEndProcess disconnects and exits, and the AssemblyResolve handler loads
 * Eticadata assemblies from PATH_API.
 */
using System;
using System.IO;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.Common;
using NetOdbc = System.Data.Odbc;

using MSSDUtils;

using System.Security.Cryptography;
using System.Windows.Forms;
using System.Reflection;
using System.Xml.Serialization;


namespace Driver_GALDERO_V40
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {

        /// <summary>
        /// Returns true when the general database is reachable and either the company combo was
        /// filled or the chosen company's settings were applied and the ERP connection was made.
        /// Any exception inside is logged and turned into false, so callers never see one. pLoadIni
        /// must run first because every later step reads the fields it fills.
        /// </summary>
        private bool pConnectAndLoadConfigurations()
        {
            try
            {
                string sErro = "";

                // Fills the cAppUtils static fields from the ini file; the boxes below and both
                // connection attempts depend on these values.
                KappsUtils.cAppUtils.pLoadIni();

                ServerTB_G.Text = KappsUtils.cAppUtils.SERVIDOR_G;
                DatabaseTB_G.Text = KappsUtils.cAppUtils.BD_G;
                UserTB_G.Text = KappsUtils.cAppUtils.UTILIZADOR_SQL_G;
                PassordTB_G.Password = KappsUtils.cAppUtils.PASSWORD_SQL_G;

                // The detailed-debug checkbox mirrors bFazTempos; ActualizarVariaveisGlobais
                // writes the checkbox back into the same field on save.
                DebugDetalhado.IsChecked = KappsUtils.cAppUtils.bFazTempos;

                // The working connection fields start as copies of the general (_G) values, so the
                // first ERP_Connect targets the general database that holds the Companies and
                // CompaniesProperties tables. ERP_Settings_Get later replaces them with the
                // company's own ERP values.
                KappsUtils.cAppUtils.SERVIDOR = KappsUtils.cAppUtils.SERVIDOR_G;
                KappsUtils.cAppUtils.PORT = KappsUtils.cAppUtils.PORT_G;
                KappsUtils.cAppUtils.BD = KappsUtils.cAppUtils.BD_G;
                KappsUtils.cAppUtils.UTILIZADOR_SQL = KappsUtils.cAppUtils.UTILIZADOR_SQL_G;
                KappsUtils.cAppUtils.PASSWORD_SQL = KappsUtils.cAppUtils.PASSWORD_SQL_G;



                // First connection, to the general database; a failure is thrown, caught below,
                // logged and reported to the caller as false.
                if (!KappsUtils.cDatabase.ERP_Connect(ref sErro))
                    throw new Exception("Erro a ligar à base de dados Geral - " + KappsUtils.cAppUtils.BD);

                // No company chosen yet: the combo is filled from Companies and the method returns
                // true without loading company settings. With exactly one company it is selected
                // and Change_Company is called straight away; with two or more, SelectedIndex -1
                // leaves the choice to the user.
                if (KappsUtils.cAppUtils.sCompanyID == "" || KappsUtils.cAppUtils.sCompanyID == null)
                {
                    // A null ID becomes "", so later comparisons against "" treat a missing
                    // company the same way as an empty one.
                    KappsUtils.cAppUtils.sCompanyID = "";

                    string sSql = "SELECT CompanyID, CompanyName FROM Companies ";
                    DataTable dtCompanies = KappsUtils.cDatabase.ERP_RunQryWithResult(sSql, out sErro);
                    if (dtCompanies.Rows.Count > 0)
                    {
                        // The combo binds to the DataView rows: CompanyName is the text the user
                        // sees, and SelectedValue yields the CompanyID column.
                        COMPANY_CB.DisplayMemberPath = "CompanyName";
                        COMPANY_CB.SelectedValuePath = "CompanyID";
                        COMPANY_CB.ItemsSource = dtCompanies.DefaultView;
                        if (dtCompanies.Rows.Count == 1)
                        {
                            COMPANY_CB.SelectedIndex = 0;
                            Change_Company();
                        }
                        else
                        {
                            COMPANY_CB.SelectedIndex = -1;
                        }
                    }
                    return true;
                }

                if (KappsUtils.cAppUtils.sCompanyID == "")
                    return false;

                // Company properties overwrite SERVIDOR, PORT, BD, the SQL user and password and
                // the ODBC field, so the next ERP_Connect reaches the ERP database instead of the
                // general one. Errors raised here arrive prefixed with "1" and a newline and are
                // logged by the catch.
                ERP_Settings_Get();

                // Second connection, made with the values ERP_Settings_Get has just set.
                if (!KappsUtils.cDatabase.ERP_Connect(ref sErro))
                    throw new Exception("Erro a ligar à base de dados do ERP - " + KappsUtils.cAppUtils.BD);

                return true;

            }
            catch (Exception ex)
            {
                // Only the message text is logged, prefixed with "Loading : ".
                KappsUtils.cAppUtils.pWriteLog("Loading : " + ex.Message);
                return false;
            }

        }

        /// <summary>
        /// Reads every ParameterID/ParameterValue row for the current company and maps the known
        /// IDs onto cAppUtils static fields; unknown IDs are ignored. It makes several passes over
        /// the same table so that each pass can rely on the one before it, whatever the row order.
        /// The first pass sets the connection mode and the OLEDB values. The second, run only in
        /// ODBC mode, overrides the name, user and password with the ODBC ones. The last two set
        /// the driver, API and endpoint values. Any failure is rethrown with a "1" prefix.
        /// </summary>
        private void ERP_Settings_Get()
        {
            try
            {
                long lCompanyID;
                // TryParse leaves 0 when the ID is not numeric, so such an ID queries CompanyID =
                // 0; only the parsed number goes into the SQL text, for example "12" gives "...
                // Where CompanyID = 12".
                long.TryParse(KappsUtils.cAppUtils.sCompanyID, out lCompanyID);
                string sSql = "SELECT ParameterID, ParameterValue FROM CompaniesProperties Where CompanyID = " + lCompanyID.ToString();
                string sErro = "";
                DataTable dtProps = KappsUtils.cDatabase.ERP_RunQryWithResult(sSql, out sErro);
                // Any error text from the query stops the load before a single field has been
                // changed.
                if (sErro != "")
                    throw new Exception("Settings_Company_Connection_Get:" + Environment.NewLine + sErro);

                foreach (DataRow Row in dtProps.Rows)
                {

                    // DatabaseConnection "1" selects OLEDB and clears ODBC. Any other value sets
                    // ODBC to "S", which only marks ODBC mode so the second pass runs; that pass
                    // replaces "S" with ERP_ODBC_Name when such a row exists. Without a
                    // DatabaseConnection row, ODBC keeps its previous value.
                    if (Row["ParameterID"].ToString() == "DatabaseConnection")
                    {
                        if (Row["ParameterValue"].ToString().ToUpper() == "1")
                        {
                            KappsUtils.cAppUtils.ODBC = "";
                        }
                        else
                        {
                            KappsUtils.cAppUtils.ODBC = "S";
                        }
                    }
                    else if (Row["ParameterID"].ToString() == "Driver_ERP_Index")
                    {
                        // The ERP option is stored as text holding the combo index, matching what
                        // ActualizarVariaveisGlobais writes from ERPCB.
                        KappsUtils.cAppUtils.ERP = Row["ParameterValue"].ToString();

                    }
                    else if (Row["ParameterID"].ToString() == "Driver_Path")
                    {
                        KappsUtils.cAppUtils.ERP_Driver_Path = Row["ParameterValue"].ToString();
                    }
                    else if (Row["ParameterID"].ToString() == "ERP_SystemDatabase")
                    {
                        KappsUtils.cAppUtils.BDSISTEMA = Row["ParameterValue"].ToString();
                    }
                    else if (Row["ParameterID"].ToString() == "ERP_OLEDB_Server")
                    {
                        // The OLEDB server, port, database and user replace the general values
                        // copied in pConnectAndLoadConfigurations; a missing row leaves the
                        // general value in place.
                        KappsUtils.cAppUtils.SERVIDOR = Row["ParameterValue"].ToString();

                    }
                    else if (Row["ParameterID"].ToString() == "ERP_OLEDB_Port")
                    {
                        KappsUtils.cAppUtils.PORT = Row["ParameterValue"].ToString();

                    }
                    else if (Row["ParameterID"].ToString() == "ERP_OLEDB_Database")
                    {
                        KappsUtils.cAppUtils.BD = Row["ParameterValue"].ToString();
                    }
                    else if (Row["ParameterID"].ToString() == "ERP_OLEDB_User")
                    {
                        KappsUtils.cAppUtils.UTILIZADOR_SQL = Row["ParameterValue"].ToString();

                    }
                    else if (Row["ParameterID"].ToString() == "ERP_OLEDB_Password")
                    {
                        // An empty stored password is skipped, so the general password copied
                        // earlier stays in use; a non-empty one is decrypted with sGazua1 before
                        // use.
                        if (Row["ParameterValue"].ToString() != "")
                            KappsUtils.cAppUtils.PASSWORD_SQL = KappsUtils.cAppUtils.Decrypt(Row["ParameterValue"].ToString(), KappsUtils.cAppUtils.sGazua1);
                    }



                }

                // Runs only in ODBC mode. Because this pass comes after the first one, the ODBC
                // user and password replace the OLEDB ones whatever the row order. If there is no
                // ERP_ODBC_Name row, ODBC stays "S".
                if (KappsUtils.cAppUtils.ODBC != "")
                {

                    foreach (DataRow Row in dtProps.Rows)
                    {

                        if (Row["ParameterID"].ToString() == "ERP_ODBC_Name")
                        {
                            KappsUtils.cAppUtils.ODBC = Row["ParameterValue"].ToString();
                        }
                        else if (Row["ParameterID"].ToString() == "ERP_ODBC_User")
                        {
                            KappsUtils.cAppUtils.UTILIZADOR_SQL = Row["ParameterValue"].ToString();
                        }
                        else if (Row["ParameterID"].ToString() == "ERP_ODBC_Password")
                        {
                            if (Row["ParameterValue"].ToString() != "")
                                KappsUtils.cAppUtils.PASSWORD_SQL = KappsUtils.cAppUtils.Decrypt(Row["ParameterValue"].ToString(), KappsUtils.cAppUtils.sGazua1);
                        }
                    }
                }

                // Third pass, for driver-level values; most are skipped when empty, so the values
                // already in cAppUtils survive.
                foreach (DataRow Row in dtProps.Rows)
                {

                    if (Row["ParameterID"].ToString() == "Driver_API_Path")
                    {
                        KappsUtils.cAppUtils.PATH_API = Row["ParameterValue"].ToString();

                    }
                    else if (Row["ParameterID"].ToString() == "Driver_Utilizador")
                    {
                        if (Row["ParameterValue"].ToString() != "")
                            KappsUtils.cAppUtils.UTILIZADOR_ERP = Row["ParameterValue"].ToString();
                    }
                    else if (Row["ParameterID"].ToString() == "Driver_Password")
                    {
                        // The ERP password is stored encrypted like the SQL passwords and is
                        // decrypted with the same sGazua1 value.
                        if (Row["ParameterValue"].ToString() != "")
                            KappsUtils.cAppUtils.PASSWORD_ERP = KappsUtils.cAppUtils.Decrypt(Row["ParameterValue"].ToString(), KappsUtils.cAppUtils.sGazua1);


                    }
                    else if (Row["ParameterID"].ToString() == "Driver_Codigo_Empresa")
                    {
                        if (Row["ParameterValue"].ToString() != "")
                            KappsUtils.cAppUtils.CODIGO_EMPRESA = Row["ParameterValue"].ToString();

                    }
                    else if (Row["ParameterID"].ToString() == "Driver_WorkstationID")
                    {
                        if (Row["ParameterValue"].ToString() != "")
                            KappsUtils.cAppUtils.WORKSTATIONID = Row["ParameterValue"].ToString();

                    }
                    else if (Row["ParameterID"].ToString() == "Driver_Plataforma")
                    {

                        // iPlataforma is reset to 0 first, so an empty value means 0 rather than
                        // keeping an old setting. Convert.ToInt16 throws on non-numeric text or
                        // values outside -32768..32767; the catch below rethrows that and the
                        // remaining rows are not processed. For example "2" gives 2.
                        KappsUtils.cAppUtils.iPlataforma = 0;
                        if (Row["ParameterValue"].ToString() != "")
                        {
                            KappsUtils.cAppUtils.iPlataforma = Convert.ToInt16(Row["ParameterValue"].ToString());
                        }

                    }
                    else if (Row["ParameterID"].ToString() == "ERP_Instance")
                    {
                        if (Row["ParameterValue"].ToString() != "")
                        {
                            KappsUtils.cAppUtils.INSTANCIA = Row["ParameterValue"].ToString();
                        }
                    }


                }

                // Fourth pass: exercise code, service URL and the web-request and SOAP endpoints.
                // Empty values leave the previous contents unchanged.
                foreach (DataRow Row in dtProps.Rows)
                {

                    if (Row["ParameterID"].ToString() == "Driver_Exercicio")
                    {
                        if (Row["ParameterValue"].ToString() != "")
                        {
                            // The exercise code is copied as stored, so it may carry a placeholder
                            // such as "[YEAR]" for whatever code consumes CODEXER.
                            KappsUtils.cAppUtils.CODEXER = Row["ParameterValue"].ToString();
                            if (KappsUtils.cAppUtils.CODEXER == "")
                                KappsUtils.cAppUtils.CODEXER = "[YEAR]";
                        }

                    }
                    else if (Row["ParameterID"].ToString() == "Driver_ServiceURL")
                    {
                        if (Row["ParameterValue"].ToString() != "")
                        {
                            KappsUtils.cAppUtils.ServiceURL = Row["ParameterValue"].ToString();
                        }
                    }
                    else if (Row["ParameterID"].ToString() == "WebRequestVendas")
                    {
                        if (Row["ParameterValue"].ToString() != "")
                        {
                            KappsUtils.cAppUtils.WebRequestVendas = Row["ParameterValue"].ToString();
                        }
                    }
                    else if (Row["ParameterID"].ToString() == "WebRequestCompras")
                    {
                        if (Row["ParameterValue"].ToString() != "")
                        {
                            KappsUtils.cAppUtils.WebRequestCompras = Row["ParameterValue"].ToString();
                        }
                    }
                    else if (Row["ParameterID"].ToString() == "WebRequestInventario")
                    {
                        if (Row["ParameterValue"].ToString() != "")
                        {
                            KappsUtils.cAppUtils.WebRequestInventario = Row["ParameterValue"].ToString();
                        }
                    }
                    else if (Row["ParameterID"].ToString() == "WebRequestEntradaStock")
                    {
                        if (Row["ParameterValue"].ToString() != "")
                        {
                            KappsUtils.cAppUtils.WebRequestEntradaStock = Row["ParameterValue"].ToString();
                        }
                    }
                    else if (Row["ParameterID"].ToString() == "WebRequestTransferenciaStock")
                    {
                        if (Row["ParameterValue"].ToString() != "")
                        {
                            KappsUtils.cAppUtils.WebRequestTransferenciaStock = Row["ParameterValue"].ToString();
                        }
                    }
                    else if (Row["ParameterID"].ToString() == "SoapVendas")
                    {
                        if (Row["ParameterValue"].ToString() != "")
                        {
                            KappsUtils.cAppUtils.SoapVendas = Row["ParameterValue"].ToString();
                        }
                    }
                    else if (Row["ParameterID"].ToString() == "SoapCompras")
                    {
                        if (Row["ParameterValue"].ToString() != "")
                        {
                            KappsUtils.cAppUtils.SoapCompras = Row["ParameterValue"].ToString();
                        }
                    }
                    else if (Row["ParameterID"].ToString() == "SoapInventario")
                    {
                        if (Row["ParameterValue"].ToString() != "")
                        {
                            KappsUtils.cAppUtils.SoapInventario = Row["ParameterValue"].ToString();
                        }
                    }
                    else if (Row["ParameterID"].ToString() == "SoapEntradaStock")
                    {
                        if (Row["ParameterValue"].ToString() != "")
                        {
                            KappsUtils.cAppUtils.SoapEntradaStock = Row["ParameterValue"].ToString();
                        }
                    }
                    else if (Row["ParameterID"].ToString() == "SoapTransferenciaStock")
                    {
                        if (Row["ParameterValue"].ToString() != "")
                        {
                            KappsUtils.cAppUtils.SoapTransferenciaStock = Row["ParameterValue"].ToString();
                        }
                    }
                    else if (Row["ParameterID"].ToString() == "SendysIntegraUnidade")
                    {
                        // Only the value "1" sets SendysIntegraUnidade; any other value leaves it
                        // unchanged, and this method never sets it to false.
                        if (Row["ParameterValue"].ToString() != "")
                        {
                            string isendys = Row["ParameterValue"].ToString();
                            if (isendys == "" || isendys == "1")
                            {
                                KappsUtils.cAppUtils.SendysIntegraUnidade = true;
                            }
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                // Only the message carries over: callers see "1", a newline, then the original
                // text.
                throw new Exception("1" + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// Closes the ERP connection if one is open and ends the process with exit code 0.
        /// </summary>
        private void ExitBtn_Click(object sender, RoutedEventArgs e)
        {
            pEndProcess(0);
        }

        /// <summary>
        /// Copies every settings control into the cAppUtils static fields, the reverse of loading;
        /// SaveBtn_Click runs it before pSaveIni so the ini file receives what is on screen. The _G
        /// fields come from the general-database boxes, and the working fields come from the ERP
        /// section.
        /// </summary>
        private void ActualizarVariaveisGlobais()
        {
            //Actualiza as variaveis globais
            KappsUtils.cAppUtils.SERVIDOR_G = ServerTB_G.Text;
            KappsUtils.cAppUtils.BD_G = DatabaseTB_G.Text;
            KappsUtils.cAppUtils.UTILIZADOR_SQL_G = UserTB_G.Text;
            KappsUtils.cAppUtils.PASSWORD_SQL_G = PassordTB_G.Password;

            //Actualiza as variaveis normais
            KappsUtils.cAppUtils.ERP = ERPCB.SelectedIndex.ToString();

            // Connection type index 0 means ODBC: ServerTB then holds the ODBC name and SERVIDOR
            // is cleared. Any other index treats ServerTB as a server name and clears ODBC, so
            // only one of the two is ever set. This matches ConnectionTypeCB_SelectionChanged,
            // which labels the box "ODBC Name" at index 0.
            if (ConnectionTypeCB.SelectedIndex == 0)
            {
                KappsUtils.cAppUtils.ODBC = ServerTB.Text;
                KappsUtils.cAppUtils.SERVIDOR = "";
            }
            else
            {
                KappsUtils.cAppUtils.ODBC = "";
                KappsUtils.cAppUtils.SERVIDOR = ServerTB.Text;
            }

            KappsUtils.cAppUtils.PATH_API = TBPathApi.Text;

            KappsUtils.cAppUtils.BD = DatabaseTB.Text;
            KappsUtils.cAppUtils.UTILIZADOR_SQL = UserTB.Text;
            KappsUtils.cAppUtils.PASSWORD_SQL = PassordTB.Password;
            KappsUtils.cAppUtils.UTILIZADOR_ERP = UserERPTB.Text;
            KappsUtils.cAppUtils.PASSWORD_ERP = PassERPTB.Password;
            KappsUtils.cAppUtils.CODIGO_EMPRESA = CodigoEmpresaTB.Text;
            KappsUtils.cAppUtils.WORKSTATIONID = TBWorkstationID.Text;
            KappsUtils.cAppUtils.CODEXER = TBCodExer.Text;
            KappsUtils.cAppUtils.ServiceURL = TBServiceUrl.Text;

            // TBSistema is shared: for the Primavera10 and Primavera9 options it holds the
            // instance, and otherwise it holds the system database. The field not in use is
            // cleared.
            if (cConversions.sysStringToInt(KappsUtils.cAppUtils.ERP) == (int)KappsUtils.cConstants.Opcoes.Primavera10 || ERPCB.SelectedIndex == (int)KappsUtils.cConstants.Opcoes.Primavera9)
            {
                KappsUtils.cAppUtils.INSTANCIA = TBSistema.Text;
                KappsUtils.cAppUtils.BDSISTEMA = "";

            }
            else
            {
                KappsUtils.cAppUtils.INSTANCIA = "";
                KappsUtils.cAppUtils.BDSISTEMA = TBSistema.Text;


            }
            // The platform radio buttons are read only for indexes 2, 5 and 6, the cases in
            // ERPCB_SelectionChanged that show Grid_Plataforma. Professional maps to 1 and
            // Empresarial to 2, including index 5 where the captions read Sage 50c and Sage 50c
            // Loja. If neither button is checked, iPlataforma keeps its previous value.
            if ((ERPCB.SelectedIndex == 2 || ERPCB.SelectedIndex == 6 || ERPCB.SelectedIndex == 5))
            {
                if (RBPRIProfissional.IsChecked == true)
                    KappsUtils.cAppUtils.iPlataforma = 1;
                else
                    if (RBPRIEmpresarial.IsChecked == true)
                    KappsUtils.cAppUtils.iPlataforma = 2;
            }

            KappsUtils.cAppUtils.WebRequestVendas = WebRequestVendasText.Text;
            KappsUtils.cAppUtils.SoapVendas = SoapVendasText.Text;

            KappsUtils.cAppUtils.WebRequestCompras = WebRequestComprasText.Text;
            KappsUtils.cAppUtils.SoapCompras = SoapComprasText.Text;

            KappsUtils.cAppUtils.WebRequestInventario = WebRequestInventarioText.Text;
            KappsUtils.cAppUtils.SoapInventario = SoapInventarioText.Text;

            KappsUtils.cAppUtils.WebRequestEntradaStock = WebRequestEntradaText.Text;
            KappsUtils.cAppUtils.SoapEntradaStock = SoapEntradaStockText.Text;

            KappsUtils.cAppUtils.WebRequestTransferenciaStock = WebRequestTransferenciaText.Text;
            KappsUtils.cAppUtils.SoapTransferenciaStock = SoapTransferenciaText.Text;

            // The explicit cast from bool? throws if IsChecked is null, and SaveBtn_Click's catch
            // then reports the error.
            KappsUtils.cAppUtils.bFazTempos = (System.Boolean)DebugDetalhado.IsChecked;
        }
        /// <summary>
        /// Copies the controls into the static fields, writes the ini file and confirms. The
        /// finally block reloads the ini file whether or not the save worked, so after a failed
        /// save the fields again hold what is on disk while the controls still show the edited
        /// values.
        /// </summary>
        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ActualizarVariaveisGlobais();

                KappsUtils.cAppUtils.pSaveIni();
                cUtils.ShowInfo("Configurações guardadas com sucesso!", "Galdero");
            }
            catch (Exception ex)
            {
                // The error is both shown to the user and written to the log.
                cUtils.ShowWarning("Erro ao gravar as configurações: " + ex.Message, "Galdero");
                KappsUtils.cAppUtils.pWriteLog("Erro ao gravar as configurações: " + ex.Message);
            }
            finally
            {
                KappsUtils.cAppUtils.pLoadIni();
            }


        }

        /// <summary>
        /// The database box is shown only for non-ODBC connection types (index above 0) and when
        /// the ERP option is not index 7, and the server label changes to match. Index 4
        /// (Eticadata) always shows the database box, even in ODBC mode, because its check runs
        /// after the first one.
        /// </summary>
        private void ConnectionTypeCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //Database
            if (ConnectionTypeCB.SelectedIndex > 0 && ERPCB.SelectedIndex != 7)
            {
                DatabaseLB.Visibility = Visibility.Visible;
                DatabaseTB.Visibility = Visibility.Visible;

                LBServer.Content = "Server";

            }
            else
            {
                DatabaseLB.Visibility = Visibility.Hidden;
                DatabaseTB.Visibility = Visibility.Hidden;

                LBServer.Content = "ODBC Name";
            }

            //Eticadata
            if (ERPCB.SelectedIndex == 4)
            {
                DatabaseLB.Visibility = Visibility.Visible;
                DatabaseTB.Visibility = Visibility.Visible;
            }


        }

        /// <summary>
        /// First puts every ERP-dependent control back to a fixed baseline and collapses every
        /// grid, then the switch reveals what the selected index needs and sets the window height.
        /// Resetting first means switching ERP never leaves controls from the previous choice
        /// visible. Indexes -1 and 7 keep only the baseline at height 200; index 0 has no case, so
        /// it keeps the baseline with all grids collapsed and the height unchanged.
        /// </summary>
        private void ERPCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //Botao testa ligação
            TestERPBtn.Visibility = Visibility.Visible;
            //Codigo Empresa
            CodigoEmpresaTB.Visibility = Visibility.Visible;
            CodigoEmpresaLB.Visibility = Visibility.Visible;

            //Ligacao
            LBServer.Visibility = Visibility.Visible;
            ServerTB.Visibility = Visibility.Visible;

            PasswordLB.Visibility = Visibility.Visible;
            PassordTB.Visibility = Visibility.Visible;

            UserLB.Visibility = Visibility.Visible;
            UserTB.Visibility = Visibility.Visible;

            DatabaseLB.Visibility = Visibility.Visible;
            DatabaseTB.Visibility = Visibility.Visible;

            ConnectionTypeCB.Visibility = Visibility.Visible;

            ConnectionLB.Visibility = Visibility.Visible;

            //Plataforma

            PRIPlataformaLB.Visibility = Visibility.Hidden;
            RBPRIProfissional.Visibility = Visibility.Hidden;
            RBPRIEmpresarial.Visibility = Visibility.Hidden;
            LBPRIVersao.Visibility = Visibility.Hidden;

            //API
            LBPathApi.Visibility = Visibility.Visible;
            TBPathApi.Visibility = Visibility.Visible;
            APIBtnApi.Visibility = Visibility.Visible;
            APIBtn.Visibility = Visibility.Visible;

            UserERPLB.Visibility = Visibility.Visible;
            UserERPTB.Visibility = Visibility.Visible;

            PassERPLB.Visibility = Visibility.Visible;
            PassERPTB.Visibility = Visibility.Visible;

            GridSendys.Visibility = Visibility.Collapsed;

            //Sistema
            LBSistema.Visibility = Visibility.Hidden;
            TBSistema.Visibility = Visibility.Hidden;

            LBWorkstationID.Visibility = Visibility.Hidden;
            TBWorkstationID.Visibility = Visibility.Hidden;

            // Re-enabled here because cases 4 and 5 disable the system box.
            TBSistema.IsEnabled = true;

            LBCodExercicio.Visibility = Visibility.Hidden;
            TBCodExer.Visibility = Visibility.Hidden;

            LBServiceURL.Visibility = Visibility.Hidden;
            TBServiceUrl.Visibility = Visibility.Hidden;

            Grid_ForcarIntegracao.Visibility = Visibility.Hidden;
            IntegraBtn.Visibility = Visibility.Hidden;

            // Captions restored because case 5 renames these radio buttons for the Sage 50c
            // editions.
            RBPRIProfissional.Content = "Professional";
            RBPRIEmpresarial.Content = "Empresarial";

            Grid1.Visibility = Visibility.Collapsed;
            gridmain.Visibility = Visibility.Collapsed;
            Grid_Plataforma.Visibility = Visibility.Collapsed;
            Grid_API.Visibility = Visibility.Collapsed;
            Grid2.Visibility = Visibility.Collapsed;
            GridPathAPI.Visibility = Visibility.Collapsed;
            GridBDSistema.Visibility = Visibility.Collapsed;
            Grid_ForcarIntegracao.Visibility = Visibility.Collapsed;
            GridSendys.Visibility = Visibility.Collapsed;

            switch (ERPCB.SelectedIndex)
            {
                case -1:
                    {
                        // Heights used: 200 for these minimal layouts, 290 + 166 = 456 for most
                        // ERPs, and 576 for index 4, which also shows GridSendys.
                        this.master.Height = 200;
                        break;
                    }
                case 1:
                    {
                        LBPathApi.Content = "Path API";

                        LBSistema.Content = "BD de Sistema";
                        LBSistema.Visibility = Visibility.Visible;
                        TBSistema.Visibility = Visibility.Visible;

                        LBCodExercicio.Visibility = Visibility.Visible;
                        TBCodExer.Visibility = Visibility.Visible;

                        LBServiceURL.Visibility = Visibility.Visible;
                        TBServiceUrl.Visibility = Visibility.Visible;

                        Grid1.Visibility = Visibility.Visible;
                        gridmain.Visibility = Visibility.Visible;
                        Grid_API.Visibility = Visibility.Visible;
                        Grid2.Visibility = Visibility.Visible;
                        GridPathAPI.Visibility = Visibility.Visible;
                        GridBDSistema.Visibility = Visibility.Visible;
                        this.master.Height = 290 + 166;
                        break;
                    }
                case 2:
                    {
                        LBPathApi.Content = "Path Primavera";

                        LBSistema.Content = "Instância";
                        LBSistema.Visibility = Visibility.Visible;
                        TBSistema.Visibility = Visibility.Visible;

                        // Selecting index 2 always puts "DEFAULT" into the instance box, replacing
                        // whatever was typed; index 6 (case 6 below) does so only when the box is
                        // empty.
                        if (ERPCB.SelectedIndex == 2 || (ERPCB.SelectedIndex == 6 && this.TBSistema.Text == ""))
                        {
                            TBSistema.Text = "DEFAULT";
                        }

                        PRIPlataformaLB.Visibility = Visibility.Visible;
                        RBPRIProfissional.Visibility = Visibility.Visible;
                        RBPRIEmpresarial.Visibility = Visibility.Visible;
                        LBPRIVersao.Visibility = Visibility.Visible;

                        Grid1.Visibility = Visibility.Visible;
                        gridmain.Visibility = Visibility.Visible;
                        Grid_Plataforma.Visibility = Visibility.Visible;
                        Grid_API.Visibility = Visibility.Visible;
                        Grid2.Visibility = Visibility.Visible;
                        GridPathAPI.Visibility = Visibility.Visible;
                        GridBDSistema.Visibility = Visibility.Visible;

                        this.master.Height = 290 + 166;

                        break;
                    }
                case 3:
                    {
                        // The Sage100c layout shows the API path and system grids but no instance
                        // label or platform choice.
                        LBPathApi.Content = "Path Sage100c";

                        if (ERPCB.SelectedIndex == 2 || (ERPCB.SelectedIndex == 6 && this.TBSistema.Text == ""))
                            this.TBSistema.Text = "DEFAULT";

                        CodigoEmpresaTB.Visibility = Visibility.Visible;
                        CodigoEmpresaLB.Visibility = Visibility.Visible;

                        Grid1.Visibility = Visibility.Visible;
                        gridmain.Visibility = Visibility.Visible;
                        Grid_API.Visibility = Visibility.Visible;
                        Grid2.Visibility = Visibility.Visible;
                        GridPathAPI.Visibility = Visibility.Visible;
                        GridBDSistema.Visibility = Visibility.Visible;
                        this.master.Height = 290 + 166;
                        break;
                    }
                case 4:
                    {
                        // Index 4 has no API path, so the path label, box and both browse buttons
                        // are hidden, while Grid_API stays visible for the ERP user and password.
                        LBPathApi.Visibility = Visibility.Hidden;
                        TBPathApi.Visibility = Visibility.Hidden;
                        APIBtnApi.Visibility = Visibility.Hidden;
                        APIBtn.Visibility = Visibility.Hidden;

                        TBSistema.IsEnabled = false;

                        if (ERPCB.SelectedIndex == 2 || (ERPCB.SelectedIndex == 6 && this.TBSistema.Text == ""))
                            this.TBSistema.Text = "DEFAULT";

                        CodigoEmpresaTB.Visibility = Visibility.Visible;
                        CodigoEmpresaLB.Visibility = Visibility.Visible;

                        this.master.Height = HeightInicial;

                        Grid1.Visibility = Visibility.Visible;
                        gridmain.Visibility = Visibility.Visible;
                        Grid_API.Visibility = Visibility.Visible;
                        Grid2.Visibility = Visibility.Visible;
                        GridBDSistema.Visibility = Visibility.Visible;

                        GridSendys.Visibility = Visibility.Visible;

                        this.master.Height = 576;
                        break;
                    }
                case 5:
                    {
                        // The Sage 50c layout disables the system box, hides the ERP user and
                        // password, relabels the platform radio buttons and shows the workstation
                        // ID, which ActualizarVariaveisGlobais saves from TBWorkstationID.
                        TBSistema.IsEnabled = false;

                        if (ERPCB.SelectedIndex == 2 || (ERPCB.SelectedIndex == 6 && this.TBSistema.Text == ""))
                            this.TBSistema.Text = "DEFAULT";

                        UserERPLB.Visibility = Visibility.Hidden;
                        UserERPTB.Visibility = Visibility.Hidden;

                        PassERPLB.Visibility = Visibility.Hidden;
                        PassERPTB.Visibility = Visibility.Hidden;

                        RBPRIProfissional.Content = "Sage 50c";
                        RBPRIEmpresarial.Content = "Sage 50c Loja";
                        PRIPlataformaLB.Visibility = Visibility.Visible;
                        RBPRIProfissional.Visibility = Visibility.Visible;
                        RBPRIEmpresarial.Visibility = Visibility.Visible;

                        CodigoEmpresaTB.Visibility = Visibility.Visible;
                        CodigoEmpresaLB.Visibility = Visibility.Visible;

                        Grid1.Visibility = Visibility.Visible;
                        gridmain.Visibility = Visibility.Visible;
                        Grid_Plataforma.Visibility = Visibility.Visible;
                        Grid_API.Visibility = Visibility.Visible;
                        Grid2.Visibility = Visibility.Visible;
                        GridPathAPI.Visibility = Visibility.Visible;
                        GridBDSistema.Visibility = Visibility.Visible;

                        LBWorkstationID.Visibility = Visibility.Visible;
                        TBWorkstationID.Visibility = Visibility.Visible;

                        this.master.Height = 290 + 166;
                        break;
                    }
                case 6:
                    {
                        LBPathApi.Content = "Path Primavera";

                        LBSistema.Content = "Instância";
                        LBSistema.Visibility = Visibility.Visible;
                        TBSistema.Visibility = Visibility.Visible;

                        if (ERPCB.SelectedIndex == 2 || (ERPCB.SelectedIndex == 6 && this.TBSistema.Text == ""))
                        {
                            TBSistema.Text = "DEFAULT";
                        }

                        PRIPlataformaLB.Visibility = Visibility.Visible;
                        RBPRIProfissional.Visibility = Visibility.Visible;
                        RBPRIEmpresarial.Visibility = Visibility.Visible;
                        LBPRIVersao.Visibility = Visibility.Visible;

                        Grid1.Visibility = Visibility.Visible;
                        gridmain.Visibility = Visibility.Visible;
                        Grid_Plataforma.Visibility = Visibility.Visible;
                        Grid_API.Visibility = Visibility.Visible;
                        Grid2.Visibility = Visibility.Visible;
                        GridPathAPI.Visibility = Visibility.Visible;
                        GridBDSistema.Visibility = Visibility.Visible;

                        this.master.Height = 290 + 166;

                        break;
                    }
                case 7:
                    {
                        this.master.Height = 200;
                        break;
                    }
                // Indexes 8 and 9 use the same layout as index 1: system database, exercise code
                // and service URL.
                case 8:
                    {
                        LBPathApi.Content = "Path API";

                        LBSistema.Content = "BD de Sistema";
                        LBSistema.Visibility = Visibility.Visible;
                        TBSistema.Visibility = Visibility.Visible;

                        LBCodExercicio.Visibility = Visibility.Visible;
                        TBCodExer.Visibility = Visibility.Visible;

                        LBServiceURL.Visibility = Visibility.Visible;
                        TBServiceUrl.Visibility = Visibility.Visible;

                        Grid1.Visibility = Visibility.Visible;
                        gridmain.Visibility = Visibility.Visible;
                        Grid_API.Visibility = Visibility.Visible;
                        Grid2.Visibility = Visibility.Visible;
                        GridPathAPI.Visibility = Visibility.Visible;
                        GridBDSistema.Visibility = Visibility.Visible;
                        this.master.Height = 290 + 166;
                        break;
                    }
                case 9:
                    {
                        LBPathApi.Content = "Path API";

                        LBSistema.Content = "BD de Sistema";
                        LBSistema.Visibility = Visibility.Visible;
                        TBSistema.Visibility = Visibility.Visible;

                        LBCodExercicio.Visibility = Visibility.Visible;
                        TBCodExer.Visibility = Visibility.Visible;

                        LBServiceURL.Visibility = Visibility.Visible;
                        TBServiceUrl.Visibility = Visibility.Visible;

                        Grid1.Visibility = Visibility.Visible;
                        gridmain.Visibility = Visibility.Visible;
                        Grid_API.Visibility = Visibility.Visible;
                        Grid2.Visibility = Visibility.Visible;
                        GridPathAPI.Visibility = Visibility.Visible;
                        GridBDSistema.Visibility = Visibility.Visible;
                        this.master.Height = 290 + 166;
                        break;
                    }

            }

        }

        /// <summary>
        /// Disconnects only when a connection is open, ignoring any error text, then
        /// Environment.Exit ends the process with iError as its exit code; no code after this call
        /// runs.
        /// </summary>
        private void pEndProcess(int iError = 0)
        {
            if (KappsUtils.cDatabase.ERP_Connected)
            {
                string sErro = "";
                KappsUtils.cDatabase.ERP_Disconnect(out sErro);
            }

            Environment.Exit(iError);
        }

        private void APIBtn_Click(object sender, RoutedEventArgs e)
        {
            // Uses the Windows Forms folder dialog; a trailing backslash is added so file names
            // can be appended to PATH_API directly. Cancel leaves the box unchanged.
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                TBPathApi.Text = fbd.SelectedPath + "\\";
        }

        /// <summary>
        /// AssemblyResolve handler, called when the runtime cannot find an assembly; returning null
        /// lets the load fail normally. Only names containing "Eticadata" are looked up, in the
        /// PATH_API folder. Any other name keeps an empty path, File.Exists returns false and the
        /// result is null.
        /// </summary>
        private Assembly currentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            Assembly MyAssembly;
            string strTempAssmbPath = "";

            //Get the Name of the AssemblyName          
            string[] strTempAssmbArr = args.Name.Split(new char[] { ',' });
            string strTempAssmbName = strTempAssmbArr[0];
            string culture = strTempAssmbArr.Length > 2 ? strTempAssmbArr[2] : "";
            if (strTempAssmbName.EndsWith(".resources") && !culture.EndsWith("neutral"))
                //skip resources
                return null;


            //Get the Path of the AssemblyName
            if (strTempAssmbName.IndexOf("Eticadata") >= 0)
            {
                strTempAssmbPath = KappsUtils.cAppUtils.PATH_API;
                // A backslash is appended only when cStrings.sysRight does not report one at the
                // end, so a folder chosen with APIBtn_Click, which already ends in "\", is not
                // given a second one.
                if (cStrings.sysRight(strTempAssmbPath, 1) != @"\")
                    strTempAssmbPath += @"\";

                strTempAssmbPath = strTempAssmbPath + strTempAssmbName + @".dll";
            }


            //Load the Assembly
            MyAssembly = null;

            // LoadFrom runs only for a file that exists on disk; otherwise the handler returns
            // null and the runtime reports the assembly as not found.
            if (File.Exists(strTempAssmbPath))
            {
                MyAssembly = Assembly.LoadFrom(strTempAssmbPath);
            }
            return MyAssembly;
        }

    }

}
