/*
 * Checks whether the ACE OLE DB provider can open an Access database. It writes an embedded .mdb
 * resource to the temp folder, builds a connection string for it and tries to open a connection.
 * It then releases pooled connections and unloads unused COM libraries, prints the outcome and
 * returns it as the exit code: 0 if the connection opened, 1 if it failed, -1 if setup failed.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;

namespace AceDriverTest
{
    class Program
    {
        [System.Runtime.InteropServices.DllImport("ole32.dll")]
        private static extern void CoFreeUnusedLibraries();

        static int Main(string[] args)
        {
	    // Stays -1 unless setup completes, which tells later code that no connection was
	    // attempted.
	    int returncode = -1;
	    string strPath = "";
	    string strDB = "";
            OleDbConnectionStringBuilder csb = null;

            try
            {
		strPath = Path.GetTempPath();
		strDB = Path.Combine(strPath, "dummydb.mdb");

		File.WriteAllBytes(strDB, Properties.Resources.dummydb);
                csb = new OleDbConnectionStringBuilder();
                csb.DataSource = strDB;
                csb.Provider = "Microsoft.ACE.OLEDB.12.0";
		// Provisional value; the open attempt below sets 0 on success.
		returncode = 1;
            }
            catch (Exception)
            {
		returncode = -1;
            }

            if (returncode != -1)
	    {
                using (var cn = new OleDbConnection(csb.ConnectionString))
                {
                  try
                  {
                      cn.Open();
                      // A connection in the Connecting state also counts as success.
                      returncode = (ConnectionState.Open == cn.State || ConnectionState.Connecting == cn.State) ? 0:1;
                      cn.Close();
                  }
                  catch (Exception)
                  {
                      returncode = 1;
                  }
     
                }
	    }
            // Release the connection objects to remove the lock on the database.
            OleDbConnection.ReleaseObjectPool();
            // Collects unreferenced connection objects before the provider library is asked to
            // unload.
            GC.Collect();

            // Call CoFreeUnusedLibraries to unload the ACE OLEDB provider DLL.
            CoFreeUnusedLibraries();

            // Check the return code

            if (returncode == 0)
            {
                Console.WriteLine("Connection is successful");
            }
            else if (returncode == 1)
            {
                Console.WriteLine("Connection failed");
            }
            else
            {
                Console.WriteLine("Could not attempt connection");
            }
            Console.Out.Flush();

            return returncode;
        }

    }
}
