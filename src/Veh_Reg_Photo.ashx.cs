/*
 * Writes the Reg_Photo bytes from Vehicle_Insurance for the Veh_ID given as the id query value, or
 * nothing when no row matches or the column is NULL.
 */
using System;
using System.Configuration;
using System.Web;
using System.Data.SqlClient;

public class Veh_Reg_Photo : IHttpHandler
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
        cmd.CommandText = "select Reg_Photo from Vehicle_Insurance where Veh_ID=@Veh_ID";
        cmd.Parameters.AddWithValue("@Veh_ID", U_ID);
        cmd.Connection = cn;
        cn.Open();
        SqlDataReader dr = cmd.ExecuteReader();
        // The result of Read is ignored; HasRows below decides whether a row came back.
        dr.Read();
        if (dr.HasRows)
        {
            // Errors while reading or writing the photo are caught and dropped, so the request
            // still ends normally with an empty body.
            try
            {
                if (dr["Reg_Photo"] != DBNull.Value)
                {
                    byte[] data = (byte[])dr["Reg_Photo"];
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
