/*
 * Writes the g_photo bytes from stdphoto for the app_no given as the id query value. It writes
 * nothing when the id is empty, no row matches or the column is NULL.
 */
using System;
using System.Configuration;
using System.Web;
using System.Data.SqlClient;


public class Hgaurdianphoto : IHttpHandler
{
    public string GetConnectionString()
    {
        return ConfigurationManager.AppSettings["con"].ToString();
    }

    public void ProcessRequest(HttpContext context)
    {
        // Every exception, including a missing id key or a failed query, is discarded here, so the
        // client then gets an empty response.
        try
        {
            string U_ID = "";
            U_ID = context.Request.QueryString["id"].ToString();
            // An empty id skips the database entirely, and no connection is opened.
            if (U_ID != "")
            {

                SqlConnection cn = new SqlConnection(GetConnectionString());
                SqlCommand cmd = new SqlCommand();
                cmd.CommandText = "select g_photo from stdphoto where app_no=@app_no";
                cmd.Parameters.AddWithValue("@app_no", U_ID);
                cmd.Connection = cn;
                cn.Open();
                SqlDataReader dr = cmd.ExecuteReader();
                if (dr.Read())
                {
                    if (dr["g_photo"] != DBNull.Value)
                    {
                        byte[] data = (byte[])dr["g_photo"];
                        dr.Close();
                        cn.Close();
                        context.Response.Buffer = true;
                        context.Response.BinaryWrite(data);
                    }
                }
                dr.Close();
                cn.Close();
            }
        }
        catch
        {

        }


    }

    public bool IsReusable
    {
        get
        {
            return false;
        }
    }


}
