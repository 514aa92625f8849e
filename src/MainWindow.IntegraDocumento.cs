/*
 * Integrates a document captured on terminals into the ERP selected by cAppUtils.ERP, branching
 * first on cAppUtils.sDocTipo. An INV document loads a stock-count header and its lines, reads
 * count parameters and passes them to the wrapper's pInventario; for Eticadata19 and Eticadata22
 * it can instead call pInventarioAssistido once per count number. Any other type loads process and
 * general parameters into locals and cAppUtils flags, queries u_Kapps_DossierLin with the
 * configured user-field columns, asks the wrapper which document family applies and calls the
 * matching method. Tables travel through static cAppUtils fields, and failures come back as a
 * non-empty sMsg that is rethrown. A single catch closes whichever API is open and reports.
 */
#pragma warning disable CS0168
#pragma warning disable CS0219

using System;
using System.Windows;
using KappsUtils;
using MSSDUtils;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Windows.Controls;
using System.ComponentModel.Design;
using Primavera9;
using Eticadata19;
using Eticadata22;
using Sage100c;
using Sage50c;
using Sendys;




namespace Driver_GALDERO_V40
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Runs one integration for the document named by cAppUtils.sDocTipo and
        /// cAppUtils.sInternalStamp. sMsg is both the output and the error channel that every query
        /// and wrapper call writes into. A non-empty value right after a call is treated as failure
        /// and rethrown as an exception. On failure the catch leaves the exception text in sMsg.
        /// When bAuto is true the outcome is reported as a number through pEndProcess; when false
        /// it is shown in a message box. The method itself returns nothing.
        /// </summary>
        private void IntegraDocumento(ref string sMsg, bool bAuto = true)
        {
            // iResult stays 0 until a failure site sets its own code just before throwing. The
            // catch treats 0 as "not yet logged", so an unplanned exception such as a failed
            // int.Parse or a null reference still reaches pEndProcess, with code 3. eTipoContagem
            // chooses the count-header source. In the ERP 8 and 9 inventory paths it also chooses
            // between pInventario and the assisted loop.
            int iResult = 0; int eTipoContagem;
            // Assigned only after a pInitAPI call has returned true, so the catch never disposes
            // an API that was not opened. Both ERP 4 branches open no API and leave it null.
            Action oFechaAPI = null; // a API do ERP que está aberta, a fechar se a integração falhar

            // Parsed once per run from cAppUtils.sTipoContagem. Value 1 reads headers from
            // v_Kapps_Stock_Documents, and every other value reads them from u_Kapps_StockDocs.
            // The same number is passed unchanged to each wrapper's pInventario.
            eTipoContagem = cConversions.sysStringToInt(cAppUtils.sTipoContagem);

            AppDomain currentDomain = AppDomain.CurrentDomain;

            // Removing before adding keeps exactly one subscription of
            // currentDomain_AssemblyResolve, even though this method runs on every integration.
            // Removing a handler that is not attached does nothing. A fresh delegate over the same
            // instance method compares equal to the attached one, so -= finds and removes it.
            currentDomain.AssemblyResolve -= new ResolveEventHandler(currentDomain_AssemblyResolve);
            currentDomain.AssemblyResolve += new ResolveEventHandler(currentDomain_AssemblyResolve);

            // Same remove-then-add pattern for CurrentDomain_AssemblyResolvePRI. Both handlers
            // stay attached after the method returns. They are therefore consulted for every later
            // assembly the domain cannot resolve on its own, not only for the loads caused by the
            // wrapper calls below.
            currentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolvePRI);
            currentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolvePRI);

            // All work sits inside this try so that both kinds of exception end in the single
            // catch: deliberate throws, which come after a log line, and unplanned exceptions.
            // That catch closes the open API and reports the result.
            try
            {
                // Both document type and stamp must be non-empty; otherwise control goes to the
                // final else. A null sDocTipo makes ToUpper throw NullReferenceException, which
                // the catch reports with result 3.
                if ((cAppUtils.sDocTipo.ToUpper() != "") && (cAppUtils.sInternalStamp != ""))
                {

                    // These two strings are reused throughout. In the INV branch sQuery is the
                    // header query and sQuery1 the line query. In the document branch sQuery1 is
                    // the process-parameter query, and sQuery is the lines query, later replaced
                    // by the DCO open-line count.
                    string sQuery = "";
                    string sQuery1 = "";

                    // TrimEnd lets a right-padded value such as "INV  " match. Every other type,
                    // DCO included, goes to the document branch.
                    if (cAppUtils.sDocTipo.ToUpper().TrimEnd() == "INV")
                    {
                        // VERIFICAR SE O DOCUMENTO EXISTE NA TABELA DO UTILIZADOR
                        string sCabKey = "";
                        // sCabKey names the header key column and sOrigStampHeader names the line
                        // column that points back to it. Both change with eTipoContagem, so the
                        // same line queries below work against either header table.
                        string sOrigStampHeader = "";

                        // Value 1 reads v_Kapps_Stock_Documents, the only header source that
                        // returns real EXR, SEC, TPD and NDC values. Its key column is CabKey, and
                        // stock lines refer back to it through OrigStampHeader.
                        if (eTipoContagem == 1)
                        {
                            sCabKey = "CabKey";
                            sOrigStampHeader = "OrigStampHeader";
                            sQuery = "SELECT " + sCabKey + ", Warehouse, Date as DocDate, DocumentName, EXR, SEC, TPD, NDC FROM v_Kapps_Stock_Documents WITH(NOLOCK) ";
                        }
                        else
                        {
                            // Any other value reads u_Kapps_StockDocs keyed by Stamp. Name is
                            // aliased as DocumentName, and EXR, SEC, TPD and NDC come back as
                            // empty strings, so both header shapes expose the same column names.
                            // Lines refer back through InternalStampDoc.
                            sCabKey = "Stamp";
                            sOrigStampHeader = "InternalStampDoc";
                            sQuery = "SELECT " + sCabKey + ", Warehouse, DocDate, Name as DocumentName, '' as EXR, '' as SEC, '' as TPD, '' as NDC  FROM u_Kapps_StockDocs WITH(NOLOCK) ";
                        }

                        // Only this header filter trims the stamp. The line queries below escape
                        // it with SqlLiteral but use it untrimmed.
                        sQuery += "WHERE " + sCabKey + " = '" + SqlLiteral(cAppUtils.sInternalStamp.TrimEnd()) + "'";

                        // True exactly when ERP is 2, 8 or 9. For "8": (8 != 8) is false, so the
                        // AND is false and its negation is true. For "3": both tests are true, the
                        // negation is false and the right side of the OR is false. Those three
                        // ERPs get grouped, summed lines; 3, 4, 5 and 6 get one row per stored
                        // line. int.Parse throws on a non-numeric ERP, and the catch reports it.
                        if (!((int.Parse(cAppUtils.ERP) != 8) && (int.Parse(cAppUtils.ERP) != 9)) || (int.Parse(cAppUtils.ERP) == 2))
                        {
                            // Groups pending lines by article, description, warehouse, location,
                            // lot, Validade, production date and serial, and sums Qty. Repeated
                            // scans of the same item under identical keys become one row.
                            sQuery1 = "SELECT lin.Ref, lin.Description, lin.Warehouse, lin.Location, SUM(Qty) as Qty, lin.Lot, lin.Validade, lin.ProductionDate, lin.SerialNumber";
                            // Grouping drops MovDate, so this correlated subquery recovers it. It
                            // returns the latest MovDate among pending lines of the same stamp
                            // whose every grouping column equals the group's.
                            sQuery1 = sQuery1 + ", (SELECT TOP 1 MovDate FROM u_Kapps_StockLines temp WHERE temp." + sOrigStampHeader + " = '" + SqlLiteral(cAppUtils.sInternalStamp) + "' and temp.Syncr<>'S' ";
                            sQuery1 = sQuery1 + "and temp.Ref=lin.Ref and temp.Description=lin.Description and temp.Warehouse=lin.Warehouse and temp.Location=lin.Location and temp.Lot=lin.Lot and temp.Validade=lin.Validade and temp.ProductionDate=lin.ProductionDate and temp.SerialNumber=lin.SerialNumber ";
                            sQuery1 = sQuery1 + "ORDER BY temp.MovDate DESC) as MovDate, art.UseSerialNumber AS TipoNumeroSerie ";
                            sQuery1 = sQuery1 + "FROM u_Kapps_StockLines lin WITH(NOLOCK) ";
                            // The LEFT JOIN keeps lines whose Ref has no article in
                            // v_Kapps_Articles; their TipoNumeroSerie is then NULL.
                            // UseSerialNumber appears in the GROUP BY so that it can be selected.
                            sQuery1 = sQuery1 + "LEFT JOIN v_Kapps_Articles art on art.Code=lin.Ref ";
                            // Syncr<>'S' keeps only lines not yet synchronised. Under SQL
                            // comparison rules a NULL Syncr also fails this test and is excluded.
                            sQuery1 = sQuery1 + "WHERE lin." + sOrigStampHeader + " = '" + SqlLiteral(cAppUtils.sInternalStamp) + "' and lin.Syncr<>'S'";
                            sQuery1 = sQuery1 + "GROUP BY lin.Ref, lin.Description, lin.Warehouse, lin.Location, lin.Lot, lin.Validade, lin.ProductionDate, lin.SerialNumber, art.UseSerialNumber ";
                        }
                        else
                        {
                            // Ungrouped shape: one row per stored line. It is the only shape that
                            // carries StampLin and StockStatus, and it is what the wrappers for
                            // ERPs 3, 4, 5 and 6 receive.
                            sQuery1 = "SELECT Ref, Description, Warehouse, Location, Qty, Lot, Validade, ProductionDate, SerialNumber, MovDate, StampLin, StockStatus ";
                            sQuery1 = sQuery1 + "FROM u_Kapps_StockLines WITH(NOLOCK) ";
                            // Nothing is summed here, so two scans of the same article and lot
                            // stay as two rows, each with its own MovDate and StampLin.
                            sQuery1 = sQuery1 + "WHERE " + sOrigStampHeader + " = '" + SqlLiteral(cAppUtils.sInternalStamp) + "' and Syncr<>'S'";
                        }

                        // Logs the header query text before running it, so a failure can be traced
                        // to the exact statement.
                        cAppUtils.AddLog("A listar os dados para integrar a contagem", sQuery, cConst.MAIN_METHOD, ref sLogError, true, false);

                        // Kept on cAppUtils rather than in a local, so every branch below, and any
                        // other code reading cAppUtils, sees the same table. Query errors come
                        // back in sMsg, which is checked before the table is used.
                        cAppUtils.dtkCabInventarios = cDatabase.ERP_RunQryWithResult(sQuery, out sMsg);

                        if (sMsg != "")
                        {
                            // Logs the failing statement, then rethrows the ERP message with
                            // iResult still 0. The catch therefore logs it again and reports 3.
                            cAppUtils.AddLog("Erro a  listar os dados para integrar", sQuery, cConst.MAIN_METHOD, ref sLogError, true, true);
                            throw new Exception(sMsg);
                        }

                        // A null or empty result means no header exists with that stamp. The
                        // matching else at the end of this branch then throws "Documento não
                        // encontrado!" before any API is opened.
                        if (cAppUtils.dtkCabInventarios != null && cAppUtils.dtkCabInventarios.Rows.Count > 0)
                        {
                            // ERPs other than 8 and 9 need the lines now. The 8 and 9 branches run
                            // sQuery1 later, and only when eTipoContagem is 2, because their
                            // assisted path works from count numbers instead of these lines.
                            if (int.Parse(cAppUtils.ERP) != 8 && int.Parse(cAppUtils.ERP) != 9)
                            {
                                // Runs whichever shape sQuery1 took above: grouped for ERP 2, one
                                // row per line for 3 to 6.
                                cAppUtils.dtkLinInventarios = cDatabase.ERP_RunQryWithResult(sQuery1, out sMsg);

                                if (sMsg != "")
                                {
                                    cAppUtils.AddLog("Erro a  listar os dados para integrar", sQuery1, cConst.MAIN_METHOD, ref sLogError, true, true);
                                    throw new Exception(sMsg);
                                }
                            }

                            // These locals are filled from u_Kapps_Parameters below. Each ERP
                            // branch passes a different subset, and a parameter missing from the
                            // result leaves its local as an empty string.
                            string sCampoPermitirZero = "";
                            string sCampoCodExercicio = "";
                            string sCampoCodSerie = "";
                            string sCampoCodStockDescrepante = "";
                            // sCodigoIDcontagem receives TIPO_DOC_CONTAGENS. It is the only one of
                            // these five locals whose presence is tested.
                            string sCodigoIDcontagem = "";

                            // SETOR, MOEDA, REGIME_IVA and COD_LOTE are read as GENERAL
                            // parameters. GRIDFORSERIALNUMBERS and TIPO_DOC_CONTAGENS are read
                            // from the selected process's group. Every row is limited to APPCODE
                            // 'SYT', and the process id is escaped before being spliced into the
                            // query.
                            string sQueryReserva = "SELECT ParameterValue, ParameterID ";
                            sQueryReserva += "FROM u_Kapps_Parameters WITH(NOLOCK) ";
                            sQueryReserva += "WHERE (";
                            sQueryReserva += "(ParameterID IN('SETOR','MOEDA','REGIME_IVA','COD_LOTE') and ParameterType = 'GENERAL')";
                            sQueryReserva += "OR (ParameterID in ('GRIDFORSERIALNUMBERS','TIPO_DOC_CONTAGENS') and ParameterGroup = '" + SqlLiteral(cAppUtils.sProcessIDSelecionado) + "') ";
                            sQueryReserva += ") ";
                            sQueryReserva += "and APPCODE = 'SYT'";

                            DataTable dtkReserva = cDatabase.ERP_RunQryWithResult(sQueryReserva, out sMsg);

                            if (sMsg != "")
                            {
                                cAppUtils.AddLog("Erro a  verificar o parâmetro de reserva de quantidade!", sQueryReserva, cConst.MAIN_METHOD, ref sLogError, true, true);
                                throw new Exception(sMsg);
                            }

                            // Column 0 is ParameterValue and column 1 is ParameterID, following
                            // the SELECT order. If an ID comes back more than once, the last row
                            // read wins.
                            foreach (DataRow oRow in dtkReserva.Rows)
                            {
                                switch (oRow[1].ToString())
                                {
                                    // SETOR is stored in sCampoCodSerie, MOEDA in
                                    // sCampoCodStockDescrepante, REGIME_IVA in sCampoCodExercicio
                                    // and COD_LOTE in sCampoPermitirZero. The wrapper calls below
                                    // take these locals by position, so changing this mapping
                                    // changes what each wrapper receives.
                                    case "SETOR":
                                        sCampoCodSerie = oRow[0].ToString();
                                        break;
                                    case "MOEDA":
                                        sCampoCodStockDescrepante = oRow[0].ToString();
                                        break;
                                    case "TIPO_DOC_CONTAGENS":
                                        // This is the count document code tested right after the
                                        // loop and passed to most inventory wrappers.
                                        sCodigoIDcontagem = oRow[0].ToString();
                                        break;
                                    case "REGIME_IVA":
                                        sCampoCodExercicio = oRow[0].ToString();
                                        break;
                                    case "COD_LOTE":
                                        sCampoPermitirZero = oRow[0].ToString();
                                        break;
                                    case "GRIDFORSERIALNUMBERS":
                                        // Only "1" sets the shared flag. Any other value leaves
                                        // cAppUtils.bNumerosSerieGrelha as it was, including a
                                        // true left behind by an earlier run.
                                        if (oRow[0].ToString() == "1") cAppUtils.bNumerosSerieGrelha = true;
                                        break;
                                }
                            }

                            if (sCodigoIDcontagem == "")
                            {
                                // Requires the count code for ERP 3, 4, 5, 8 and 9. The negated
                                // AND is true when ERP equals any of 8, 9, 5 or 3, and the OR adds
                                // 4. For 2 and 6 the whole test is false, which fits their
                                // pInventario calls, since those take no count code.
                                if (!((int.Parse(cAppUtils.ERP) != 8) && (int.Parse(cAppUtils.ERP) != 9) && (int.Parse(cAppUtils.ERP) != 5) && (int.Parse(cAppUtils.ERP) != 3)) || (int.Parse(cAppUtils.ERP) == 4))
                                {
                                    // Thrown with iResult still 0, so the catch logs it under
                                    // cConst.MAIN_METHOD and reports 3.
                                    throw new Exception("Código de inventário não está definido nos parâmetros gerais");
                                }
                            }

                            // Each case opens its wrapper's API when it has one, then integrates,
                            // disposes and reports. An ERP code with no case here falls through
                            // the switch, and the method returns without calling pEndProcess or
                            // showing anything.
                            switch (int.Parse(cAppUtils.ERP))
                            {
                                case 8:
                                    iResult = 0;
                                    cAppUtils.AddLog("A Inicializar a API", "", cConst.ERPET19, ref sLogError, true, false);
                                    // Takes the server, system database, SQL and ERP credentials
                                    // and company code from cAppUtils. A false return leaves the
                                    // reason in sMsg and leads to the else, which sets result 12.
                                    if (Eticadata19.Eticadata19.pInitAPI(cAppUtils.SERVIDOR, cAppUtils.BDSISTEMA, cAppUtils.UTILIZADOR_SQL, cAppUtils.PASSWORD_SQL, cAppUtils.UTILIZADOR_ERP, cAppUtils.PASSWORD_ERP, cAppUtils.CODIGO_EMPRESA, ref sMsg))
                                    {
                                        // Registered immediately after a successful init, so any
                                        // throw from here on closes this API in the catch.
                                        oFechaAPI = Eticadata19.Eticadata19.pDisposeAPI;
                                        // The logged sCFType is whatever cAppUtils already holds,
                                        // because the inventory path never calls pTipoDocIntegrar.
                                        cAppUtils.AddLog("A iniciar a integração - " + cAppUtils.sCFType.ToUpper(), "", cConst.ERPET19, ref sLogError, true, false);

                                        // O DOCUMENTO DE CONTAGEM PODE SER ASSISTIDO E TER OUTRO DOCUMENTO PARA CONTAR.
                                        if (eTipoContagem == 2)
                                        {
                                            // Go Fetch Novamente as linhas de baixo
                                            cAppUtils.dtkLinInventarios = cDatabase.ERP_RunQryWithResult(sQuery1, out sMsg);

                                            // Checks the sQuery1 run just above. For ERP 8 and 9
                                            // the earlier load was skipped, so this is the only
                                            // point where the lines are read on the eTipoContagem
                                            // 2 path.
                                            if (sMsg != "")
                                            {
                                                cAppUtils.AddLog("Erro a  listar os dados para integrar", sQuery1, cConst.MAIN_METHOD, ref sLogError, true, true);
                                                throw new Exception(sMsg);
                                            }

                                            // Receives the header table, the lines and the count
                                            // code. Its failure is not tested here: it arrives in
                                            // sMsg and is handled by the shared check after the
                                            // if/else.
                                            Eticadata19.Eticadata19.pInventario(cAppUtils.dtkCabInventarios, cAppUtils.dtkLinInventarios, sCodigoIDcontagem, eTipoContagem, ref sMsg);
                                        }
                                        else
                                        {
                                            // Assisted path. Instead of sending lines, it finds
                                            // which count numbers in the ERP table
                                            // Mov_InventarioCont_Lin already hold entries matching
                                            // the pending terminal lines. It then calls
                                            // pInventarioAssistido once per number.
                                            string sQuery_2 = "";
                                            string sEXR = "";
                                            string sSEC = "";
                                            int iNDC = 0;

                                            // This starting value is never used; each loop
                                            // iteration below overwrites it from the query before
                                            // the call.
                                            int iNumContagem = 1;

                                            // If the header query returned more than one row, the
                                            // last row's values are kept. int.Parse throws
                                            // FormatException on an empty NDC, which is what the
                                            // u_Kapps_StockDocs header shape supplies; the catch
                                            // then reports 3.
                                            foreach (DataRow LinhasContagem in cAppUtils.dtkCabInventarios.Rows)
                                            {
                                                sEXR = LinhasContagem["EXR"].ToString();
                                                sSEC = LinhasContagem["SEC"].ToString();
                                                iNDC = int.Parse(LinhasContagem["NDC"].ToString());
                                            }

                                            // The query is built for each run from the header
                                            // values. It reads the ERP's own
                                            // Mov_InventarioCont_Lin table through
                                            // ERP_RunQryWithResult, in the same way as the u_Kapps
                                            // queries.
                                            sQuery_2 = "SELECT lin.intNumContagem ";
                                            sQuery_2 += "FROM u_Kapps_StockLines con WITH(NOLOCK) ";
                                            // Each pending terminal line is joined to ERP count
                                            // lines of this header's section, type, EXR and
                                            // number, matching on warehouse, article, lot and
                                            // location; a NULL location is treated as ''. The
                                            // "lin.intNumContagem is not null" test in WHERE drops
                                            // unmatched lines, so the outer join behaves as an
                                            // inner join.
                                            sQuery_2 += "LEFT JOIN Mov_InventarioCont_Lin lin WITH(NOLOCK) on ";
                                            sQuery_2 += "   lin.strCodSeccao='" + sSEC + "' and lin.strAbrevTpDoc='" + sCodigoIDcontagem + "' ";
                                            sQuery_2 += "   and lin.strCodExercicio='" + sEXR + "' and lin.intNumero=" + iNDC;
                                            sQuery_2 += "   and lin.strCodArmazem= con.Warehouse ";
                                            sQuery_2 += "   and ISNULL(lin.strCodLocalizacao,'')=ISNULL(con.Location,'') ";
                                            sQuery_2 += "   and lin.strCodArtigo=con.Ref ";
                                            sQuery_2 += "   and isnull(lin.strCodLote,'')=con.Lot ";
                                            // Terminal lines for an assisted count carry a
                                            // composite OrigStampHeader made of SEC, the count
                                            // code, EXR and NDC joined by '*'. For example, SEC
                                            // 'A', code 'INV', EXR 'X' and NDC 5 must equal
                                            // 'A*INV*X*5'.
                                            sQuery_2 += "WHERE con.OrigStampHeader='" + sSEC + "*" + sCodigoIDcontagem + "*" + sEXR + "*" + iNDC + "' ";
                                            // Status 'A' and Syncr 'N' keep only pending lines.
                                            // GROUP BY then turns the matches into one row per
                                            // distinct count number.
                                            sQuery_2 += "and con.Status='A' and con.Syncr='N' and lin.intNumContagem is not null ";
                                            sQuery_2 += "GROUP BY lin.intNumContagem";

                                            // Overwrites the shared header table with the
                                            // count-number list. From this point on,
                                            // cAppUtils.dtkCabInventarios no longer holds the
                                            // header row.
                                            cAppUtils.dtkCabInventarios = cDatabase.ERP_RunQryWithResult(sQuery_2, out sMsg);

                                            if (sMsg != "")
                                            {
                                                cAppUtils.AddLog("Erro a  listar os dados para integrar", sQuery_2, cConst.ERPET19, ref sLogError, true, true);
                                                throw new Exception(sMsg);
                                            }

                                            // No count number means no pending line matched an ERP
                                            // count line. Result 4 is set before the throw, so the
                                            // catch keeps it instead of substituting 3.
                                            if (!(cAppUtils.dtkCabInventarios != null && cAppUtils.dtkCabInventarios.Rows.Count > 0))
                                            {
                                                iResult = 4; sMsg = "Documento sem linhas";
                                                cAppUtils.AddLog("Documento sem linhas", "", cConst.ERPET19, ref sLogError, true, true);
                                                throw new Exception(sMsg);
                                            }

                                            foreach (DataRow LinhasContagem in cAppUtils.dtkCabInventarios.Rows)
                                            {
                                                // EXR, SEC and NDC stay fixed across iterations;
                                                // only the count number changes.
                                                iNumContagem = int.Parse(LinhasContagem["intNumContagem"].ToString());

                                                Eticadata19.Eticadata19.pInventarioAssistido(sCodigoIDcontagem, sEXR, sSEC, iNDC, iNumContagem, ref sMsg);

                                                // The first failing count number stops the loop with
                                                // result 5. Count numbers already integrated in
                                                // earlier iterations are not rolled back by this
                                                // method.
                                                if (sMsg != "")
                                                {
                                                    iResult = 5;
                                                    cAppUtils.AddLog(sMsg, sQuery_2, cConst.ERPET19, ref sLogError, true, true);
                                                    throw new Exception(sMsg);
                                                }
                                            }
                                        }

                                        // On the eTipoContagem 2 path this tests the outcome of
                                        // pInventario. On the assisted path sMsg is already empty
                                        // here, because every failure threw inside the loop.
                                        if (sMsg != "")
                                        {
                                            // Result 2 is the inventory-failure code used by every
                                            // ERP case of this switch.
                                            iResult = 2;
                                            cAppUtils.AddLog("Erro na integração", sMsg, cConst.ERPET19, ref sLogError, true, true);
                                            throw new Exception(sMsg);
                                        }
                                        else
                                        {
                                            cAppUtils.AddLog("Fim da integração", "", cConst.ERPET19, ref sLogError, true, false);
                                        }

                                        // Disposed on success before reporting, so pEndProcess or
                                        // the message box runs with the API closed.
                                        Eticadata19.Eticadata19.pDisposeAPI();
                                    }
                                    else
                                    {
                                        // Result 12 marks a failed init on the inventory path. The
                                        // log carries the text pInitAPI left in sMsg.
                                        iResult = 12;
                                        cAppUtils.AddLog("Erro a Inicializar a API", sMsg, cConst.ERPET19, ref sLogError, true, true);
                                        throw new Exception(sMsg);
                                    }

                                    // When bAuto is true, iResult goes to pEndProcess. Otherwise a
                                    // success box is shown for 0, or sMsg with an empty caption
                                    // for any other value.
                                    if (bAuto) pEndProcess(iResult);
                                    else
                                    {
                                        if (iResult == 0) cUtils.ShowInfo("Integração concluída com sucesso!", "Integração");
                                        else cUtils.ShowInfo(sMsg, "");
                                    }

                                    break;
                                // Same flow as case 8, through Eticadata22 and logging under
                                // cConst.ERPET2223. The two branches are parallel line for line.
                                case 9:
                                    iResult = 0;
                                    cAppUtils.AddLog("A Inicializar a API", "", cConst.ERPET2223, ref sLogError, true, false);
                                    // Same arguments as the Eticadata19 init. A false return sets
                                    // result 12 in the else.
                                    if (Eticadata22.Eticadata22.pInitAPI(cAppUtils.SERVIDOR, cAppUtils.BDSISTEMA, cAppUtils.UTILIZADOR_SQL, cAppUtils.PASSWORD_SQL, cAppUtils.UTILIZADOR_ERP, cAppUtils.PASSWORD_ERP, cAppUtils.CODIGO_EMPRESA, ref sMsg))
                                    {
                                        // Set right after the successful init, as in case 8, so a
                                        // later throw disposes Eticadata22.
                                        oFechaAPI = Eticadata22.Eticadata22.pDisposeAPI;
                                        
                                        // As in case 8, sCFType here is whatever value cAppUtils
                                        // already holds.
                                        cAppUtils.AddLog("A iniciar a integração - " + cAppUtils.sCFType.ToUpper(), "", cConst.ERPET2223, ref sLogError, true, false);

                                        // O DOCUMENTO DE CONTAGEM PODE SER ASSISTIDO E TER OUTRO DOCUMENTO PARA CONTAR.
                                        if (eTipoContagem == 2)
                                        {
                                            // Go Fetch Novamente as linhas de baixo
                                            cAppUtils.dtkLinInventarios = cDatabase.ERP_RunQryWithResult(sQuery1, out sMsg);

                                            // Same re-read of the lines as in case 8, run only on
                                            // the eTipoContagem 2 path.
                                            if (sMsg != "")
                                            {
                                                cAppUtils.AddLog("Erro a  listar os dados para integrar", sQuery1, cConst.MAIN_METHOD, ref sLogError, true, true);
                                                throw new Exception(sMsg);
                                            }


                                            // Passes the header table and the freshly loaded lines
                                            // together with the count code. sMsg is tested after
                                            // the if/else.
                                            Eticadata22.Eticadata22.pInventario(cAppUtils.dtkCabInventarios, cAppUtils.dtkLinInventarios, sCodigoIDcontagem, eTipoContagem, ref sMsg);
                                        }
                                        else
                                        {
                                            // Assisted path, identical to case 8 except that
                                            // pInventarioAssistido comes from Eticadata22.
                                            string sQuery_2 = "";
                                            string sEXR = "";
                                            string sSEC = "";
                                            int iNDC = 0;

                                            int iNumContagem = 1;

                                            // Takes EXR, SEC and NDC from the last header row. An
                                            // empty NDC makes int.Parse throw, and the catch
                                            // reports 3.
                                            foreach (DataRow LinhasContagem in cAppUtils.dtkCabInventarios.Rows)
                                            {
                                                sEXR = LinhasContagem["EXR"].ToString();
                                                sSEC = LinhasContagem["SEC"].ToString();
                                                iNDC = int.Parse(LinhasContagem["NDC"].ToString());
                                            }

                                            // Same count-number lookup as in case 8, including the
                                            // composite OrigStampHeader filter.
                                            sQuery_2 = "SELECT lin.intNumContagem ";
                                            sQuery_2 += "FROM u_Kapps_StockLines con WITH(NOLOCK) ";
                                            sQuery_2 += "LEFT JOIN Mov_InventarioCont_Lin lin WITH(NOLOCK) on ";
                                            sQuery_2 += "   lin.strCodSeccao='" + sSEC + "' and lin.strAbrevTpDoc='" + sCodigoIDcontagem + "' ";
                                            sQuery_2 += "   and lin.strCodExercicio='" + sEXR + "' and lin.intNumero=" + iNDC;
                                            sQuery_2 += "   and lin.strCodArmazem= con.Warehouse ";
                                            sQuery_2 += "   and ISNULL(lin.strCodLocalizacao,'')=ISNULL(con.Location,'') ";
                                            sQuery_2 += "   and lin.strCodArtigo=con.Ref ";
                                            sQuery_2 += "   and isnull(lin.strCodLote,'')=con.Lot ";
                                            sQuery_2 += "WHERE con.OrigStampHeader='" + sSEC + "*" + sCodigoIDcontagem + "*" + sEXR + "*" + iNDC + "' ";
                                            sQuery_2 += "and con.Status='A' and con.Syncr='N' and lin.intNumContagem is not null ";
                                            sQuery_2 += "GROUP BY lin.intNumContagem";

                                            // Replaces the header table with the distinct count
                                            // numbers, exactly as in case 8.
                                            cAppUtils.dtkCabInventarios = cDatabase.ERP_RunQryWithResult(sQuery_2, out sMsg);

                                            if (sMsg != "")
                                            {
                                                cAppUtils.AddLog("Erro a  listar os dados para integrar", sQuery_2, cConst.ERPET2223, ref sLogError, true, true);
                                                throw new Exception(sMsg);
                                            }

                                            // Result 4 when no pending line matched an ERP count
                                            // line.
                                            if (!(cAppUtils.dtkCabInventarios != null && cAppUtils.dtkCabInventarios.Rows.Count > 0))
                                            {
                                                iResult = 4; sMsg = "Documento sem linhas";
                                                cAppUtils.AddLog("Documento sem linhas", "", cConst.ERPET2223, ref sLogError, true, true);
                                                throw new Exception(sMsg);
                                            }

                                            foreach (DataRow LinhasContagem in cAppUtils.dtkCabInventarios.Rows)
                                            {
                                                iNumContagem = int.Parse(LinhasContagem["intNumContagem"].ToString());

                                                // One assisted integration per count number. The
                                                // first failure sets result 5 and throws.
                                                Eticadata22.Eticadata22.pInventarioAssistido(sCodigoIDcontagem, sEXR, sSEC, iNDC, iNumContagem, ref sMsg);

                                                if (sMsg != "")
                                                {
                                                    iResult = 5;
                                                    cAppUtils.AddLog(sMsg, sQuery_2, cConst.ERPET2223, ref sLogError, true, true);
                                                    throw new Exception(sMsg);
                                                }
                                            }
                                        }


                                        // Shared failure test after either path; result 2, as in
                                        // every inventory branch.
                                        if (sMsg != "")
                                        {
                                            iResult = 2;
                                            cAppUtils.AddLog("Erro na integração", sMsg, cConst.ERPET2223, ref sLogError, true, true);
                                            throw new Exception(sMsg);
                                        }
                                        else
                                        {
                                            cAppUtils.AddLog("Fim da integração", "", cConst.ERPET2223, ref sLogError, true, false);
                                        }

                                        // Closed on success before reporting.
                                        Eticadata22.Eticadata22.pDisposeAPI();
                                    }
                                    else
                                    {
                                        // Init failure on the inventory path, result 12.
                                        iResult = 12;
                                        cAppUtils.AddLog("Erro a Inicializar a API", sMsg, cConst.ERPET2223, ref sLogError, true, true);
                                        throw new Exception(sMsg);
                                    }

                                    if (bAuto) pEndProcess(iResult);
                                    else
                                    {
                                        if (iResult == 0) cUtils.ShowInfo("Integração concluída com sucesso!", "Integração");
                                        else cUtils.ShowInfo(sMsg, "");
                                    }

                                    break;
                                // ERP 2 inventory. Because ERP 2 met the earlier condition, the
                                // lines here have the grouped, summed shape, loaded before the
                                // parameter query.
                                case 2:
                                    iResult = 0;
                                    cAppUtils.AddLog("A Inicializar a API", "", cConst.ERPPRI10, ref sLogError, true, false);
                                    // Takes only sMsg. Unlike the Eticadata inits, no connection
                                    // values from cAppUtils are passed.
                                    if (Primavera9.Primavera9.pInitAPI(ref sMsg))
                                    {
                                        oFechaAPI = Primavera9.Primavera9.pDisposeAPI;
                                        cAppUtils.AddLog("A iniciar a integração - " + cAppUtils.sCFType.ToUpper(), "", cConst.ERPPRI10, ref sLogError, true, false);
                                        // Receives the header table, the grouped lines and
                                        // eTipoContagem. No count code and no parameter value are
                                        // passed.
                                        Primavera9.Primavera9.pInventario(cAppUtils.dtkCabInventarios, cAppUtils.dtkLinInventarios, eTipoContagem, ref sMsg);


                                        // Any text in sMsg after pInventario fails the run with
                                        // result 2.
                                        if (sMsg != "")
                                        {
                                            iResult = 2;
                                            cAppUtils.AddLog("Erro na integração", sMsg, cConst.ERPPRI10, ref sLogError, true, true);
                                            throw new Exception(sMsg);
                                        }
                                        else
                                        {
                                            cAppUtils.AddLog("Fim da integração", "", cConst.ERPPRI10, ref sLogError, true, false);
                                        }

                                        // Disposed on success. On failure the catch calls the same
                                        // method through oFechaAPI.
                                        Primavera9.Primavera9.pDisposeAPI();
                                    }
                                    else
                                    {
                                        // Init failure, result 12.
                                        iResult = 12;
                                        cAppUtils.AddLog("Erro a Inicializar a API", sMsg, cConst.ERPPRI10, ref sLogError, true, true);
                                        throw new Exception(sMsg);
                                    }

                                    if (bAuto) pEndProcess(iResult);
                                    else cUtils.ShowInfo("Integração concluída com sucesso!", "Integração");

                                    break;
                                case 3:
                                    iResult = 0;
                                    cAppUtils.AddLog("A Inicializar a API", "", cConst.ERPSAGE100C, ref sLogError, true, false);
                                    // Sage100c init also takes only sMsg; a false return sets
                                    // result 12.
                                    if (Sage100c.Sage100c.pInitAPI(ref sMsg))
                                    {
                                        oFechaAPI = Sage100c.Sage100c.pDisposeAPI;
                                        cAppUtils.AddLog("A iniciar a integração - " + cAppUtils.sCFType.ToUpper(), "", cConst.ERPSAGE100C, ref sLogError, true, false);
                                        // By position, it passes the SETOR, MOEDA, count-code and
                                        // REGIME_IVA values (held in sCampoCodSerie,
                                        // sCampoCodStockDescrepante, sCodigoIDcontagem and
                                        // sCampoCodExercicio), then eTipoContagem. The lines have
                                        // the per-line shape.
                                        Sage100c.Sage100c.pInventario(cAppUtils.dtkCabInventarios, cAppUtils.dtkLinInventarios, sCampoCodSerie, sCampoCodStockDescrepante, sCodigoIDcontagem, sCampoCodExercicio, eTipoContagem, ref sMsg);
                                        if (sMsg != "")
                                        {
                                            iResult = 2;
                                            cAppUtils.AddLog("Erro na integração", sMsg, cConst.ERPSAGE100C, ref sLogError, true, true);
                                            throw new Exception(sMsg);
                                        }
                                        else
                                        {
                                            cAppUtils.AddLog("Fim da integração", "", cConst.ERPSAGE100C, ref sLogError, true, false);
                                        }
                                        // Disposed on success before reporting.
                                        Sage100c.Sage100c.pDisposeAPI();
                                    }
                                    else
                                    {
                                        iResult = 12;
                                        cAppUtils.AddLog("Erro a Inicializar a API", sMsg, cConst.ERPSAGE100C, ref sLogError, true, true);
                                        throw new Exception(sMsg);
                                    }

                                    if (bAuto) pEndProcess(iResult);
                                    else cUtils.ShowInfo("Integração concluída com sucesso!", "Integração");


                                    break;
                                // The Sendys branch has no init or dispose call, so oFechaAPI
                                // stays null and the catch has nothing to close. Its log calls
                                // pass the literal 6 where the other branches pass a cConst value.
                                case 4:
                                    iResult = 0;


                                    cAppUtils.AddLog("A iniciar a integração - " + cAppUtils.sCFType.ToUpper(), "", 6, ref sLogError, true, false);
                                    // Receives the MOEDA value and the count code, along with both
                                    // tables and eTipoContagem.
                                    Sendys.Sendys.pInventario(cAppUtils.dtkCabInventarios, cAppUtils.dtkLinInventarios, sCampoCodStockDescrepante, sCodigoIDcontagem, eTipoContagem, ref sMsg);

                                    // Any returned text fails the run with result 2.
                                    if (sMsg != "")
                                    {
                                        iResult = 2;
                                        cAppUtils.AddLog("Erro na integração", sMsg, 6, ref sLogError, true, true);
                                        throw new Exception(sMsg);
                                    }
                                    else
                                    {
                                        cAppUtils.AddLog("Fim da integração", "", 6, ref sLogError, true, false);
                                    }

                                    if (bAuto) pEndProcess(iResult);
                                    else cUtils.ShowInfo("Integração concluída com sucesso!", "Integração");

                                    break;
                                case 5:
                                    iResult = 0;
                                    cAppUtils.AddLog("A Inicializar a API", "", 7, ref sLogError, true, false);
                                    // Sage50c init takes only sMsg. Its log calls pass the literal
                                    // 7.
                                    if (Sage50c.Sage50c.pInitAPI(ref sMsg))
                                    {
                                        // Recorded right after the successful init.
                                        oFechaAPI = Sage50c.Sage50c.pDisposeAPI;
                                        cAppUtils.AddLog("A iniciar a integração - " + cAppUtils.sCFType.ToUpper(), "", 7, ref sLogError, true, false);
                                        // Passes the count code, the MOEDA value and the COD_LOTE
                                        // value (held in sCampoPermitirZero) along with the
                                        // per-line table.
                                        Sage50c.Sage50c.pInventario(cAppUtils.dtkCabInventarios, cAppUtils.dtkLinInventarios, sCodigoIDcontagem, sCampoCodStockDescrepante, sCampoPermitirZero, eTipoContagem, ref sMsg);
                                        if (sMsg != "")
                                        {
                                            iResult = 2;
                                            cAppUtils.AddLog("Erro na integração", sMsg, 7, ref sLogError, true, true);
                                            throw new Exception(sMsg);
                                        }
                                        else
                                        {
                                            cAppUtils.AddLog("Fim da integração", "", 7, ref sLogError, true, false);
                                        }

                                        // Disposed on success before reporting.
                                        Sage50c.Sage50c.pDisposeAPI();
                                    }
                                    else
                                    {
                                        iResult = 12;
                                        cAppUtils.AddLog("Erro a Inicializar a API", sMsg, 7, ref sLogError, true, true);
                                        throw new Exception(sMsg);
                                    }

                                    if (bAuto) pEndProcess(iResult);
                                    else cUtils.ShowInfo("Integração concluída com sucesso!", "Integração");

                                    break;
                                case 6:
                                    iResult = 0;
                                    cAppUtils.AddLog("A Inicializar a API", "", cConst.ERPPRI10PRIMAVERA, ref sLogError, true, false);
                                    // Primavera10 follows case 2: same call shape, logged under
                                    // cConst.ERPPRI10PRIMAVERA, and a pInventario that takes no
                                    // count code.
                                    if (Primavera10.Primavera10.pInitAPI(ref sMsg))
                                    {
                                        // Recorded right after Primavera10's init, as in the other
                                        // branches.
                                        oFechaAPI = Primavera10.Primavera10.pDisposeAPI;
                                        cAppUtils.AddLog("A iniciar a integração - " + cAppUtils.sCFType.ToUpper(), "", cConst.ERPPRI10PRIMAVERA, ref sLogError, true, false);
                                        // The lines here have the per-line shape, because 6 is not
                                        // among 2, 8 and 9 in the earlier query choice. Primavera9
                                        // in case 2 gets grouped lines instead.
                                        Primavera10.Primavera10.pInventario(cAppUtils.dtkCabInventarios, cAppUtils.dtkLinInventarios, eTipoContagem, ref sMsg);

                                        if (sMsg != "")
                                        {
                                            iResult = 2;
                                            cAppUtils.AddLog("Erro na integração", sMsg, cConst.ERPPRI10PRIMAVERA, ref sLogError, true, true);
                                            throw new Exception(sMsg);
                                        }
                                        else
                                        {
                                            cAppUtils.AddLog("Fim da integração", "", cConst.ERPPRI10PRIMAVERA, ref sLogError, true, false);
                                        }

                                        // Disposed on success before reporting.
                                        Primavera10.Primavera10.pDisposeAPI();
                                    }
                                    else
                                    {
                                        // Init failure, result 12.
                                        iResult = 12;
                                        cAppUtils.AddLog("Erro a Inicializar a API", sMsg, cConst.ERPPRI10PRIMAVERA, ref sLogError, true, true);
                                        throw new Exception(sMsg);
                                    }

                                    if (bAuto)
                                    {
                                        pEndProcess(iResult);
                                    }
                                    else cUtils.ShowInfo("Integração concluída com sucesso!", "Integração");

                                    break;
                            }
                        }
                        else
                        {
                            // No header row matched the stamp. No API is open yet, so the catch
                            // only reports; since iResult is 0, it logs again and reports 3.
                            sMsg = "Documento não encontrado!";
                            cAppUtils.AddLog(sMsg, sQuery, cConst.MAIN_METHOD, ref sLogError, true);
                            throw new Exception(sMsg);
                        }
                    }
                    else
                    {
                        // Receives ORDER_INTEGRATION. Values "0" to "3" choose the ORDER BY for
                        // the PIC, PAC, REC, PKT, OUT and LOAD modules.
                        string sOrdemIntegracao = "";

                        // Reads the parameters of the selected process: user-field integration
                        // names and types matched with LIKE, where % covers the field number, plus
                        // a list of named options. Unlike the other parameter queries, this one
                        // applies no ParameterType or APPCODE filter.
                        sQuery1 = "SELECT ParameterValue, ParameterID FROM u_Kapps_Parameters ";
                        // The process group is escaped with SqlLiteral; the ID patterns are
                        // constants.
                        sQuery1 = sQuery1 + "WHERE ParameterGroup = '" + SqlLiteral(cAppUtils.sProcessIDSelecionado) + "' ";
                        sQuery1 = sQuery1 + "and (";
                        sQuery1 = sQuery1 + "ParameterID LIKE 'CAB_USER_FIELD%_INTEGRATION_NAME' or ParameterID LIKE 'LIN_USER_FIELD%_INTEGRATION_NAME' or ParameterID LIKE 'CAB_USER_FIELD%_TYPE' or ParameterID LIKE 'LIN_USER_FIELD%_TYPE' ";
                        sQuery1 = sQuery1 + "or ParameterID in ('REPORT_NAME', 'NUMBER_COPIES', 'PRINT_DOCUMENT', 'CONTINUE_AT_ERROR', 'LINHA_MANTER', 'ORDER_INTEGRATION', 'GRIDFORSERIALNUMBERS', 'EXPEDICAO', 'WAVE_PICKING', 'STOCK_STATUS', 'CLOSE_PRIDOCLINEORIGEM', 'USE_SERIALNUMBER') ";
                        sQuery1 = sQuery1 + ")";

                        // Failure text in sMsg stops the run before any column list is built.
                        DataTable dtkNomeCampos = cDatabase.ERP_RunQryWithResult(sQuery1, out sMsg);

                        if (sMsg != "")
                        {
                            cAppUtils.AddLog("Erro a listar os dados dos campos de utilizador", sQuery1, cConst.MAIN_METHOD, ref sLogError, true, true);
                            throw new Exception(sMsg);
                        }

                        // Fifteen header-field names, fifteen line-field names and their thirty
                        // types. All start empty, so a field with no parameter row counts as not
                        // configured.
                        string sNUField1 = "";
                        string sNUField2 = "";
                        string sNUField3 = "";
                        string sNUField4 = "";
                        string sNUField5 = "";
                        string sNUField6 = "";
                        string sNUField7 = "";
                        string sNUField8 = "";
                        string sNUField9 = "";
                        string sNUField10 = "";
                        string sNUField11 = "";
                        string sNUField12 = "";
                        string sNUField13 = "";
                        string sNUField14 = "";
                        string sNUField15 = "";

                        string sNULField1 = "";
                        string sNULField2 = "";
                        string sNULField3 = "";
                        string sNULField4 = "";
                        string sNULField5 = "";
                        string sNULField6 = "";
                        string sNULField7 = "";
                        string sNULField8 = "";
                        string sNULField9 = "";
                        string sNULField10 = "";
                        string sNULField11 = "";
                        string sNULField12 = "";
                        string sNULField13 = "";
                        string sNULField14 = "";
                        string sNULField15 = "";

                        string sTypeFieldCab1 = "";
                        string sTypeFieldCab2 = "";
                        string sTypeFieldCab3 = "";
                        string sTypeFieldCab4 = "";
                        string sTypeFieldCab5 = "";
                        string sTypeFieldCab6 = "";
                        string sTypeFieldCab7 = "";
                        string sTypeFieldCab8 = "";
                        string sTypeFieldCab9 = "";
                        string sTypeFieldCab10 = "";
                        string sTypeFieldCab11 = "";
                        string sTypeFieldCab12 = "";
                        string sTypeFieldCab13 = "";
                        string sTypeFieldCab14 = "";
                        string sTypeFieldCab15 = "";

                        string sTypeFieldLin1 = "";
                        string sTypeFieldLin2 = "";
                        string sTypeFieldLin3 = "";
                        string sTypeFieldLin4 = "";
                        string sTypeFieldLin5 = "";
                        string sTypeFieldLin6 = "";
                        string sTypeFieldLin7 = "";
                        string sTypeFieldLin8 = "";
                        string sTypeFieldLin9 = "";
                        string sTypeFieldLin10 = "";
                        string sTypeFieldLin11 = "";
                        string sTypeFieldLin12 = "";
                        string sTypeFieldLin13 = "";
                        string sTypeFieldLin14 = "";
                        string sTypeFieldLin15 = "";

                        // Column fragments for the lines query. Every fragment starts with a
                        // comma, so both strings can be appended straight after a fixed column
                        // list.
                        string sCamposSelect = "";
                        string sCamposGroupBy = "";

                        // With no parameter rows the loop is skipped, and the fallback after it
                        // supplies all thirty empty user-field columns.
                        if (dtkNomeCampos != null && dtkNomeCampos.Rows.Count > 0)
                        {
                            foreach (DataRow oRw in dtkNomeCampos.Rows)
                            {
                                switch (oRw[1].ToString())
                                {
                                    // A configured name adds the real column to both SELECT and
                                    // GROUP BY. An empty name adds a constant empty varchar(1)
                                    // under the same alias, which GROUP BY does not need. Either
                                    // way the lines table gets a CabUserField1 column.
                                    case "CAB_USER_FIELD1_INTEGRATION_NAME":
                                        sNUField1 = oRw[0].ToString();
                                        if (sNUField1 != "")
                                        {
                                            sCamposSelect += ",CabUserField1";
                                            sCamposGroupBy += ",CabUserField1";
                                        }
                                        else
                                        {
                                            sCamposSelect += ", CAST('' as varchar(1)) as CabUserField1";
                                        }
                                        break;
                                    // Fields 2 to 15 repeat the same rule, each for its own column
                                    // number.
                                    case "CAB_USER_FIELD2_INTEGRATION_NAME":
                                        sNUField2 = oRw[0].ToString();
                                        if (sNUField2 != "")
                                        {
                                            sCamposSelect += ",CabUserField2";
                                            sCamposGroupBy += ",CabUserField2";
                                        }
                                        else
                                        {
                                            sCamposSelect += ", CAST('' as varchar(1)) as CabUserField2";
                                        }
                                        break;
                                    case "CAB_USER_FIELD3_INTEGRATION_NAME":
                                        sNUField3 = oRw[0].ToString();
                                        if (sNUField3 != "")
                                        {
                                            sCamposSelect += ",CabUserField3";
                                            sCamposGroupBy += ",CabUserField3";
                                        }
                                        else
                                        {
                                            sCamposSelect += ", CAST('' as varchar(1)) as CabUserField3";
                                        }
                                        break;
                                    case "CAB_USER_FIELD4_INTEGRATION_NAME":
                                        sNUField4 = oRw[0].ToString();
                                        if (sNUField4 != "")
                                        {
                                            sCamposSelect += ",CabUserField4";
                                            sCamposGroupBy += ",CabUserField4";
                                        }
                                        else
                                        {
                                            sCamposSelect += ", CAST('' as varchar(1)) as CabUserField4";
                                        }
                                        break;
                                    case "CAB_USER_FIELD5_INTEGRATION_NAME":
                                        sNUField5 = oRw[0].ToString();
                                        if (sNUField5 != "")
                                        {
                                            sCamposSelect += ",CabUserField5";
                                            sCamposGroupBy += ",CabUserField5";
                                        }
                                        else
                                        {
                                            sCamposSelect += ", CAST('' as varchar(1)) as CabUserField5";
                                        }
                                        break;
                                    case "CAB_USER_FIELD6_INTEGRATION_NAME":
                                        sNUField6 = oRw[0].ToString();
                                        if (sNUField6 != "")
                                        {
                                            sCamposSelect += ",CabUserField6";
                                            sCamposGroupBy += ",CabUserField6";
                                        }
                                        else
                                        {
                                            sCamposSelect += ", CAST('' as varchar(1)) as CabUserField6";
                                        }
                                        break;
                                    case "CAB_USER_FIELD7_INTEGRATION_NAME":
                                        sNUField7 = oRw[0].ToString();
                                        if (sNUField7 != "")
                                        {
                                            sCamposSelect += ",CabUserField7";
                                            sCamposGroupBy += ",CabUserField7";
                                        }
                                        else
                                        {
                                            sCamposSelect += ", CAST('' as varchar(1)) as CabUserField7";
                                        }
                                        break;
                                    case "CAB_USER_FIELD8_INTEGRATION_NAME":
                                        sNUField8 = oRw[0].ToString();
                                        if (sNUField8 != "")
                                        {
                                            sCamposSelect += ",CabUserField8";
                                            sCamposGroupBy += ",CabUserField8";
                                        }
                                        else
                                        {
                                            sCamposSelect += ", CAST('' as varchar(1)) as CabUserField8";
                                        }
                                        break;
                                    case "CAB_USER_FIELD9_INTEGRATION_NAME":
                                        sNUField9 = oRw[0].ToString();
                                        if (sNUField9 != "")
                                        {
                                            sCamposSelect += ",CabUserField9";
                                            sCamposGroupBy += ",CabUserField9";
                                        }
                                        else
                                        {
                                            sCamposSelect += ", CAST('' as varchar(1)) as CabUserField9";
                                        }
                                        break;
                                    case "CAB_USER_FIELD10_INTEGRATION_NAME":
                                        sNUField10 = oRw[0].ToString();
                                        if (sNUField10 != "")
                                        {
                                            sCamposSelect += ",CabUserField10";
                                            sCamposGroupBy += ",CabUserField10";
                                        }
                                        else
                                        {
                                            sCamposSelect += ", CAST('' as varchar(1)) as CabUserField10";
                                        }
                                        break;
                                    case "CAB_USER_FIELD11_INTEGRATION_NAME":
                                        sNUField11 = oRw[0].ToString();
                                        if (sNUField11 != "")
                                        {
                                            sCamposSelect += ",CabUserField11";
                                            sCamposGroupBy += ",CabUserField11";
                                        }
                                        else
                                        {
                                            sCamposSelect += ", CAST('' as varchar(1)) as CabUserField11";
                                        }
                                        break;
                                    case "CAB_USER_FIELD12_INTEGRATION_NAME":
                                        sNUField12 = oRw[0].ToString();
                                        if (sNUField12 != "")
                                        {
                                            sCamposSelect += ",CabUserField12";
                                            sCamposGroupBy += ",CabUserField12";
                                        }
                                        else
                                        {
                                            sCamposSelect += ", CAST('' as varchar(1)) as CabUserField12";
                                        }
                                        break;
                                    case "CAB_USER_FIELD13_INTEGRATION_NAME":
                                        sNUField13 = oRw[0].ToString();
                                        if (sNUField13 != "")
                                        {
                                            sCamposSelect += ",CabUserField13";
                                            sCamposGroupBy += ",CabUserField13";
                                        }
                                        else
                                        {
                                            sCamposSelect += ", CAST('' as varchar(1)) as CabUserField13";
                                        }
                                        break;
                                    case "CAB_USER_FIELD14_INTEGRATION_NAME":
                                        sNUField14 = oRw[0].ToString();
                                        if (sNUField14 != "")
                                        {
                                            sCamposSelect += ",CabUserField14";
                                            sCamposGroupBy += ",CabUserField14";
                                        }
                                        else
                                        {
                                            sCamposSelect += ", CAST('' as varchar(1)) as CabUserField14";
                                        }
                                        break;
                                    // Field 15 is the last one handled. An ID such as
                                    // CAB_USER_FIELD16_INTEGRATION_NAME still matches the LIKE
                                    // pattern, but it hits no case and is ignored.
                                    case "CAB_USER_FIELD15_INTEGRATION_NAME":
                                        sNUField15 = oRw[0].ToString();
                                        if (sNUField15 != "")
                                        {
                                            sCamposSelect += ",CabUserField15";
                                            sCamposGroupBy += ",CabUserField15";
                                        }
                                        else
                                        {
                                            sCamposSelect += ", CAST('' as varchar(1)) as CabUserField15";
                                        }
                                        break;

                                    // Line fields follow the same rule with LinUserFieldN columns.
                                    // Their names are later cleaned of [IPT_...] tokens before
                                    // they reach the array-based wrapper calls.
                                    case "LIN_USER_FIELD1_INTEGRATION_NAME":
                                        sNULField1 = oRw[0].ToString();
                                        if (sNULField1 != "")
                                        {
                                            sCamposSelect += ",LinUserField1";
                                            sCamposGroupBy += ",LinUserField1";
                                        }
                                        else
                                        {
                                            sCamposSelect += ", CAST('' as varchar(1)) as LinUserField1";
                                        }
                                        break;

                                    case "LIN_USER_FIELD2_INTEGRATION_NAME":
                                        sNULField2 = oRw[0].ToString();
                                        if (sNULField2 != "")
                                        {
                                            sCamposSelect += ",LinUserField2";
                                            sCamposGroupBy += ",LinUserField2";
                                        }
                                        else
                                        {
                                            sCamposSelect += ", CAST('' as varchar(1)) as LinUserField2";
                                        }
                                        break;
                                    case "LIN_USER_FIELD3_INTEGRATION_NAME":
                                        sNULField3 = oRw[0].ToString();
                                        if (sNULField3 != "")
                                        {
                                            sCamposSelect += ",LinUserField3";
                                            sCamposGroupBy += ",LinUserField3";
                                        }
                                        else
                                        {
                                            sCamposSelect += ", CAST('' as varchar(1)) as LinUserField3";
                                        }
                                        break;
                                    case "LIN_USER_FIELD4_INTEGRATION_NAME":
                                        sNULField4 = oRw[0].ToString();
                                        if (sNULField4 != "")
                                        {
                                            sCamposSelect += ",LinUserField4";
                                            sCamposGroupBy += ",LinUserField4";
                                        }
                                        else
                                        {
                                            sCamposSelect += ", CAST('' as varchar(1)) as LinUserField4";
                                        }
                                        break;
                                    case "LIN_USER_FIELD5_INTEGRATION_NAME":
                                        sNULField5 = oRw[0].ToString();
                                        if (sNULField5 != "")
                                        {
                                            sCamposSelect += ",LinUserField5";
                                            sCamposGroupBy += ",LinUserField5";
                                        }
                                        else
                                        {
                                            sCamposSelect += ", CAST('' as varchar(1)) as LinUserField5";
                                        }
                                        break;
                                    case "LIN_USER_FIELD6_INTEGRATION_NAME":
                                        sNULField6 = oRw[0].ToString();
                                        if (sNULField6 != "")
                                        {
                                            sCamposSelect += ",LinUserField6";
                                            sCamposGroupBy += ",LinUserField6";
                                        }
                                        else
                                        {
                                            sCamposSelect += ", CAST('' as varchar(1)) as LinUserField6";
                                        }
                                        break;
                                    case "LIN_USER_FIELD7_INTEGRATION_NAME":
                                        sNULField7 = oRw[0].ToString();
                                        if (sNULField7 != "")
                                        {
                                            sCamposSelect += ",LinUserField7";
                                            sCamposGroupBy += ",LinUserField7";
                                        }
                                        else
                                        {
                                            sCamposSelect += ", CAST('' as varchar(1)) as LinUserField7";
                                        }
                                        break;
                                    case "LIN_USER_FIELD8_INTEGRATION_NAME":
                                        sNULField8 = oRw[0].ToString();
                                        if (sNULField8 != "")
                                        {
                                            sCamposSelect += ",LinUserField8";
                                            sCamposGroupBy += ",LinUserField8";
                                        }
                                        else
                                        {
                                            sCamposSelect += ", CAST('' as varchar(1)) as LinUserField8";
                                        }
                                        break;
                                    case "LIN_USER_FIELD9_INTEGRATION_NAME":
                                        sNULField9 = oRw[0].ToString();
                                        if (sNULField9 != "")
                                        {
                                            sCamposSelect += ",LinUserField9";
                                            sCamposGroupBy += ",LinUserField9";
                                        }
                                        else
                                        {
                                            sCamposSelect += ", CAST('' as varchar(1)) as LinUserField9";
                                        }
                                        break;
                                    case "LIN_USER_FIELD10_INTEGRATION_NAME":
                                        sNULField10 = oRw[0].ToString();
                                        if (sNULField10 != "")
                                        {
                                            sCamposSelect += ",LinUserField10";
                                            sCamposGroupBy += ",LinUserField10";
                                        }
                                        else
                                        {
                                            sCamposSelect += ", CAST('' as varchar(1)) as LinUserField10";
                                        }
                                        break;
                                    case "LIN_USER_FIELD11_INTEGRATION_NAME":
                                        sNULField11 = oRw[0].ToString();
                                        if (sNULField11 != "")
                                        {
                                            sCamposSelect += ",LinUserField11";
                                            sCamposGroupBy += ",LinUserField11";
                                        }
                                        else
                                        {
                                            sCamposSelect += ", CAST('' as varchar(1)) as LinUserField11";
                                        }
                                        break;
                                    case "LIN_USER_FIELD12_INTEGRATION_NAME":
                                        sNULField12 = oRw[0].ToString();
                                        if (sNULField12 != "")
                                        {
                                            sCamposSelect += ",LinUserField12";
                                            sCamposGroupBy += ",LinUserField12";
                                        }
                                        else
                                        {
                                            sCamposSelect += ", CAST('' as varchar(1)) as LinUserField12";
                                        }
                                        break;
                                    case "LIN_USER_FIELD13_INTEGRATION_NAME":
                                        sNULField13 = oRw[0].ToString();
                                        if (sNULField13 != "")
                                        {
                                            sCamposSelect += ",LinUserField13";
                                            sCamposGroupBy += ",LinUserField13";
                                        }
                                        else
                                        {
                                            sCamposSelect += ", CAST('' as varchar(1)) as LinUserField13";
                                        }
                                        break;
                                    case "LIN_USER_FIELD14_INTEGRATION_NAME":
                                        sNULField14 = oRw[0].ToString();
                                        if (sNULField14 != "")
                                        {
                                            sCamposSelect += ",LinUserField14";
                                            sCamposGroupBy += ",LinUserField14";
                                        }
                                        else
                                        {
                                            sCamposSelect += ", CAST('' as varchar(1)) as LinUserField14";
                                        }
                                        break;
                                    case "LIN_USER_FIELD15_INTEGRATION_NAME":
                                        sNULField15 = oRw[0].ToString();
                                        if (sNULField15 != "")
                                        {
                                            sCamposSelect += ",LinUserField15";
                                            sCamposGroupBy += ",LinUserField15";
                                        }
                                        else
                                        {
                                            sCamposSelect += ", CAST('' as varchar(1)) as LinUserField15";
                                        }
                                        break;

                                    // TYPE

                                    case "CAB_USER_FIELD1_TYPE":
                                        // Types are stored lower-cased. They reach only the
                                        // wrapper arguments and do not change the SELECT.
                                        sTypeFieldCab1 = oRw[0].ToString().ToLower();
                                        break;

                                    case "CAB_USER_FIELD2_TYPE":
                                        sTypeFieldCab2 = oRw[0].ToString().ToLower();
                                        break;

                                    case "CAB_USER_FIELD3_TYPE":
                                        sTypeFieldCab3 = oRw[0].ToString().ToLower();
                                        break;

                                    case "CAB_USER_FIELD4_TYPE":
                                        sTypeFieldCab4 = oRw[0].ToString().ToLower();
                                        break;

                                    case "CAB_USER_FIELD5_TYPE":
                                        sTypeFieldCab5 = oRw[0].ToString().ToLower();
                                        break;

                                    case "CAB_USER_FIELD6_TYPE":
                                        sTypeFieldCab6 = oRw[0].ToString().ToLower();
                                        break;

                                    case "CAB_USER_FIELD7_TYPE":
                                        sTypeFieldCab7 = oRw[0].ToString().ToLower();
                                        break;

                                    case "CAB_USER_FIELD8_TYPE":
                                        sTypeFieldCab8 = oRw[0].ToString().ToLower();
                                        break;

                                    case "CAB_USER_FIELD9_TYPE":
                                        sTypeFieldCab9 = oRw[0].ToString().ToLower();
                                        break;

                                    case "CAB_USER_FIELD10_TYPE":
                                        sTypeFieldCab10 = oRw[0].ToString().ToLower();
                                        break;

                                    case "CAB_USER_FIELD11_TYPE":
                                        sTypeFieldCab11 = oRw[0].ToString().ToLower();
                                        break;

                                    case "CAB_USER_FIELD12_TYPE":
                                        sTypeFieldCab12 = oRw[0].ToString().ToLower();
                                        break;

                                    case "CAB_USER_FIELD13_TYPE":
                                        sTypeFieldCab13 = oRw[0].ToString().ToLower();
                                        break;

                                    case "CAB_USER_FIELD14_TYPE":
                                        sTypeFieldCab14 = oRw[0].ToString().ToLower();
                                        break;

                                    case "CAB_USER_FIELD15_TYPE":
                                        sTypeFieldCab15 = oRw[0].ToString().ToLower();
                                        break;

                                    // TYPE LINHAS


                                    case "LIN_USER_FIELD1_TYPE":
                                        // Line-field types are stored lower-cased, like the header
                                        // types.
                                        sTypeFieldLin1 = oRw[0].ToString().ToLower();
                                        break;

                                    case "LIN_USER_FIELD2_TYPE":
                                        sTypeFieldLin2 = oRw[0].ToString().ToLower();
                                        break;

                                    case "LIN_USER_FIELD3_TYPE":
                                        sTypeFieldLin3 = oRw[0].ToString().ToLower();
                                        break;

                                    case "LIN_USER_FIELD4_TYPE":
                                        sTypeFieldLin4 = oRw[0].ToString().ToLower();
                                        break;

                                    case "LIN_USER_FIELD5_TYPE":
                                        sTypeFieldLin5 = oRw[0].ToString().ToLower();
                                        break;

                                    case "LIN_USER_FIELD6_TYPE":
                                        sTypeFieldLin6 = oRw[0].ToString().ToLower();
                                        break;

                                    case "LIN_USER_FIELD7_TYPE":
                                        sTypeFieldLin7 = oRw[0].ToString().ToLower();
                                        break;

                                    case "LIN_USER_FIELD8_TYPE":
                                        sTypeFieldLin8 = oRw[0].ToString().ToLower();
                                        break;

                                    case "LIN_USER_FIELD9_TYPE":
                                        sTypeFieldLin9 = oRw[0].ToString().ToLower();
                                        break;

                                    case "LIN_USER_FIELD10_TYPE":
                                        sTypeFieldLin10 = oRw[0].ToString().ToLower();
                                        break;

                                    case "LIN_USER_FIELD11_TYPE":
                                        sTypeFieldLin11 = oRw[0].ToString().ToLower();
                                        break;

                                    case "LIN_USER_FIELD12_TYPE":
                                        sTypeFieldLin12 = oRw[0].ToString().ToLower();
                                        break;

                                    case "LIN_USER_FIELD13_TYPE":
                                        sTypeFieldLin13 = oRw[0].ToString().ToLower();
                                        break;

                                    case "LIN_USER_FIELD14_TYPE":
                                        sTypeFieldLin14 = oRw[0].ToString().ToLower();
                                        break;

                                    case "LIN_USER_FIELD15_TYPE":
                                        sTypeFieldLin15 = oRw[0].ToString().ToLower();
                                        break;



                                    // Same flag as in the inventory branch, here read from the
                                    // process group.
                                    case "GRIDFORSERIALNUMBERS":
                                        if (oRw[0].ToString() == "1") cAppUtils.bNumerosSerieGrelha = true;
                                        break;

                                    case "CONTINUE_AT_ERROR":
                                        // CONTINUE_AT_ERROR, LINHA_MANTER, WAVE_PICKING and
                                        // EXPEDICAO follow a one-way rule: "1" sets the cAppUtils
                                        // flag to true, and any other value leaves it untouched.
                                        if (oRw[0].ToString() == "1") cAppUtils.bContinua_AT_Error = true;
                                        break;
                                    case "ORDER_INTEGRATION":
                                        sOrdemIntegracao = oRw[0].ToString();
                                        break;
                                    case "LINHA_MANTER":
                                        if (oRw[0].ToString() == "1") cAppUtils.bLinha_Manter = true;
                                        break;
                                    case "WAVE_PICKING":
                                        if (oRw[0].ToString() == "1") cAppUtils.bProcessodeSeparacao = true;
                                        break;
                                    case "STOCK_STATUS":
                                        // Stored as read. An empty value is replaced by "DISP"
                                        // just after the loop.
                                        cAppUtils.sEstadoStock = oRw[0].ToString();
                                        break;
                                    case "REPORT_NAME":
                                        // The report name is stored as text without any check.
                                        cAppUtils.sNomeReport = oRw[0].ToString();
                                        break;
                                    case "NUMBER_COPIES":
                                        // short.Parse throws FormatException on an empty or
                                        // non-numeric value, and OverflowException outside -32768
                                        // to 32767. Either exception goes to the catch and ends
                                        // the run with result 3 before any API opens.
                                        cAppUtils.iNumeroCopias = short.Parse(oRw[0].ToString());
                                        break;
                                    case "PRINT_DOCUMENT":
                                        // PRINT_DOCUMENT is parsed the same way and fails the same
                                        // way.
                                        cAppUtils.iImprimeDocumento = short.Parse(oRw[0].ToString());
                                        break;
                                    case "EXPEDICAO":
                                        if (oRw[0].ToString() == "1") cAppUtils.GeraExpedicao = true;
                                        break;
                                    case "CLOSE_PRIDOCLINEORIGEM":
                                        // Stored as a parsed short, so the same parse failures
                                        // apply.
                                        cAppUtils.bFechaLinhaOrigemNoFinal = short.Parse(oRw[0].ToString());
                                        break;
                                    case "USE_SERIALNUMBER":
                                        // Unlike most flags here, this one is set both ways. Every
                                        // run that has a USE_SERIALNUMBER row overwrites the
                                        // previous value.
                                        if (oRw[0].ToString() == "1") cAppUtils.bProcessoUsaNumerosSerie = true; else cAppUtils.bProcessoUsaNumerosSerie = false;
                                        break;
                                }
                            }
                        }

                        // Defaults the stock status to "DISP" when STOCK_STATUS is absent or
                        // empty. A non-empty value carried over from an earlier run is kept.
                        if (cAppUtils.sEstadoStock == null || cAppUtils.sEstadoStock == "")
                        {
                            cAppUtils.sEstadoStock = "DISP";
                        }

                        // Runs only when not a single CAB_USER_FIELDn_INTEGRATION_NAME row came
                        // back; then all fifteen header columns are added as empty constants. When
                        // some rows exist, only those field numbers get a column.
                        if (!sCamposSelect.Contains("CabUserField")) sCamposSelect += ", CAST('' as varchar(1)) as CabUserField1, CAST('' as varchar(1)) as CabUserField2, CAST('' as varchar(1)) as CabUserField3, CAST('' as varchar(1)) as CabUserField4, CAST('' as varchar(1)) as CabUserField5, CAST('' as varchar(1)) as CabUserField6, CAST('' as varchar(1)) as CabUserField7, CAST('' as varchar(1)) as CabUserField8, CAST('' as varchar(1)) as CabUserField9, CAST('' as varchar(1)) as CabUserField10, CAST('' as varchar(1)) as CabUserField11, CAST('' as varchar(1)) as CabUserField12, CAST('' as varchar(1)) as CabUserField13, CAST('' as varchar(1)) as CabUserField14, CAST('' as varchar(1)) as CabUserField15";
                        // Same fallback for the fifteen line columns, checked independently of the
                        // header columns.
                        if (!sCamposSelect.Contains("LinUserField")) sCamposSelect += ", CAST('' as varchar(1)) as LinUserField1, CAST('' as varchar(1)) as LinUserField2, CAST('' as varchar(1)) as LinUserField3, CAST('' as varchar(1)) as LinUserField4, CAST('' as varchar(1)) as LinUserField5, CAST('' as varchar(1)) as LinUserField6, CAST('' as varchar(1)) as LinUserField7, CAST('' as varchar(1)) as LinUserField8, CAST('' as varchar(1)) as LinUserField9, CAST('' as varchar(1)) as LinUserField10, CAST('' as varchar(1)) as LinUserField11, CAST('' as varchar(1)) as LinUserField12, CAST('' as varchar(1)) as LinUserField13, CAST('' as varchar(1)) as LinUserField14, CAST('' as varchar(1)) as LinUserField15";

                        // General options shared by all processes under APPCODE 'SYT'. They set
                        // cAppUtils flags and the reservation value.
                        string sQueryParametros = "SELECT par.ParameterValue, par.ParameterID ";
                        sQueryParametros += "FROM u_Kapps_Parameters par ";
                        sQueryParametros += "WHERE par.ParameterID IN('LINHA_ESPECIAL','LINHA_COMENTARIO', 'LINHA_COMENTARIO_POS','LINHA_PORTES', 'RESERVA_QUANTIDADES', 'IGNORE_PROFIT_MARGIN', 'INSTORE_USEWEIGHT', 'OUTSTORE_USEWEIGHT', 'STOCK_CTRL') ";
                        sQueryParametros += "and par.ParameterType = 'GENERAL' ";
                        sQueryParametros += "and par.APPCODE = 'SYT'";

                        DataTable dtkPars = cDatabase.ERP_RunQryWithResult(sQueryParametros, out sMsg);

                        if (sMsg != "")
                        {
                            cAppUtils.AddLog("Erro a verificar os parâmetros do utilizador!", sQueryParametros, cConst.MAIN_METHOD, ref sLogError, true, true);
                            // A failure here stops the run before the lines query.
                            throw new Exception(sMsg);
                        }

                        foreach (DataRow oRow in dtkPars.Rows)
                        {
                            switch (oRow[1].ToString())
                            {
                                case "LINHA_ESPECIAL":
                                    // LINHA_ESPECIAL, LINHA_COMENTARIO, LINHA_PORTES and
                                    // IGNORE_PROFIT_MARGIN only ever turn their flag on, with "1".
                                    if (oRow[0].ToString() == "1") cAppUtils.bLinhaEspecial = true;
                                    break;
                                case "LINHA_COMENTARIO":
                                    if (oRow[0].ToString() == "1") cAppUtils.bLinhaComentario = true;
                                    break;
                                case "LINHA_COMENTARIO_POS":
                                    // Set both ways: "0" makes bPosicaoLinhasComentario_Antes
                                    // true, and anything else makes it false.
                                    if (oRow[0].ToString() == "0") cAppUtils.bPosicaoLinhasComentario_Antes = true; else cAppUtils.bPosicaoLinhasComentario_Antes = false;
                                    break;
                                case "LINHA_PORTES":
                                    if (oRow[0].ToString() == "1") cAppUtils.bLinhaPortes = true;
                                    break;
                                case "STOCK_CTRL":
                                    // Only "0" changes the flag, and only to false. Other values
                                    // leave whatever cAppUtils already holds.
                                    if (oRow[0].ToString() == "0") cAppUtils.bPermiteStocksNegativos = false;
                                    break;
                                case "RESERVA_QUANTIDADES":
                                    // Kept as the raw string. The Primavera9 and Primavera10
                                    // pDocVendas calls receive it.
                                    cAppUtils.sReserva = oRow[0].ToString();
                                    break;
                                case "IGNORE_PROFIT_MARGIN":
                                    if (oRow[0].ToString() == "1") cAppUtils.bIgnoraMargemMinima = true;
                                    break;
                                case "INSTORE_USEWEIGHT":
                                    // INSTORE_USEWEIGHT turns its flag off with "0", while
                                    // OUTSTORE_USEWEIGHT turns its flag on with "1".
                                    if (oRow[0].ToString() == "0") cAppUtils.bInStoreUseWeigth = false;
                                    break;
                                case "OUTSTORE_USEWEIGHT":
                                    if (oRow[0].ToString() == "1") cAppUtils.bOutStoreUseWeigth = true;
                                    break;
                            }
                        }

                        // VERIFICAR SE O DOCUMENTO EXISTE NA TABELA DO UTILIZADOR
                        sQuery = "SELECT StampBo,StampBi,StampLin,Ref,Description,SUM(Qty) AS Qty,Lot,Serial,MovDate,DocType,DocNumber,Process,Validade,Warehouse,Location,ExternalDocNum,EntityType,EntityNumber,InternalStampDoc,UnitPrice,QtyUM,SUM(Qty2) AS Qty2,Qty2UM,WarehouseOut,LocationOut,MovTime,OriLineNumber,LineClose" + sCamposSelect + ",DeliveryCustomer, DeliveryCode, ProductionDate ";
                        // Qty, Qty2 and NetWeight are summed across lines that are identical in
                        // every other selected column, so duplicate scans merge into one row.
                        // UsaPeso and TipoNumeroSerie are per-article lookups in v_Kapps_Articles.
                        // ISNULL inside the subquery gives 0 for a NULL UseWeight, but a Ref
                        // missing from the view yields NULL for both columns.
                        sQuery += ",SUM(NetWeight) as PesoTotal,  (SELECT ISNULL(UseWeight,0) FROM v_Kapps_Articles WHERE code=u_Kapps_DossierLin.Ref) AS UsaPeso ";
                        sQuery += ",(SELECT UseSerialNumber FROM v_Kapps_Articles WHERE code = u_Kapps_DossierLin.Ref) AS TipoNumeroSerie ";
                        sQuery += "FROM u_Kapps_DossierLin (NOLOCK) ";

                        if (cAppUtils.sDocTipo.ToUpper() == "DCO")
                        {
                            // A DCO can cover several dossiers: sInternalStamp is a comma list
                            // that SqlInList turns into quoted literals, for example "'B1', B2"
                            // becomes 'B1','B2'. Status 'A' is required only on this path.
                            sQuery += "WHERE StampBo IN (" + SqlInList(cAppUtils.sInternalStamp) + ") and Status = 'A' and Integrada = 'N' and TerminalID = '" + SqlLiteral(cAppUtils.sTerminalID) + "' ";

                        }
                        else
                        {
                            // Other types match a single InternalStampDoc. Both paths require
                            // Integrada 'N' and this terminal's TerminalID, so lines captured on
                            // another terminal are not selected.
                            sQuery += "WHERE InternalStampDoc = '" + SqlLiteral(cAppUtils.sInternalStamp) + "' and Integrada = 'N' and TerminalID = '" + SqlLiteral(cAppUtils.sTerminalID) + "' ";
                        }

                        // Validação das Expedições
                        // Consideração da Loading OrderID
                        if (cAppUtils.sModulo == "LOAD" && cAppUtils.LoadNr > 0)
                        {
                            // LoadNr is an integer appended without quotes. This filter applies
                            // only to the LOAD module with a positive number.
                            sQuery += "and LoadNr=" + cAppUtils.LoadNr.ToString() + " ";
                        }

                        // GROUP BY lists every non-aggregated column, including the real
                        // user-field columns from sCamposGroupBy. The constant empty columns need
                        // no entry.
                        sQuery += "GROUP BY StampBo,StampBi,StampLin,Ref,Description,Lot,Serial,MovDate,DocType,DocNumber,Process,Validade,Warehouse,Location,ExternalDocNum,EntityType,EntityNumber,InternalStampDoc,UnitPrice,QtyUM,Qty2UM,WarehouseOut,LocationOut,MovTime,OriLineNumber,LineClose" + sCamposGroupBy + ",DeliveryCustomer, DeliveryCode, ProductionDate ";

                        switch (cAppUtils.sModulo)
                        {
                            case "PIC":
                            case "PAC":
                            case "REC":
                            case "PKT":
                            case "OUT":
                            case "LOAD":
                                // An ORDER_INTEGRATION value outside "0" to "3", including an
                                // empty one, appends no ORDER BY, and rows come back in whatever
                                // order SQL Server returns them.
                                switch (sOrdemIntegracao)
                                {
                                    case "0":
                                        sQuery += "ORDER BY StampBo, MovDate,MovTime";
                                        break;
                                    case "1":
                                        sQuery += "ORDER BY StampBo, OriLineNumber, Lot, Serial, MovDate,MovTime";
                                        break;
                                    case "2":
                                        sQuery += "ORDER BY StampBo, Ref, Lot, Serial, Location, MovDate, MovTime";
                                        break;
                                    case "3":
                                        sQuery += "ORDER BY StampBo, Description, Lot, Serial, Location, MovDate, MovTime";
                                        break;
                                }
                                break;
                            default:
                                // Other modules sort by StampBo, then MovDate and MovTime, when
                                // cAppUtils.ERP equals cAppUtils.ERPType.Eticadata19. Otherwise
                                // they sort by StampBo and StampLin.
                                if (cAppUtils.ERP == cAppUtils.ERPType.Eticadata19)
                                {
                                    sQuery += "ORDER BY StampBo, MovDate,MovTime";
                                }
                                else
                                {
                                    sQuery += "ORDER BY StampBo, StampLin";
                                }
                                break;
                        }


                        // Logs the lines query text before running it.
                        cAppUtils.AddLog("A listar os dados para integrar", sQuery, cConst.MAIN_METHOD, ref sLogError, true);

                        // The lines table is shared through cAppUtils.dtklinhas and passed to
                        // every document call below.
                        cAppUtils.dtklinhas = cDatabase.ERP_RunQryWithResult(sQuery, out sMsg);

                        if (sMsg != "")
                        {
                            cAppUtils.AddLog("Erro a  listar os dados para integrar", sQuery, cConst.MAIN_METHOD, ref sLogError, true, true);
                            throw new Exception(sMsg);
                        }

                        // If there are no lines for this stamp and terminal, the ERP work is
                        // skipped entirely and the else near the end reports pEndProcess(1).
                        if (cAppUtils.dtklinhas != null && cAppUtils.dtklinhas.Rows.Count > 0)
                        {
                            // Arrays built from the locals, so for wrapper calls that take arrays,
                            // index 0 is field 1.
                            string[] sNomeCampoCabecalho = { sNUField1, sNUField2, sNUField3, sNUField4, sNUField5, sNUField6, sNUField7, sNUField8, sNUField9, sNUField10, sNUField11, sNUField12, sNUField13, sNUField14, sNUField15 };
                            string[] sNomeCampoLinha = { sNULField1, sNULField2, sNULField3, sNULField4, sNULField5, sNULField6, sNULField7, sNULField8, sNULField9, sNULField10, sNULField11, sNULField12, sNULField13, sNULField14, sNULField15 };

                            // Loops exactly 15 times to match the fixed array length. A sixteenth
                            // field would need the arrays, the locals and this bound to grow
                            // together.
                            for (int i = 0; i < 15; i++)
                            {
                                // Each line-field name is upper-cased and stripped of [IPT_REF],
                                // [IPT_LOT] and [IPT_QUANTITY]; for example "Campo[IPT_LOT]"
                                // becomes "CAMPO". Only the array changes. The sNULFieldN locals
                                // keep their original text, and those are what Eticadata19's
                                // pDocVenda and the index checks below receive.
                                sNomeCampoLinha[i] = sNomeCampoLinha[i].ToUpper().Replace("[IPT_REF]", "");
                                sNomeCampoLinha[i] = sNomeCampoLinha[i].ToUpper().Replace("[IPT_LOT]", "");
                                sNomeCampoLinha[i] = sNomeCampoLinha[i].ToUpper().Replace("[IPT_QUANTITY]", "");
                            }

                            // Types are copied unchanged into arrays; no token cleanup applies to
                            // them.
                            string[] sTypeFieldCabecalho = { sTypeFieldCab1, sTypeFieldCab2, sTypeFieldCab3, sTypeFieldCab4, sTypeFieldCab5, sTypeFieldCab6, sTypeFieldCab7, sTypeFieldCab8, sTypeFieldCab9, sTypeFieldCab10, sTypeFieldCab11, sTypeFieldCab12, sTypeFieldCab13, sTypeFieldCab14, sTypeFieldCab15 };
                            string[] sTypeFieldLinha = { sTypeFieldLin1, sTypeFieldLin2, sTypeFieldLin3, sTypeFieldLin4, sTypeFieldLin5, sTypeFieldLin6, sTypeFieldLin7, sTypeFieldLin8, sTypeFieldLin9, sTypeFieldLin10, sTypeFieldLin11, sTypeFieldLin12, sTypeFieldLin13, sTypeFieldLin14, sTypeFieldLin15 };

                            // Second dispatch on the ERP code, this time for ordinary documents.
                            // As in the inventory switch, a code without a case does nothing and
                            // reports nothing.
                            switch (int.Parse(cAppUtils.ERP))
                            {
                                case 8:
                                    iResult = 0;
                                    try
                                    {
                                        // Each of the first ten line-field names must be numeric.
                                        // short.Parse throws on text, and the parsed value is
                                        // discarded, so this block only validates. Fields 11 to 15
                                        // are not checked. A failure is caught right here and
                                        // rethrown with result 15.
                                        if (sNULField1 != "") { short i = short.Parse(sNULField1); }
                                        if (sNULField2 != "") { short i = short.Parse(sNULField2); }
                                        if (sNULField3 != "") { short i = short.Parse(sNULField3); }
                                        if (sNULField4 != "") { short i = short.Parse(sNULField4); }
                                        if (sNULField5 != "") { short i = short.Parse(sNULField5); }
                                        if (sNULField6 != "") { short i = short.Parse(sNULField6); }
                                        if (sNULField7 != "") { short i = short.Parse(sNULField7); }
                                        if (sNULField8 != "") { short i = short.Parse(sNULField8); }
                                        if (sNULField9 != "") { short i = short.Parse(sNULField9); }
                                        if (sNULField10 != "") { short i = short.Parse(sNULField10); }
                                    }
                                    catch (Exception oEx)
                                    {
                                        iResult = 15;
                                        // The message adds the parse exception's own text on a new
                                        // line.
                                        sMsg = "[Linha: Nome do campo de utilizador onde vai integrar] em vez do nome tem que indicar o index de 1 a 10" + Environment.NewLine + oEx.Message;
                                        cAppUtils.AddLog("Erro no Parâmetro", sMsg, cConst.ERPET19, ref sLogError, true, true);
                                        throw new Exception(sMsg);
                                    }

                                    cAppUtils.AddLog("A Inicializar a API", "", cConst.ERPET19, ref sLogError, true, false);
                                    // Init runs only after the field check, so a bad index never
                                    // opens the API. A failed init sets result 14 in the else.
                                    if (Eticadata19.Eticadata19.pInitAPI(cAppUtils.SERVIDOR, cAppUtils.BDSISTEMA, cAppUtils.UTILIZADOR_SQL, cAppUtils.PASSWORD_SQL, cAppUtils.UTILIZADOR_ERP, cAppUtils.PASSWORD_ERP, cAppUtils.CODIGO_EMPRESA, ref sMsg))
                                    {
                                        oFechaAPI = Eticadata19.Eticadata19.pDisposeAPI;
                                        cAppUtils.AddLog("A verificar o tipo de documento a integrar", "", cConst.ERPET19, ref sLogError, true, false);
                                        // Works out the document family from cAppUtils.sTipoDoc
                                        // and writes sCFType and the sales, order, purchase and
                                        // stock flags back through ref. Its sMsg is not tested
                                        // directly; the sCFType check below decides whether to
                                        // continue.
                                        Eticadata19.Eticadata19.pTipoDocIntegrar(cAppUtils.sTipoDoc, ref cAppUtils.sCFType, ref cAppUtils.bVendas, ref cAppUtils.bEncomendas, ref cAppUtils.bCompras, ref cAppUtils.bStock, ref sMsg);

                                        // Passed to the order and purchase calls. It stays false
                                        // for every type except DCO.
                                        bool bLastLine = false;

                                        if (cAppUtils.sDocTipo.ToUpper() == "DCO")
                                        {
                                            // Counts pending lines of these dossiers on this
                                            // terminal whose LineClose is 0. With three such lines
                                            // the count is 3 and bLastLine stays false; only a
                                            // count of 0 sets it true.
                                            sQuery = "SELECT COUNT(Integrada) FROM u_Kapps_DossierLin WHERE stampbo IN(" + SqlInList(cAppUtils.sInternalStamp) + ") and Status = 'A' and Integrada = 'N' and LineClose = 0 and TerminalID = '" + SqlLiteral(cAppUtils.sTerminalID) + "'";

                                            // The out parameter replaces the sMsg left by
                                            // pTipoDocIntegrar.
                                            DataTable dtkLinhas = cDatabase.ERP_RunQryWithResult(sQuery, out sMsg);

                                            // A null table leaves bLastLine false.
                                            if (dtkLinhas != null)
                                            {
                                                // COUNT always returns exactly one row, so Rows[0]
                                                // exists whenever the table is not null.
                                                if (cConversions.sysStringToInt(dtkLinhas.Rows[0][0].ToString()) == 0) bLastLine = true;
                                            }

                                            dtkLinhas = null;
                                        }

                                        // Only C, F and S are integrated for this ERP. Any other
                                        // sCFType sets result 11 and throws with the message left
                                        // by the calls above.
                                        if ((cAppUtils.sCFType.ToUpper() == "C") || (cAppUtils.sCFType.ToUpper() == "F") || (cAppUtils.sCFType.ToUpper() == "S"))
                                        {
                                            cAppUtils.AddLog("A iniciar a integração", "", cConst.ERPET19, ref sLogError, true, false);
                                            if (cAppUtils.sCFType.ToUpper() == "C")
                                            {
                                                // bEncomendas is tested before bVendas, so a type
                                                // flagged as both goes to the customer-order call.
                                                // When neither flag is set nothing is called, and
                                                // the check below sees whatever sMsg already held.
                                                if (cAppUtils.bEncomendas)
                                                {
                                                    cAppUtils.Elapsed_Time(10, "Cab Ini - pDocEncomendaCliente ");
                                                    // The customer-order call gets the cleaned name
                                                    // arrays, both type arrays and bLastLine.
                                                    Eticadata19.Eticadata19.pDocEncomendaCliente(cAppUtils.dtklinhas, bLastLine, sNomeCampoCabecalho, sNomeCampoLinha, sTypeFieldCabecalho, sTypeFieldLinha, ref sMsg);
                                                    cAppUtils.Elapsed_Time(11, "Cab fim");
                                                }
                                                else if (cAppUtils.bVendas)
                                                {
                                                    cAppUtils.Elapsed_Time(10, "Cab Ini - pDocVenda ");
                                                    // This call takes the fields as separate arguments,
                                                    // and only numbers 1 to 10. Fields 11 to 15 and the
                                                    // cleaned arrays are not passed.
                                                    Eticadata19.Eticadata19.pDocVenda(cAppUtils.dtklinhas, sNUField1, sNUField2, sNUField3, sNUField4, sNUField5, sNUField6, sNUField7, sNUField8, sNUField9, sNUField10, sNULField1, sNULField2, sNULField3, sNULField4, sNULField5, sNULField6, sNULField7, sNULField8, sNULField9, sNULField10, sTypeFieldCab1, sTypeFieldCab2, sTypeFieldCab3, sTypeFieldCab4, sTypeFieldCab5, sTypeFieldCab6, sTypeFieldCab7, sTypeFieldCab8, sTypeFieldCab9, sTypeFieldCab10, sTypeFieldLin1, sTypeFieldLin2, sTypeFieldLin3, sTypeFieldLin4, sTypeFieldLin5, sTypeFieldLin6, sTypeFieldLin7, sTypeFieldLin8, sTypeFieldLin9, sTypeFieldLin10, bLastLine, ref sMsg);
                                                    cAppUtils.Elapsed_Time(11, "Cab fim");

                                                }

                                                if (sMsg != "")
                                                {
                                                    // Result 3 is used for every document failure on
                                                    // this ERP.
                                                    iResult = 3;
                                                    cAppUtils.AddLog("Erro na integração", sMsg, cConst.ERPET19, ref sLogError, true, true);
                                                    throw new Exception(sMsg);
                                                }
                                                else
                                                {
                                                    cAppUtils.AddLog("Fim da integração", "", cConst.ERPET19, ref sLogError, true, false);
                                                }
                                            }
                                            else if (cAppUtils.sCFType.ToUpper() == "F")
                                            {
                                                // Orders take precedence over purchases. If neither
                                                // flag is set, nothing is called.
                                                if (cAppUtils.bEncomendas) Eticadata19.Eticadata19.pDocEncomendaFornecedor(cAppUtils.dtklinhas, bLastLine, sNomeCampoCabecalho, sNomeCampoLinha, sTypeFieldCabecalho, sTypeFieldLinha, ref sMsg);
                                                else if (cAppUtils.bCompras) Eticadata19.Eticadata19.pDocCompra(cAppUtils.dtklinhas, bLastLine, sNomeCampoCabecalho, sNomeCampoLinha, sTypeFieldCabecalho, sTypeFieldLinha, ref sMsg);

                                                if (sMsg != "")
                                                {
                                                    iResult = 3;
                                                    cAppUtils.AddLog("Erro na integração", sMsg, cConst.ERPET19, ref sLogError, true, true);
                                                    throw new Exception(sMsg);
                                                }
                                                else
                                                {
                                                    cAppUtils.AddLog("Fim da integração", "", cConst.ERPET19, ref sLogError, true, false);
                                                }
                                            }
                                            else if (cAppUtils.sCFType.ToUpper() == "S")
                                            {
                                                // Pedir tipo de processo e validar o mesmo para saber onde deve escrever
                                                if (cAppUtils.bStock)
                                                {
                                                    // GetTipoProcesso decides between the two-part
                                                    // transfer ("TRANSF") and an ordinary stock
                                                    // document. Any other string, including an empty
                                                    // one, goes to pDocStock.
                                                    string sTypeProcess = cAppUtils.GetTipoProcesso();

                                                    if (sTypeProcess == "TRANSF")
                                                    {
                                                        // The transfer call takes no bLastLine.
                                                        Eticadata19.Eticadata19.pDocTRANSF2P(cAppUtils.dtklinhas, sNomeCampoCabecalho, sNomeCampoLinha, sTypeFieldCabecalho, sTypeFieldLinha, ref sMsg);
                                                    }
                                                    else
                                                    {
                                                        Eticadata19.Eticadata19.pDocStock(cAppUtils.dtklinhas, sNomeCampoCabecalho, sNomeCampoLinha, sTypeFieldCabecalho, sTypeFieldLinha, ref sMsg);
                                                    }
                                                }

                                                if (sMsg != "")
                                                {
                                                    iResult = 3;
                                                    cAppUtils.AddLog("Erro na integração", sMsg, cConst.ERPET19, ref sLogError, true, true);
                                                    throw new Exception(sMsg);
                                                }
                                                else
                                                {
                                                    cAppUtils.AddLog("Fim da integração", "", cConst.ERPET19, ref sLogError, true, false);
                                                }
                                            }
                                            else cAppUtils.AddLog("Erro na integração - Documento não autorizado", cAppUtils.sCFType.ToUpper(), cConst.ERPET19, ref sLogError, true, true);

                                            // After a DCO integration of customer or supplier
                                            // documents, sFecha "F" triggers
                                            // AnularQuantidadesPendentes for each dossier in the
                                            // stamp list.
                                            if (cAppUtils.sFecha == "F" && cAppUtils.sDocTipo.ToUpper() == "DCO" && (cAppUtils.sCFType.ToUpper() == "C" || cAppUtils.sCFType.ToUpper() == "F"))
                                            {
                                                string sDossier;
                                                // Splits the stamp list on commas and strips single
                                                // quotes: "'D1','D2'" gives D1 and D2. Spaces are
                                                // not trimmed, so "'D1', 'D2'" yields " D2" for the
                                                // second entry.
                                                string[] sListaDossiers = cAppUtils.sInternalStamp.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                                foreach (string x in sListaDossiers)
                                                {
                                                    sDossier = x.Replace("'", "");
                                                    Eticadata19.Eticadata19.AnularQuantidadesPendentes(sDossier);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Result 11 for an unrecognised document family.
                                            iResult = 11;
                                            cAppUtils.AddLog("Erro ao verificar o tipo de documento", sMsg, cConst.ERPET19, ref sLogError, true, true);
                                            throw new Exception(sMsg);
                                        }

                                        // Disposed on success before reporting.
                                        Eticadata19.Eticadata19.pDisposeAPI();
                                    }
                                    else
                                    {
                                        // Result 14 marks an init failure on the document path;
                                        // the inventory path uses 12 for the same condition.
                                        iResult = 14;
                                        cAppUtils.AddLog("Erro a Inicializar a API", sMsg, cConst.ERPET19, ref sLogError, true, true);
                                        throw new Exception(sMsg);
                                    }
                                    if (bAuto) pEndProcess(iResult);
                                    else cUtils.ShowInfo("Integração concluída com sucesso!", "Integração");


                                    break;
                                // Same flow as case 8, through Eticadata22.
                                case 9:
                                    iResult = 0;
                                    try
                                    {
                                        // Differs from case 8: field 1 may contain
                                        // "strCodProjecto" and field 2 "intProjectLine", and such
                                        // values skip the numeric check.
                                        if (sNULField1 != "" && !sNULField1.Contains("strCodProjecto")) { short i = short.Parse(sNULField1); }
                                        if (sNULField2 != "" && !sNULField2.Contains("intProjectLine")) { short i = short.Parse(sNULField2); }
                                        if (sNULField3 != "") { short i = short.Parse(sNULField3); }
                                        if (sNULField4 != "") { short i = short.Parse(sNULField4); }
                                        if (sNULField5 != "") { short i = short.Parse(sNULField5); }
                                        if (sNULField6 != "") { short i = short.Parse(sNULField6); }
                                        if (sNULField7 != "") { short i = short.Parse(sNULField7); }
                                        if (sNULField8 != "") { short i = short.Parse(sNULField8); }
                                        if (sNULField9 != "") { short i = short.Parse(sNULField9); }
                                        if (sNULField10 != "") { short i = short.Parse(sNULField10); }
                                    }
                                    catch (Exception oEx)
                                    {
                                        iResult = 15;
                                        sMsg = "[Linha: Nome do campo de utilizador onde vai integrar] em vez do nome tem que indicar o index de 1 a 10" + Environment.NewLine + oEx.Message;
                                        cAppUtils.AddLog("Erro no Parâmetro", sMsg, cConst.ERPET2223, ref sLogError, true, true);
                                        throw new Exception(sMsg);
                                    }

                                    cAppUtils.AddLog("A Inicializar a API", "", cConst.ERPET2223, ref sLogError, true, false);
                                    // A failed init sets result 14, as in case 8.
                                    if (Eticadata22.Eticadata22.pInitAPI(cAppUtils.SERVIDOR, cAppUtils.BDSISTEMA, cAppUtils.UTILIZADOR_SQL, cAppUtils.PASSWORD_SQL, cAppUtils.UTILIZADOR_ERP, cAppUtils.PASSWORD_ERP, cAppUtils.CODIGO_EMPRESA, ref sMsg))
                                    {
                                        oFechaAPI = Eticadata22.Eticadata22.pDisposeAPI;
                                        cAppUtils.AddLog("A verificar o tipo de documento a integrar", "", cConst.ERPET2223, ref sLogError, true, false);
                                        // Same signature and use as the Eticadata19 type check.
                                        Eticadata22.Eticadata22.pTipoDocIntegrar(cAppUtils.sTipoDoc, ref cAppUtils.sCFType, ref cAppUtils.bVendas, ref cAppUtils.bEncomendas, ref cAppUtils.bCompras, ref cAppUtils.bStock, ref sMsg);

                                        bool bLastLine = false;

                                        if (cAppUtils.sDocTipo.ToUpper() == "DCO")
                                        {
                                            // Same last-line count as in case 8.
                                            sQuery = "SELECT COUNT(Integrada) FROM u_Kapps_DossierLin WHERE stampbo IN(" + SqlInList(cAppUtils.sInternalStamp) + ") and Status = 'A' and Integrada = 'N' and LineClose = 0 and TerminalID = '" + SqlLiteral(cAppUtils.sTerminalID) + "'";

                                            DataTable dtkLinhas = cDatabase.ERP_RunQryWithResult(sQuery, out sMsg);

                                            if (dtkLinhas != null)
                                            {
                                                // Only a count of 0 sets bLastLine.
                                                if (cConversions.sysStringToInt(dtkLinhas.Rows[0][0].ToString()) == 0) bLastLine = true;
                                            }

                                            dtkLinhas = null;
                                        }


                                        if ((cAppUtils.sCFType.ToUpper() == "C") || (cAppUtils.sCFType.ToUpper() == "F") || (cAppUtils.sCFType.ToUpper() == "S"))
                                        {
                                            cAppUtils.AddLog("A iniciar a integração", "", cConst.ERPET2223, ref sLogError, true, false);
                                            if (cAppUtils.sCFType.ToUpper() == "C")
                                            {
                                                if (cAppUtils.bEncomendas)
                                                {
                                                    cAppUtils.Elapsed_Time(10, "Cab Ini - pDocEncomendaCliente ");
                                                    Eticadata22.Eticadata22.pDocEncomendaCliente(cAppUtils.dtklinhas, bLastLine, sNomeCampoCabecalho, sNomeCampoLinha, sTypeFieldCabecalho, sTypeFieldLinha, ref sMsg);
                                                    cAppUtils.Elapsed_Time(11, "Cab fim");
                                                }
                                                else if (cAppUtils.bVendas)
                                                {
                                                    cAppUtils.Elapsed_Time(10, "Cab Ini - pDocVenda ");
                                                    // Unlike the Eticadata19 version, this pDocVenda
                                                    // takes the same array arguments as the other
                                                    // document calls, so all fifteen fields and the
                                                    // cleaned line names reach it.
                                                    Eticadata22.Eticadata22.pDocVenda(cAppUtils.dtklinhas, bLastLine, sNomeCampoCabecalho, sNomeCampoLinha, sTypeFieldCabecalho, sTypeFieldLinha, ref sMsg);
                                                    cAppUtils.Elapsed_Time(11, "Cab fim");
                                                }

                                                if (sMsg != "")
                                                {
                                                    iResult = 3;
                                                    cAppUtils.AddLog("Erro na integração", sMsg, cConst.ERPET2223, ref sLogError, true, true);
                                                    throw new Exception(sMsg);
                                                }
                                                else
                                                {
                                                    cAppUtils.AddLog("Fim da integração", "", cConst.ERPET2223, ref sLogError, true, false);
                                                }
                                            }
                                            else if (cAppUtils.sCFType.ToUpper() == "F")
                                            {
                                                // Orders take precedence over purchases, as in case
                                                // 8.
                                                if (cAppUtils.bEncomendas) Eticadata22.Eticadata22.pDocEncomendaFornecedor(cAppUtils.dtklinhas, bLastLine, sNomeCampoCabecalho, sNomeCampoLinha, sTypeFieldCabecalho, sTypeFieldLinha, ref sMsg);
                                                else if (cAppUtils.bCompras) Eticadata22.Eticadata22.pDocCompra(cAppUtils.dtklinhas, bLastLine, sNomeCampoCabecalho, sNomeCampoLinha, sTypeFieldCabecalho, sTypeFieldLinha, ref sMsg);

                                                if (sMsg != "")
                                                {
                                                    iResult = 3;
                                                    cAppUtils.AddLog("Erro na integração", sMsg, cConst.ERPET2223, ref sLogError, true, true);
                                                    throw new Exception(sMsg);
                                                }
                                                else
                                                {
                                                    cAppUtils.AddLog("Fim da integração", "", cConst.ERPET2223, ref sLogError, true, false);
                                                }
                                            }
                                            else if (cAppUtils.sCFType.ToUpper() == "S")
                                            {
                                                // Pedir Tipo processo user no processo e integrar no Doc Correto ENTRADA,SAIDA,TRANSF
                                                if (cAppUtils.bStock)
                                                {
                                                    // GetTipoProcesso again chooses between pDocTRANSF2P
                                                    // and pDocStock.
                                                    string sTypeProcess = cAppUtils.GetTipoProcesso();
                                                    
                                                    if(sTypeProcess == "TRANSF")
                                                    {
                                                        Eticadata22.Eticadata22.pDocTRANSF2P(cAppUtils.dtklinhas, sNomeCampoCabecalho, sNomeCampoLinha, sTypeFieldCabecalho, sTypeFieldLinha, ref sMsg);
                                                    }
                                                    else
                                                    {
                                                        Eticadata22.Eticadata22.pDocStock(cAppUtils.dtklinhas, sNomeCampoCabecalho, sNomeCampoLinha, sTypeFieldCabecalho, sTypeFieldLinha, ref sMsg);
                                                    }
                                                }

                                                if (sMsg != "")
                                                {
                                                    iResult = 3;
                                                    cAppUtils.AddLog("Erro na integração", sMsg, cConst.ERPET2223, ref sLogError, true, true);
                                                    throw new Exception(sMsg);
                                                }
                                                else
                                                {
                                                    cAppUtils.AddLog("Fim da integração", "", cConst.ERPET2223, ref sLogError, true, false);
                                                }
                                            }
                                            else cAppUtils.AddLog("Erro na integração - Documento não autorizado", cAppUtils.sCFType.ToUpper(), cConst.ERPET2223, ref sLogError, true, true);

                                            if (cAppUtils.sFecha == "F" && cAppUtils.sDocTipo.ToUpper() == "DCO" && (cAppUtils.sCFType.ToUpper() == "C" || cAppUtils.sCFType.ToUpper() == "F"))
                                            {
                                                string sDossier;
                                                string[] sListaDossiers = cAppUtils.sInternalStamp.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                                foreach (string x in sListaDossiers)
                                                {
                                                    sDossier = x.Replace("'", "");
                                                    // Eticadata22's AnularQuantidadesPendentes, called
                                                    // once per dossier as in case 8.
                                                    Eticadata22.Eticadata22.AnularQuantidadesPendentes(sDossier);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            iResult = 11;
                                            cAppUtils.AddLog("Erro ao verificar o tipo de documento", sMsg, cConst.ERPET2223, ref sLogError, true, true);
                                            throw new Exception(sMsg);
                                        }

                                        // Disposed on success before reporting.
                                        Eticadata22.Eticadata22.pDisposeAPI();
                                    }
                                    else
                                    {
                                        // Result 14, as in case 8.
                                        iResult = 14;
                                        cAppUtils.AddLog("Erro a Inicializar a API", sMsg, cConst.ERPET2223, ref sLogError, true, true);
                                        throw new Exception(sMsg);
                                    }
                                    if (bAuto) pEndProcess(iResult);
                                    else cUtils.ShowInfo("Integração concluída com sucesso!", "Integração");


                                    break;
                                // Primavera9 document path: no bLastLine, no type arrays, and an
                                // extra internal-document family "I".
                                case 2:
                                    iResult = 0;
                                    cAppUtils.AddLog("A Inicializar a API", "", cConst.ERPPRI10, ref sLogError, true, false);
                                    // A failed init on this path sets result 12.
                                    if (Primavera9.Primavera9.pInitAPI(ref sMsg))
                                    {
                                        oFechaAPI = Primavera9.Primavera9.pDisposeAPI;
                                        cAppUtils.AddLog("A verificar o tipo de documento a integrar", "", cConst.ERPPRI10, ref sLogError, true, false);
                                        // This pTipoDocIntegrar takes no document code and also
                                        // reports bInternos.
                                        Primavera9.Primavera9.pTipoDocIntegrar(ref cAppUtils.sCFType, ref cAppUtils.bVendas, ref cAppUtils.bEncomendas, ref cAppUtils.bCompras, ref cAppUtils.bInternos, ref cAppUtils.bStock, ref sMsg);

                                        if ((cAppUtils.sCFType.ToUpper() == "C") || (cAppUtils.sCFType.ToUpper() == "F") || (cAppUtils.sCFType.ToUpper() == "S") || (cAppUtils.sCFType.ToUpper() == "I"))
                                        {
                                            cAppUtils.AddLog("A iniciar a integração - " + cAppUtils.sCFType.ToUpper(), "", cConst.ERPPRI10, ref sLogError, true, false);
                                            // The Debug entries Z1 to Z6 below tag which call was
                                            // chosen.
                                            cAppUtils.AddLog("Debug", "CFType = " + cAppUtils.sCFType.ToUpper(), cConst.MAIN_METHOD, ref sLogError, false, false);
                                            if (cAppUtils.sCFType.ToUpper() == "C")
                                            {
                                                // Sales and orders both go to pDocVendas with the
                                                // RESERVA_QUANTIDADES value. An internal-only type
                                                // goes to PDocInternos.
                                                if (cAppUtils.bEncomendas || cAppUtils.bVendas)
                                                {
                                                    cAppUtils.AddLog("Debug", "Z1", cConst.MAIN_METHOD, ref sLogError, false, false);
                                                    Primavera9.Primavera9.pDocVendas(cAppUtils.dtklinhas, cAppUtils.sReserva, sNomeCampoCabecalho, sNomeCampoLinha, ref sMsg);
                                                }
                                                else if (cAppUtils.bInternos)
                                                {
                                                    cAppUtils.AddLog("Debug", "Z2", cConst.MAIN_METHOD, ref sLogError, false, false);
                                                    // Internal documents receive the name arrays but no
                                                    // reservation value.
                                                    Primavera9.Primavera9.PDocInternos(cAppUtils.dtklinhas, sNomeCampoCabecalho, sNomeCampoLinha, ref sMsg);
                                                }
                                                else
                                                {
                                                    // When no flag is set, this throws with iResult 0,
                                                    // so the catch logs again and reports 3.
                                                    cAppUtils.AddLog("Erro na integração", "Não detetou documento", cConst.ERPPRI10, ref sLogError, true, true);
                                                    sMsg = "Não detetou documento";
                                                    throw new Exception(sMsg);
                                                }
                                                if (sMsg != "")
                                                {
                                                    // Customer failures report 2 here, while supplier,
                                                    // stock and internal failures report 3.
                                                    iResult = 2;
                                                    cAppUtils.AddLog("Erro na integração", sMsg, cConst.ERPPRI10, ref sLogError, true, true);
                                                    throw new Exception(sMsg);
                                                }
                                                else
                                                {
                                                    cAppUtils.AddLog("Fim da integração", "", cConst.ERPPRI10, ref sLogError, true, false);
                                                }
                                            }
                                            else if (cAppUtils.sCFType.ToUpper() == "F")
                                            {
                                                // Supplier orders and purchases share pDocCompras.
                                                // An internal-only type goes to PDocInternos.
                                                if (cAppUtils.bEncomendas || cAppUtils.bCompras)
                                                {
                                                    cAppUtils.AddLog("Debug", "Z3", cConst.MAIN_METHOD, ref sLogError, false, false);
                                                    Primavera9.Primavera9.pDocCompras(cAppUtils.dtklinhas, sNomeCampoCabecalho, sNomeCampoLinha, ref sMsg);
                                                }
                                                else if (cAppUtils.bInternos)
                                                {
                                                    cAppUtils.AddLog("Debug", "Z4", cConst.MAIN_METHOD, ref sLogError, false, false);
                                                    Primavera9.Primavera9.PDocInternos(cAppUtils.dtklinhas, sNomeCampoCabecalho, sNomeCampoLinha, ref sMsg);
                                                }
                                                else
                                                {
                                                    cAppUtils.AddLog("Erro na integração", "Não detetou documento", cConst.ERPPRI10, ref sLogError, true, true);
                                                    sMsg = "Não detetou documento";
                                                    throw new Exception(sMsg);
                                                }
                                                if (sMsg != "")
                                                {
                                                    iResult = 3;
                                                    cAppUtils.AddLog("Erro na integração", sMsg, cConst.ERPPRI10, ref sLogError, true, true);
                                                    throw new Exception(sMsg);
                                                }
                                                else
                                                {
                                                    cAppUtils.AddLog("Fim da integração", "", cConst.ERPPRI10, ref sLogError, true, false);
                                                }
                                            }
                                            else if (cAppUtils.sCFType.ToUpper() == "S")
                                            {
                                                if (cAppUtils.bStock)
                                                {
                                                    cAppUtils.AddLog("Debug", "Z5", cConst.MAIN_METHOD, ref sLogError, false, false);
                                                    // Stock documents receive only the lines and the
                                                    // name arrays.
                                                    Primavera9.Primavera9.pDocStock(cAppUtils.dtklinhas, sNomeCampoCabecalho, sNomeCampoLinha, ref sMsg);
                                                }
                                                else
                                                {
                                                    cAppUtils.AddLog("Erro na integração", "Não detetou documento", cConst.ERPPRI10, ref sLogError, true, true);
                                                    sMsg = "Não detetou documento";
                                                    throw new Exception(sMsg);
                                                }
                                                if (sMsg != "")
                                                {
                                                    iResult = 3;
                                                    cAppUtils.AddLog("Erro na integração", sMsg, cConst.ERPPRI10, ref sLogError, true, true);
                                                    throw new Exception(sMsg);
                                                }
                                                else
                                                {
                                                    cAppUtils.AddLog("Fim da integração", "", cConst.ERPPRI10, ref sLogError, true, false);
                                                }
                                            }
                                            else if (cAppUtils.sCFType.ToUpper() == "I")
                                            {
                                                // For family "I", a missing bInternos is reported as
                                                // "não autorizado" rather than "não detetou".
                                                if (cAppUtils.bInternos)
                                                {
                                                    cAppUtils.AddLog("Debug", "Z6", cConst.MAIN_METHOD, ref sLogError, false, false);
                                                    Primavera9.Primavera9.PDocInternos(cAppUtils.dtklinhas, sNomeCampoCabecalho, sNomeCampoLinha, ref sMsg);
                                                }
                                                else
                                                {
                                                    cAppUtils.AddLog("Erro na integração - Documento não autorizado", cAppUtils.sCFType.ToUpper(), cConst.ERPPRI10, ref sLogError, true, true);
                                                    sMsg = "Documento não autorizado";
                                                    throw new Exception(sMsg);
                                                }
                                                if (sMsg != "")
                                                {
                                                    iResult = 3;
                                                    cAppUtils.AddLog("Erro na integração", sMsg, cConst.ERPPRI10, ref sLogError, true, true);
                                                    throw new Exception(sMsg);
                                                }
                                                else
                                                {
                                                    cAppUtils.AddLog("Fim da integração", "", cConst.ERPPRI10, ref sLogError, true, false);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Result 11 for an unrecognised family.
                                            iResult = 11;
                                            cAppUtils.AddLog("Erro ao verificar o tipo de documento", sMsg, cConst.ERPPRI10, ref sLogError, true, true);
                                            throw new Exception(sMsg);
                                        }

                                        // Disposed on success before reporting.
                                        Primavera9.Primavera9.pDisposeAPI();
                                    }
                                    else
                                    {
                                        iResult = 12;
                                        cAppUtils.AddLog("Erro a Inicializar a API", sMsg, cConst.ERPPRI10, ref sLogError, true, true);
                                        throw new Exception(sMsg);
                                    }

                                    if (bAuto) pEndProcess(iResult);
                                    else cUtils.ShowInfo("Integração concluída com sucesso!", "Integração");

                                    break;
                                // Sage100c accepts C, F, S and T, and re-reads SETOR and MOEDA
                                // itself.
                                case 3:
                                    iResult = 0;
                                    string sMoeda = "";
                                    string sSeccao = "";

                                    cAppUtils.AddLog("A Inicializar a API", "", cConst.ERPSAGE100C, ref sLogError, true, false);
                                    // Init takes only sMsg; a failure sets result 12.
                                    if (Sage100c.Sage100c.pInitAPI(ref sMsg))
                                    {
                                        oFechaAPI = Sage100c.Sage100c.pDisposeAPI;
                                        cAppUtils.AddLog("A verificar o tipo de documento a integrar", "", cConst.ERPSAGE100C, ref sLogError, true, false);
                                        Sage100c.Sage100c.pTipoDocIntegrar(ref cAppUtils.sCFType, ref cAppUtils.bVendas, ref cAppUtils.bEncomendas, ref cAppUtils.bCompras, ref cAppUtils.bInternos, ref cAppUtils.bStock, ref sMsg);

                                        if ((cAppUtils.sCFType.ToUpper() == "C") || (cAppUtils.sCFType.ToUpper() == "F") || (cAppUtils.sCFType.ToUpper() == "S") || (cAppUtils.sCFType.ToUpper() == "T"))
                                        {
                                            cAppUtils.AddLog("A iniciar a integração - " + cAppUtils.sCFType.ToUpper(), "", cConst.ERPSAGE100C, ref sLogError, true, false);

                                            // Reuses dtkPars from the general-options query; only
                                            // SETOR and MOEDA are read, into sSeccao and sMoeda.
                                            string sQueryReserva = "SELECT par.ParameterValue, par.ParameterID FROM u_Kapps_Parameters par WHERE par.ParameterID IN('SETOR','MOEDA') ";
                                            sQueryReserva += "and par.ParameterType = 'GENERAL' ";
                                            sQueryReserva += "and par.APPCODE = 'SYT'";

                                            dtkPars = cDatabase.ERP_RunQryWithResult(sQueryReserva, out sMsg);

                                            if (sMsg != "")
                                            {
                                                cAppUtils.AddLog("Erro a  verificar o parâmetro de reserva de quantidade!", sQueryReserva, cConst.MAIN_METHOD, ref sLogError, true, true);
                                                throw new Exception(sMsg);
                                            }

                                            // The last row wins if SETOR or MOEDA appears twice. A
                                            // missing one leaves sSeccao or sMoeda empty.
                                            foreach (DataRow oRow in dtkPars.Rows)
                                            {
                                                switch (oRow[1].ToString())
                                                {
                                                    case "SETOR":
                                                        sSeccao = oRow[0].ToString();
                                                        break;
                                                    case "MOEDA":
                                                        sMoeda = oRow[0].ToString();
                                                        break;
                                                }
                                            }


                                            // Both start at 0; pORIGEM fills iCampoOrigem through
                                            // ref.
                                            int iCampoOrigem = 0;
                                            int iCampoLocalOrigem = 0;

                                            // pORIGEM receives cAppUtils.sSeccao, not the local
                                            // sSeccao just read from SETOR. Its sMsg is not tested
                                            // before the document calls.
                                            Sage100c.Sage100c.pORIGEM(cAppUtils.sTipoDoc, cAppUtils.sSeccao, ref iCampoOrigem, ref sMsg);

                                            // iCampoLocalOrigem is the opposite value: 1 becomes
                                            // 0, and anything else, such as 0 or 2, becomes 1.
                                            if (iCampoOrigem == 1)
                                            {
                                                iCampoLocalOrigem = 0;
                                            }
                                            else
                                            {
                                                iCampoLocalOrigem = 1;
                                            }

                                            if (cAppUtils.sCFType.ToUpper() == "C")
                                            {
                                                // pDocs takes section, currency, an origin value and
                                                // a kind number. Customers pass iCampoLocalOrigem
                                                // and 2, suppliers 1 and 1, stock S 1 and 3, and
                                                // transfer T 1 and 4.
                                                if (cAppUtils.bEncomendas || cAppUtils.bVendas) Sage100c.Sage100c.pDocs(cAppUtils.dtklinhas, sSeccao, sMoeda, iCampoLocalOrigem, 2, sNomeCampoCabecalho, sNomeCampoLinha, ref sMsg);
                                                else
                                                {
                                                    cAppUtils.AddLog("Erro na integração", "Não detetou documento", cConst.ERPSAGE100C, ref sLogError, true, true);
                                                    sMsg = "Não detetou documento";
                                                    throw new Exception(sMsg);
                                                }

                                                // Customer failures report 2, the others 3.
                                                if (sMsg != "")
                                                {
                                                    iResult = 2;
                                                    cAppUtils.AddLog("Erro na integração", sMsg, cConst.ERPSAGE100C, ref sLogError, true, true);
                                                    throw new Exception(sMsg);
                                                }
                                                else
                                                {
                                                    cAppUtils.AddLog("Fim da integração", "", cConst.ERPSAGE100C, ref sLogError, true, false);
                                                }
                                            }
                                            else if (cAppUtils.sCFType.ToUpper() == "F")
                                            {
                                                // Supplier documents call pDocs without testing
                                                // bEncomendas or bCompras.
                                                Sage100c.Sage100c.pDocs(cAppUtils.dtklinhas, sSeccao, sMoeda, 1, 1, sNomeCampoCabecalho, sNomeCampoLinha, ref sMsg);

                                                if (sMsg != "")
                                                {
                                                    iResult = 3;
                                                    cAppUtils.AddLog("Erro na integração", sMsg, cConst.ERPSAGE100C, ref sLogError, true, true);
                                                    throw new Exception(sMsg);
                                                }
                                                else
                                                {
                                                    cAppUtils.AddLog("Fim da integração", "", cConst.ERPSAGE100C, ref sLogError, true, false);
                                                }
                                            }
                                            else if (cAppUtils.sCFType.ToUpper() == "S" || cAppUtils.sCFType.ToUpper() == "T")
                                            {
                                                // S and T share this block. Each needs bStock;
                                                // otherwise the type is reported as "não detetou".
                                                if (cAppUtils.bStock && cAppUtils.sCFType.ToUpper() == "S") Sage100c.Sage100c.pDocs(cAppUtils.dtklinhas, sSeccao, sMoeda, 1, 3, sNomeCampoCabecalho, sNomeCampoLinha, ref sMsg);
                                                else if (cAppUtils.bStock && cAppUtils.sCFType.ToUpper() == "T") Sage100c.Sage100c.pDocs(cAppUtils.dtklinhas, sSeccao, sMoeda, 1, 4, sNomeCampoCabecalho, sNomeCampoLinha, ref sMsg);
                                                else
                                                {
                                                    cAppUtils.AddLog("Erro na integração", "Não detetou documento", cConst.ERPSAGE100C, ref sLogError, true, true);
                                                    sMsg = "Não detetou documento";
                                                    throw new Exception(sMsg);
                                                }

                                                if (sMsg != "")
                                                {
                                                    iResult = 3;
                                                    cAppUtils.AddLog("Erro na integração", sMsg, cConst.ERPSAGE100C, ref sLogError, true, true);
                                                    throw new Exception(sMsg);
                                                }
                                                else
                                                {
                                                    cAppUtils.AddLog("Fim da integração", "", cConst.ERPSAGE100C, ref sLogError, true, false);
                                                }
                                            }
                                            else cAppUtils.AddLog("Erro na integração - Documento não autorizado", cAppUtils.sCFType.ToUpper(), cConst.ERPSAGE100C, ref sLogError, true, true);
                                        }
                                        else
                                        {
                                            // Result 11 for an unrecognised family.
                                            iResult = 11;
                                            cAppUtils.AddLog("Erro ao verificar o tipo de documento", sMsg, cConst.ERPSAGE100C, ref sLogError, true, true);
                                            throw new Exception(sMsg);
                                        }
                                        // Disposed on success before reporting.
                                        Sage100c.Sage100c.pDisposeAPI();
                                    }
                                    else
                                    {
                                        iResult = 12;
                                        cAppUtils.AddLog("Erro a Inicializar a API", sMsg, cConst.ERPSAGE100C, ref sLogError, true, true);
                                        throw new Exception(sMsg);
                                    }

                                    if (bAuto) pEndProcess(iResult);
                                    else cUtils.ShowInfo("Integração concluída com sucesso!", "Integração");
                                    break;
                                // Sendys document path: no API to open, log category 6, and an
                                // extra transfer family "TA" with its own bTransf flag.
                                case 4:
                                    iResult = 0;
                                    // Locals for the MOEDA and REGIME_IVA values, read after the
                                    // type check.
                                    string sRegimeIvaSendys = "";
                                    string sMoedaSendys = "";

                                    cAppUtils.AddLog("A verificar o tipo de documento a integrar", "", 6, ref sLogError, true, false);
                                    // This pTipoDocIntegrar also reports bTransf.
                                    Sendys.Sendys.pTipoDocIntegrar(ref cAppUtils.sCFType, ref cAppUtils.bVendas, ref cAppUtils.bEncomendas, ref cAppUtils.bCompras, ref cAppUtils.bInternos, ref cAppUtils.bStock, ref cAppUtils.bTransf, ref sMsg);

                                    // "TA" is accepted alongside C, F and S and is handled by the
                                    // bTransf block below.
                                    if ((cAppUtils.sCFType.ToUpper() == "C") || (cAppUtils.sCFType.ToUpper() == "F") || (cAppUtils.sCFType.ToUpper() == "S") || (cAppUtils.sCFType.ToUpper() == "TA"))
                                    {
                                        cAppUtils.AddLog("A iniciar a integração - " + cAppUtils.sCFType.ToUpper(), "", 6, ref sLogError, true, false);

                                        // Reads MOEDA and REGIME_IVA. Both go to the customer and
                                        // supplier calls; only MOEDA goes to stock and transfer.
                                        string sQueryReserva = "SELECT par.ParameterValue, par.ParameterID FROM u_Kapps_Parameters par WHERE par.ParameterID IN('MOEDA','REGIME_IVA') ";
                                        sQueryReserva += "and par.ParameterType = 'GENERAL' ";
                                        sQueryReserva += "and par.APPCODE = 'SYT'";

                                        dtkPars = cDatabase.ERP_RunQryWithResult(sQueryReserva, out sMsg);

                                        if (sMsg != "")
                                        {
                                            cAppUtils.AddLog("Erro a verificar parâmetros moeda e regime de iva!", sQueryReserva, cConst.MAIN_METHOD, ref sLogError, true, true);
                                            throw new Exception(sMsg);
                                        }

                                        // The last row wins per ID.
                                        foreach (DataRow oRow in dtkPars.Rows)
                                        {
                                            switch (oRow[1].ToString())
                                            {
                                                case "MOEDA":
                                                    sMoedaSendys = oRow[0].ToString();
                                                    break;
                                                case "REGIME_IVA":
                                                    sRegimeIvaSendys = oRow[0].ToString();
                                                    break;
                                            }

                                        }

                                        if (cAppUtils.sCFType.ToUpper() == "C")
                                        {
                                            // Orders and sales share pDocVendas. If neither flag
                                            // is set, this throws with iResult 0, which the catch
                                            // reports as 3.
                                            if (cAppUtils.bEncomendas || cAppUtils.bVendas) Sendys.Sendys.pDocVendas(cAppUtils.dtklinhas, sMoedaSendys, sRegimeIvaSendys, ref sMsg);
                                            else
                                            {
                                                cAppUtils.AddLog("Erro na integração", "Não detetou documento", 6, ref sLogError, true, true);
                                                sMsg = "Não detetou documento";
                                                throw new Exception(sMsg);
                                            }

                                            if (sMsg != "")
                                            {
                                                iResult = 2;
                                                cAppUtils.AddLog("Erro na integração", sMsg, 6, ref sLogError, true, true);
                                                throw new Exception(sMsg);
                                            }
                                            else
                                            {
                                                cAppUtils.AddLog("Fim da integração", "", 6, ref sLogError, true, false);
                                            }
                                        }
                                        else if (cAppUtils.sCFType.ToUpper() == "F")
                                        {
                                            // Orders and purchases share pDocCompras.
                                            if (cAppUtils.bEncomendas || cAppUtils.bCompras) Sendys.Sendys.pDocCompras(cAppUtils.dtklinhas, sMoedaSendys, sRegimeIvaSendys, ref sMsg);
                                            else
                                            {
                                                cAppUtils.AddLog("Erro na integração", "Não detetou documento", 6, ref sLogError, true, true);
                                                sMsg = "Não detetou documento";
                                                throw new Exception(sMsg);
                                            }

                                            if (sMsg != "")
                                            {
                                                iResult = 3;
                                                cAppUtils.AddLog("Erro na integração", sMsg, 6, ref sLogError, true, true);
                                                throw new Exception(sMsg);
                                            }
                                            else
                                            {
                                                cAppUtils.AddLog("Fim da integração", "", 6, ref sLogError, true, false);
                                            }
                                        }
                                        else if (cAppUtils.sCFType.ToUpper() == "S")
                                        {
                                            // Family S goes to pEntradaStock with the currency
                                            // only.
                                            if (cAppUtils.bStock) Sendys.Sendys.pEntradaStock(cAppUtils.dtklinhas, sMoedaSendys, ref sMsg);
                                            else
                                            {
                                                cAppUtils.AddLog("Erro na integração", "Não detetou documento", 6, ref sLogError, true, true);
                                                sMsg = "Não detetou documento";
                                                throw new Exception(sMsg);
                                            }

                                            if (sMsg != "")
                                            {
                                                iResult = 3;
                                                cAppUtils.AddLog("Erro na integração", sMsg, 6, ref sLogError, true, true);
                                                throw new Exception(sMsg);
                                            }
                                            else
                                            {
                                                cAppUtils.AddLog("Fim da integração", "", 6, ref sLogError, true, false);
                                            }
                                        }
                                        else if (cAppUtils.bTransf)
                                        {
                                            // Reached only for "TA". The branch tests bTransf
                                            // rather than the type string, and a false flag falls
                                            // through to the "não autorizado" throw, which the
                                            // catch reports as 3.
                                            Sendys.Sendys.pTransferencia(cAppUtils.dtklinhas, sMoedaSendys, ref sMsg);
                                            if (sMsg != "")
                                            {
                                                iResult = 3;
                                                cAppUtils.AddLog("Erro na integração", sMsg, 6, ref sLogError, true, true);
                                                throw new Exception(sMsg);
                                            }
                                            else
                                            {
                                                cAppUtils.AddLog("Fim da integração", "", 6, ref sLogError, true, false);
                                            }
                                        }
                                        else
                                        {
                                            cAppUtils.AddLog("Erro na integração - Documento não autorizado", cAppUtils.sCFType.ToUpper(), 6, ref sLogError, true, true);
                                            sMsg = "Documento não autorizado";
                                            throw new Exception(sMsg);
                                        }
                                    }
                                    else
                                    {
                                        // Result 11 for an unrecognised family.
                                        iResult = 11;
                                        cAppUtils.AddLog("Erro ao verificar o tipo de documento", sMsg, 6, ref sLogError, true, true);
                                        throw new Exception(sMsg);
                                    }

                                    if (bAuto) pEndProcess(iResult);
                                    else cUtils.ShowInfo("Integração concluída com sucesso!", "Integração");
                                    break;
                                case 5:
                                    // Three locals filled from parameters: MOEDA into
                                    // sCodigoPortugal, COD_LOTE into sCodMoedaEuros and
                                    // DOC_CLOSE_COD into sCodigoEstadoFechar.
                                    string sCodigoPortugal,sCodMoedaEuros,sCodigoEstadoFechar;

                                    sCodigoPortugal = ""; sCodMoedaEuros = ""; sCodigoEstadoFechar = "";

                                    iResult = 0;
                                    cAppUtils.AddLog("A Inicializar a API", "", 7, ref sLogError, true, false);
                                    // Init takes only sMsg; a failure sets result 12.
                                    if (Sage50c.Sage50c.pInitAPI(ref sMsg))
                                    {
                                        oFechaAPI = Sage50c.Sage50c.pDisposeAPI;
                                        // Runs after init, so a failed query here still disposes
                                        // the API in the catch.
                                        string sQueryReservaSage = "SELECT par.ParameterValue, par.ParameterID FROM u_Kapps_Parameters par WHERE par.ParameterID in ('MOEDA','COD_LOTE','DOC_CLOSE_COD') ";
                                        sQueryReservaSage += "and par.ParameterType = 'GENERAL' ";
                                        sQueryReservaSage += "and par.APPCODE = 'SYT'";

                                        dtkPars = cDatabase.ERP_RunQryWithResult(sQueryReservaSage, out sMsg);

                                        if (sMsg != "")
                                        {
                                            cAppUtils.AddLog("Erro a verificar parâmetro moeda!", sQueryReservaSage, cConst.MAIN_METHOD, ref sLogError, true, true);
                                            throw new Exception(sMsg);
                                        }

                                        // The last row wins per ID.
                                        foreach (DataRow oRow in dtkPars.Rows)
                                        {
                                            switch (oRow[1].ToString())
                                            {
                                                case "MOEDA":
                                                    sCodigoPortugal = oRow[0].ToString();
                                                    break;
                                                case "COD_LOTE":
                                                    sCodMoedaEuros = oRow[0].ToString();
                                                    break;
                                                case "DOC_CLOSE_COD":
                                                    sCodigoEstadoFechar = oRow[0].ToString();
                                                    break;
                                            }
                                        }

                                        // DOC_CLOSE_COD is mandatory for this ERP. If it is empty
                                        // or absent, the run stops before pTipoDocIntegrar, the
                                        // catch disposes the API, and result 3 is reported.
                                        if (sCodigoEstadoFechar == "")
                                        {
                                            cAppUtils.AddLog("Preencher o parametro no utilizador [Código do estado para fechar documento (Sage 50C)]", "Parâmetro não foi preenchido", 7, ref sLogError, true, false);
                                            sMsg = "Preencher o parametro no utilizador [Código do estado para fechar documento (Sage 50C)]";
                                            throw new Exception(sMsg);
                                        }

                                        cAppUtils.AddLog("A verificar o tipo de documento a integrar", "", 7, ref sLogError, true, false);
                                        // This pTipoDocIntegrar reports only sales, purchases and
                                        // stock; it has no order or internal flag.
                                        Sage50c.Sage50c.pTipoDocIntegrar(ref cAppUtils.sCFType, ref cAppUtils.bVendas, ref cAppUtils.bCompras, ref cAppUtils.bStock, ref sMsg);

                                        if ((cAppUtils.sCFType.ToUpper() == "C") || (cAppUtils.sCFType.ToUpper() == "F") || (cAppUtils.sCFType.ToUpper() == "S"))
                                        {
                                            cAppUtils.AddLog("A iniciar a integração - " + cAppUtils.sCFType.ToUpper(), "", 7, ref sLogError, true, false);
                                            // Customer and supplier documents share pDocumentos.
                                            if (cAppUtils.sCFType.ToUpper() == "C" || cAppUtils.sCFType.ToUpper() == "F")
                                            {
                                                if (cAppUtils.bCompras || cAppUtils.bVendas)
                                                {
                                                    // Passes both codes, the closing status code and the
                                                    // name arrays.
                                                    Sage50c.Sage50c.pDocumentos(cAppUtils.dtklinhas, sCodigoPortugal, sCodMoedaEuros, sCodigoEstadoFechar, sNomeCampoCabecalho, sNomeCampoLinha, ref sMsg);
                                                }
                                                else
                                                {
                                                    cAppUtils.AddLog("Erro na integração", "Não detetou documento", 7, ref sLogError, true, true);
                                                    sMsg = "Não detetou documento";
                                                    throw new Exception(sMsg);
                                                }

                                                if (sMsg != "")
                                                {
                                                    // Result 2 for customer or supplier failures and 3
                                                    // for stock, as in the other document branches.
                                                    iResult = 2;
                                                    cAppUtils.AddLog("Erro na integração", sMsg, 7, ref sLogError, true, true);
                                                    throw new Exception(sMsg);
                                                }
                                                else
                                                {
                                                    cAppUtils.AddLog("Fim da integração", "", 7, ref sLogError, true, false);
                                                }
                                            }
                                            else if (cAppUtils.sCFType.ToUpper() == "S")
                                            {
                                                // Stock documents receive the two codes but no
                                                // closing status.
                                                if (cAppUtils.bStock) Sage50c.Sage50c.pDocStock(cAppUtils.dtklinhas, sCodigoPortugal, sCodMoedaEuros, sNomeCampoCabecalho, sNomeCampoLinha, ref sMsg);
                                                else
                                                {
                                                    cAppUtils.AddLog("Erro na integração", "Não detetou documento", 7, ref sLogError, true, true);
                                                    sMsg = "Não detetou documento";
                                                    throw new Exception(sMsg);
                                                }

                                                if (sMsg != "")
                                                {
                                                    iResult = 3;
                                                    cAppUtils.AddLog("Erro na integração", sMsg, 7, ref sLogError, true, true);
                                                    throw new Exception(sMsg);
                                                }
                                                else
                                                {
                                                    cAppUtils.AddLog("Fim da integração", "", 7, ref sLogError, true, false);
                                                }
                                            }

                                        }
                                        else
                                        {
                                            // Result 11 for an unrecognised family.
                                            iResult = 11;
                                            cAppUtils.AddLog("Erro ao verificar o tipo de documento", sMsg, 7, ref sLogError, true, true);
                                            throw new Exception(sMsg);
                                        }

                                        // Disposed on success before reporting.
                                        Sage50c.Sage50c.pDisposeAPI();
                                    }
                                    else
                                    {
                                        iResult = 12;
                                        cAppUtils.AddLog("Erro a Inicializar a API", sMsg, 7, ref sLogError, true, true);
                                        throw new Exception(sMsg);
                                    }

                                    if (bAuto) pEndProcess(iResult);
                                    else cUtils.ShowInfo("Integração concluída com sucesso!", "Integração");

                                    break;
                                // Primavera10 document path, with the same structure as case 2 but
                                // without the debug log lines.
                                case 6:
                                    iResult = 0;
                                    cAppUtils.AddLog("A Inicializar a API", "", cConst.ERPPRI10PRIMAVERA, ref sLogError, true, false);
                                    // A failed init sets result 12.
                                    if (Primavera10.Primavera10.pInitAPI(ref sMsg))
                                    {
                                        oFechaAPI = Primavera10.Primavera10.pDisposeAPI;
                                        cAppUtils.AddLog("A verificar o tipo de documento a integrar", "", cConst.ERPPRI10PRIMAVERA, ref sLogError, true, false);
                                        Primavera10.Primavera10.pTipoDocIntegrar(ref cAppUtils.sCFType, ref cAppUtils.bVendas, ref cAppUtils.bEncomendas, ref cAppUtils.bCompras, ref cAppUtils.bInternos, ref cAppUtils.bStock, ref sMsg);

                                        if ((cAppUtils.sCFType.ToUpper() == "C") || (cAppUtils.sCFType.ToUpper() == "F") || (cAppUtils.sCFType.ToUpper() == "S") || (cAppUtils.sCFType.ToUpper() == "I"))
                                        {
                                            cAppUtils.AddLog("A iniciar a integração - " + cAppUtils.sCFType.ToUpper(), "", cConst.ERPPRI10PRIMAVERA, ref sLogError, true, false);

                                            if (cAppUtils.sCFType.ToUpper() == "C")
                                            {
                                                if (cAppUtils.bEncomendas || cAppUtils.bVendas)
                                                {
                                                    // pDocVendas again receives the RESERVA_QUANTIDADES
                                                    // value.
                                                    Primavera10.Primavera10.pDocVendas(cAppUtils.dtklinhas, cAppUtils.sReserva, sNomeCampoCabecalho, sNomeCampoLinha, ref sMsg);
                                                }
                                                else if (cAppUtils.bInternos) Primavera10.Primavera10.PDocInternos(cAppUtils.dtklinhas, sNomeCampoCabecalho, sNomeCampoLinha, ref sMsg);
                                                else
                                                {
                                                    cAppUtils.AddLog("Erro na integração", "Não detetou documento", cConst.ERPPRI10PRIMAVERA, ref sLogError, true, true);
                                                    sMsg = "Não detetou documento";
                                                    throw new Exception(sMsg);
                                                }
                                                if (sMsg != "")
                                                {
                                                    iResult = 2;
                                                    cAppUtils.AddLog("Erro na integração", sMsg, cConst.ERPPRI10PRIMAVERA, ref sLogError, true, true);
                                                    throw new Exception(sMsg);
                                                }
                                                else
                                                {
                                                    cAppUtils.AddLog("Fim da integração", "", cConst.ERPPRI10PRIMAVERA, ref sLogError, true, false);
                                                }
                                            }
                                            else if (cAppUtils.sCFType.ToUpper() == "F")
                                            {
                                                // Orders and purchases share pDocCompras; an
                                                // internal-only type goes to PDocInternos.
                                                if (cAppUtils.bEncomendas || cAppUtils.bCompras) Primavera10.Primavera10.pDocCompras(cAppUtils.dtklinhas, sNomeCampoCabecalho, sNomeCampoLinha, ref sMsg);
                                                else if (cAppUtils.bInternos) Primavera10.Primavera10.PDocInternos(cAppUtils.dtklinhas, sNomeCampoCabecalho, sNomeCampoLinha, ref sMsg);
                                                else
                                                {
                                                    cAppUtils.AddLog("Erro na integração", "Não detetou documento", cConst.ERPPRI10PRIMAVERA, ref sLogError, true, true);
                                                    sMsg = "Não detetou documento";
                                                    throw new Exception(sMsg);
                                                }

                                                if (sMsg != "")
                                                {
                                                    iResult = 3;
                                                    cAppUtils.AddLog("Erro na integração", sMsg, cConst.ERPPRI10PRIMAVERA, ref sLogError, true, true);
                                                    throw new Exception(sMsg);
                                                }
                                                else
                                                {
                                                    cAppUtils.AddLog("Fim da integração", "", cConst.ERPPRI10PRIMAVERA, ref sLogError, true, false);
                                                }
                                            }
                                            else if (cAppUtils.sCFType.ToUpper() == "S")
                                            {
                                                // Stock documents receive only the lines and the
                                                // name arrays.
                                                if (cAppUtils.bStock) Primavera10.Primavera10.pDocStock(cAppUtils.dtklinhas, sNomeCampoCabecalho, sNomeCampoLinha, ref sMsg);
                                                else
                                                {
                                                    cAppUtils.AddLog("Erro na integração", "Não detetou documento", cConst.ERPPRI10PRIMAVERA, ref sLogError, true, true);
                                                    sMsg = "Não detetou documento";
                                                    throw new Exception(sMsg);
                                                }

                                                if (sMsg != "")
                                                {
                                                    iResult = 3;
                                                    cAppUtils.AddLog("Erro na integração", sMsg, cConst.ERPPRI10PRIMAVERA, ref sLogError, true, true);
                                                    throw new Exception(sMsg);
                                                }
                                                else
                                                {
                                                    cAppUtils.AddLog("Fim da integração", "", cConst.ERPPRI10PRIMAVERA, ref sLogError, true, false);
                                                }
                                            }
                                            else if (cAppUtils.sCFType.ToUpper() == "I")
                                            {
                                                // For family "I" the failure check sits inside the
                                                // bInternos block, unlike case 2; the outcome is the
                                                // same.
                                                if (cAppUtils.bInternos)
                                                {
                                                    Primavera10.Primavera10.PDocInternos(cAppUtils.dtklinhas, sNomeCampoCabecalho, sNomeCampoLinha, ref sMsg);

                                                    if (sMsg != "")
                                                    {
                                                        iResult = 3;
                                                        cAppUtils.AddLog("Erro na integração", sMsg, cConst.ERPPRI10PRIMAVERA, ref sLogError, true, true);
                                                        throw new Exception(sMsg);
                                                    }
                                                    else
                                                    {
                                                        cAppUtils.AddLog("Fim da integração", "", cConst.ERPPRI10PRIMAVERA, ref sLogError, true, false);
                                                    }
                                                }
                                                else
                                                {
                                                    cAppUtils.AddLog("Erro na integração - Documento não autorizado", cAppUtils.sCFType.ToUpper(), cConst.ERPPRI10PRIMAVERA, ref sLogError, true, true);
                                                    sMsg = "Documento não autorizado";
                                                    throw new Exception(sMsg);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Result 11 for an unrecognised family.
                                            iResult = 11;
                                            cAppUtils.AddLog("Erro ao verificar o tipo de documento", sMsg, cConst.ERPPRI10PRIMAVERA, ref sLogError, true, true);
                                            throw new Exception(sMsg);
                                        }

                                        // Disposed on success before reporting.
                                        Primavera10.Primavera10.pDisposeAPI();
                                    }
                                    else
                                    {
                                        iResult = 12;
                                        cAppUtils.AddLog("Erro a Inicializar a API", sMsg, cConst.ERPPRI10PRIMAVERA, ref sLogError, true, true);
                                        throw new Exception(sMsg);
                                    }

                                    if (bAuto)
                                    {
                                        pEndProcess(iResult);
                                    }
                                    else cUtils.ShowInfo("Integração concluída com sucesso!", "Integração");

                                    break;

                            }

                        }
                        else
                        {
                            // No pending lines exist for this stamp on this terminal. This is
                            // logged with the parsed ERP code as its category and reported as
                            // pEndProcess(1), or as a plain message when run manually. No API was
                            // opened.
                            cAppUtils.AddLog("Fim da Integração", "Sem linhas para integrar verificar se as linhas foram picadas no mesmo terminal que está a integrar ou ver SELECT anterior", int.Parse(cAppUtils.ERP), ref sLogError, true);
                            if (bAuto) pEndProcess(1);
                            else cUtils.ShowInfo("Sem linhas para integrar", "Integração");
                        }
                    }
                }
                else
                {
                    // Reached when the type or the stamp is empty. With bAuto the run reports 2.
                    // Manually, the message appears only if one of the two was filled; with both
                    // empty, nothing is shown.
                    if ((cAppUtils.sDocTipo.ToUpper() != "") || (cAppUtils.sInternalStamp != "") || bAuto)
                    {
                        if (bAuto) pEndProcess(2);
                        else cUtils.ShowInfo("Tem de inserir o stamp do documento!", "Integração");
                    }

                }
            }
            catch (Exception oEx)
            {
                // Disposes the API recorded by the branch that was running. A null value means the
                // failure came before any successful init, or in a Sendys branch.
                if (oFechaAPI != null) oFechaAPI();
                sMsg = oEx.Message;
                // A non-zero value means the throwing site already logged under its ERP's
                // category. Only throws that left iResult at 0, and unplanned exceptions, are
                // logged here, and they report 3.
                if (iResult == 0)
                {
                    iResult = 3;
                    cAppUtils.AddLog("Erro de Integração", sMsg, cConst.MAIN_METHOD, ref sLogError, false, true);
                }

                // The manual path shows the exception text with an error caption; with bAuto the
                // final code goes to pEndProcess.
                if (bAuto) pEndProcess(iResult);
                else cUtils.ShowInfo(sMsg, "Erro na Integração");
            }
        }

        /// <summary>
        /// Escapes a value for a single-quoted SQL literal by doubling every quote, so A'B becomes
        /// A''B. Null becomes an empty string. Callers add the surrounding quotes themselves.
        /// </summary>
        private static string SqlLiteral(string sValor)
        {
            return sValor == null ? "" : sValor.Replace("'", "''");
        }

        /// <summary>
        /// Turns a comma-separated stamp list into a quoted IN list. Each entry is trimmed of
        /// spaces, then of any leading or trailing single quotes, then escaped and re-quoted: "
        /// 'B1', B2 ,," becomes 'B1','B2'. Empty entries are dropped, but an entry made only of
        /// spaces becomes ''. Null or empty input returns an empty string.
        /// </summary>
        private static string SqlInList(string sValores)
        {
            string[] aValores = (sValores ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < aValores.Length; i++)
            {
                // Spaces are trimmed before quotes, so quotes sitting inside surrounding spaces
                // are still removed. A quote inside a value, as in B'2, is doubled by SqlLiteral.
                aValores[i] = "'" + SqlLiteral(aValores[i].Trim().Trim('\'')) + "'";
            }
            // Joined with bare commas; the callers wrap the result in IN (...).
            return string.Join(",", aValores);
        }
    }
}
