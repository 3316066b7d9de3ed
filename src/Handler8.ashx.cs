/*
 * Writes the m_photo bytes stored in stdphoto for the app_no given as the id query value; when no
 * row matches or the column is NULL, the response is left empty.
 */
using System;
using System.Configuration;
using System.Web;
using System.Data.SqlClient;

public class Handler8 : IHttpHandler
{
    public string GetConnectionString()
    {
        return ConfigurationManager.AppSettings["con"].ToString();
    }

    public void ProcessRequest(HttpContext context)
    {
        string U_ID = "";
        U_ID = context.Request.QueryString["id"].ToString();
        SqlConnection cn = new SqlConnection(GetConnectionString());
        SqlCommand cmd = new SqlCommand();
        cmd.CommandText = "select m_photo from stdphoto where app_no=@app_no";
        cmd.Parameters.AddWithValue("@app_no", U_ID);
        cmd.Connection = cn;
        cn.Open();
        SqlDataReader dr = cmd.ExecuteReader();
        // The result of this Read is not checked; HasRows below is true whenever the query
        // returned a row.
        dr.Read();
        if (dr.HasRows)
        {
            try
            {
                if (dr["m_photo"] != DBNull.Value)
                {
                    byte[] data = (byte[])dr["m_photo"];
                    dr.Close();
                    cn.Close();
                    context.Response.Buffer = true;
                    context.Response.BinaryWrite(data);
                }
            }
            catch
            {
            }
        }
        // Reached on every path; closing an already closed reader or connection is a no-op.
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
