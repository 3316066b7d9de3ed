/*
 * Looks up the photo bytes in stdphoto for the app_no that registration links to the rollno query
 * value and writes them to the response. It writes ~/images/dummyimg.png instead when no row
 * matches or the photo is NULL or empty.
 */
using System;
using System.Web;
using System.Data.SqlClient;
using System.Configuration;

public class Handler2 : IHttpHandler
{
    public string GetConnectionString()
    {
        return ConfigurationManager.AppSettings["con"].ToString();
    }

    public void ProcessRequest(HttpContext context)
    {
        SqlConnection cn = new SqlConnection(GetConnectionString());
        SqlCommand cmd = new SqlCommand();
        string rollno = context.Request.QueryString["rollno"].ToString();
        cmd.CommandText = "select photo from stdphoto where app_no in(select app_no from registration where roll_no=@rollno)";
        cmd.Parameters.AddWithValue("@rollno", rollno);

        cmd.Connection = cn;
        cn.Open();
        SqlDataReader dr = cmd.ExecuteReader();
        if (dr.Read())
        {
            // NULL becomes a zero-length array, so the one Length test below covers both NULL and
            // empty photos.
            byte[] data = dr["photo"] != DBNull.Value ? (byte[])dr["photo"] : new byte[0];
            dr.Close();
            cn.Close();
            context.Response.Buffer = true;
            if (data.Length > 0)
                context.Response.BinaryWrite(data);
            else
                context.Response.WriteFile("~/images/dummyimg.png");
        }
        else
            context.Response.WriteFile("~/images/dummyimg.png");
        // Only the no-row path reaches here with both still open; after the early close above,
        // closing again is a no-op.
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
