/*
 * Writes the v_right bytes from Vehicle_Insurance for the Veh_ID given as the id query value; when
 * no row matches or the column is NULL, the response body stays empty.
 */
using System;
using System.Configuration;
using System.Web;
using System.Data.SqlClient;

public class Veh_Right_Photo : IHttpHandler
{
    public string GetConnectionString()
    {
        return ConfigurationManager.AppSettings["con"].ToString();
    }

    public void ProcessRequest(HttpContext context)
    {
        string U_ID = "";
        // With no id key, QueryString yields null and ToString throws before the connection is
        // created.
        U_ID = context.Request.QueryString["id"].ToString();
        SqlConnection cn = new SqlConnection(GetConnectionString());
        SqlCommand cmd = new SqlCommand();
        cmd.CommandText = "select v_right from Vehicle_Insurance where Veh_ID=@Veh_ID";
        cmd.Parameters.AddWithValue("@Veh_ID", U_ID);
        cmd.Connection = cn;
        cn.Open();
        SqlDataReader dr = cmd.ExecuteReader();
        dr.Read();
        if (dr.HasRows)
        {
            try
            {
                if (dr["v_right"] != DBNull.Value)
                {
                    byte[] data = (byte[])dr["v_right"];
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
        // Closes on every path; after the early close inside the try, calling Close again is a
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
