/*
 * Writes the principal_sign bytes from the first collinfo row to the response; no query value is
 * read, so every request gets the same bytes.
 */
using System;
using System.Configuration;
using System.Web;
using System.Data.SqlClient;
using System.Web.SessionState;

public class principalHandler : IHttpHandler, IRequiresSessionState
{
    public string GetConnectionString()
    {
        return ConfigurationManager.AppSettings["con"].ToString();
    }

    public void ProcessRequest(HttpContext context)
    {

        SqlConnection cn = new SqlConnection(GetConnectionString());
        SqlCommand cmd = new SqlCommand();
        cmd.CommandText = "select principal_sign from collinfo";
        cmd.Connection = cn;
        cn.Open();
        SqlDataReader dr = cmd.ExecuteReader();
        if (dr.Read())
        {
            // A NULL column converts to an empty string, so this test skips the write when no
            // signature is stored.
            if (dr["principal_sign"].ToString() != string.Empty)
            {
                byte[] data = (byte[])dr["principal_sign"];
                dr.Close();
                cn.Close();
                context.Response.Buffer = true;
                context.Response.BinaryWrite(data);
            }
        }
        // Closes both on the paths that skip the write; repeating Close after the early one is a
        // no-op.
        dr.Close();
        cn.Close();
    }


    public bool IsReusable
    {
        get
        {
            return false;
        }
    }


}
