/*
 * Keeps one shared ERP database connection in static state. ERP_Connect builds it from the
 * cAppUtils settings, ERP_RunQryWithResult fills DataTables through it, and ERP_Disconnect
 * disposes it and clears the flag. NovaLigacao picks ODBC through a DSN when the ODBC setting is
 * non-empty, and SQL Server otherwise. Failures come back as message strings rather than
 * exceptions, so callers must check the bool result or the message.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlClient;

namespace KappsUtils
{
    public static class cDatabase
    {
        public static bool ERP_Connected = false;

        private static DbConnection oLigacao;

        // Liga à base de dados descrita em cAppUtils: ODBC quando ODBC está preenchido, senão SQL Server
        public static bool ERP_Connect(ref string sErro)
        {
            string sErroDesligar;
            // Drops any previous connection first so reconnecting never leaves an old one open;
            // its error text is ignored here.
            ERP_Disconnect(out sErroDesligar);

            string sServidor = cAppUtils.SERVIDOR;
            // Uses the SQL Server host,port form, e.g. SERVIDOR "srv" and PORT "1433" give
            // "srv,1433"; the ODBC path does not use this value.
            if (cAppUtils.PORT != "")
                sServidor += "," + cAppUtils.PORT;

            try
            {
                oLigacao = NovaLigacao(cAppUtils.ODBC, cAppUtils.UTILIZADOR_SQL, cAppUtils.PASSWORD_SQL, sServidor, cAppUtils.BD);
                oLigacao.Open();
            }
            catch (Exception ex)
            {
                // Disposes the half-built connection on failure, so ERP_Connected stays false and
                // oLigacao stays null.
                ERP_Disconnect(out sErroDesligar);
                sErro = ex.Message;
                return false;
            }

            ERP_Connected = true;
            sErro = "";
            return true;
        }

        public static bool ERP_ConnectTest(string sODBC, string sUser, string sPassword, string sServer, string sDatabase, ref string sResult)
        {
            try
            {
                // Uses its own connection and disposes it at once, so the shared connection and
                // ERP_Connected are untouched.
                using (DbConnection oTeste = NovaLigacao(sODBC, sUser, sPassword, sServer, sDatabase))
                {
                    oTeste.Open();
                }
            }
            catch (Exception ex)
            {
                sResult = ex.Message;
                return false;
            }

            sResult = "";
            return true;
        }

        public static bool ERP_Disconnect(out string sErro)
        {
            sErro = "";
            try
            {
                if (oLigacao != null)
                    oLigacao.Dispose();
            }
            catch (Exception ex)
            {
                sErro = ex.Message;
            }

            oLigacao = null;
            ERP_Connected = false;
            // Returns false only when disposing threw; the state is cleared either way.
            return sErro == "";
        }

        public static DataTable ERP_RunQryWithResult(string sQuery, out string sMsg)
        {
            DataTable dtResultado = new DataTable();
            try
            {
                if (oLigacao == null)
                    throw new InvalidOperationException("Não existe ligação à base de dados");

                DbDataAdapter oAdaptador;
                // The adapter must match the connection type; any connection that is not ODBC is
                // cast to SqlConnection.
                if (oLigacao is OdbcConnection)
                    oAdaptador = new OdbcDataAdapter(sQuery, (OdbcConnection)oLigacao);
                else
                    oAdaptador = new SqlDataAdapter(sQuery, (SqlConnection)oLigacao);

                using (oAdaptador)
                {
                    oAdaptador.Fill(dtResultado);
                }
            }
            catch (Exception ex)
            {
                sMsg = ex.Message;
                // Returns a fresh empty table rather than a partly filled one, with the reason in
                // sMsg.
                return new DataTable();
            }

            sMsg = "";
            return dtResultado;
        }

        private static DbConnection NovaLigacao(string sODBC, string sUser, string sPassword, string sServer, string sDatabase)
        {
            // An empty DSN selects SQL Server; on the ODBC path the server and database arguments
            // are not used.
            if (sODBC != "")
            {
                OdbcConnectionStringBuilder oODBC = new OdbcConnectionStringBuilder();
                oODBC.Dsn = sODBC;
                oODBC["UID"] = sUser;
                oODBC["PWD"] = sPassword;
                return new OdbcConnection(oODBC.ConnectionString);
            }

            SqlConnectionStringBuilder oSQL = new SqlConnectionStringBuilder();
            oSQL.DataSource = sServer;
            oSQL.InitialCatalog = sDatabase;
            oSQL.UserID = sUser;
            oSQL.Password = sPassword;
            return new SqlConnection(oSQL.ConnectionString);
        }
    }
}
