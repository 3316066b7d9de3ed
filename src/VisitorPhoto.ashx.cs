/*
 * Writes the VisitorPhoto bytes from VisitorsPhoto for the VisitorID query value; when no row
 * matches, the response is left empty.
 */
using System;
using System.Configuration;
using System.Web;
using System.Data.SqlClient;

public class VisitorPhoto : IHttpHandler
{
    public string GetConnectionString()
    {
        return ConfigurationManager.AppSettings["con"].ToString();
    }

    public void ProcessRequest(HttpContext context)
    {
        // The value is read without ToString, so a missing key leaves VisitorID null rather than
        // throwing here.
        string VisitorID = context.Request.QueryString["VisitorID"];
        SqlConnection cn = new SqlConnection(GetConnectionString());
        SqlCommand cmd = new SqlCommand();
        

        // The query text and its parameter are set only when VisitorID is present.
        if(VisitorID != null)
        {
            cmd.CommandText = "select VisitorPhoto from VisitorsPhoto where VisitorID=@VisitorID";
            cmd.Parameters.AddWithValue("@VisitorID", VisitorID);
        }

        cmd.Connection = cn;
        cn.Open();
        SqlDataReader dr = cmd.ExecuteReader();
        dr.Read();
        if (dr.HasRows)
        {
            byte[] data = (byte[])dr["VisitorPhoto"];
            context.Response.Buffer = true;
            context.Response.BinaryWrite(data);

        }

        // Closes on both paths; the write above leaves the reader and connection open until here.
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
