/*
 * Reads principal_sign from the first collinfo row and saves a JPEG copy of it as
 * ~/college/Principal_Signature.jpeg. It then writes the stored bytes themselves to the response,
 * not the JPEG.
 */
using System;
using System.Configuration;
using System.IO;
using System.Web;
using System.Data.SqlClient;
using System.Drawing;

public class Principalsign : IHttpHandler
{
    public string GetConnectionString()
    {
        return ConfigurationManager.AppSettings["con"].ToString();
    }

    public void ProcessRequest(HttpContext context)
    {

        MemoryStream memoryStream = new MemoryStream();
        SqlConnection cn = new SqlConnection(GetConnectionString());
        SqlCommand cmd = new SqlCommand();
        cmd.CommandText = "select principal_sign from collinfo";
        cmd.Connection = cn;
        cn.Open();
        SqlDataReader dr = cmd.ExecuteReader();
        if (dr.Read())
        {
            // A NULL column converts to an empty string, so rows with no signature skip both the
            // file save and the write.
            if (dr["principal_sign"].ToString() != string.Empty)
            {
                byte[] data = (byte[])dr["principal_sign"];
                dr.Close();
                cn.Close();
                memoryStream.Write(data, 0, data.Length);
                if (data.Length > 0)
                {
                    // Write left the position at the end of the stream; without rewinding,
                    // FromStream would find no data to read.
                    memoryStream.Position = 0;
                    Image img = Image.FromStream(memoryStream, false, false);
                    // Each request that finds a non-empty signature overwrites this file.
                    img.Save(HttpContext.Current.Server.MapPath("~/college/Principal_Signature.jpeg"), System.Drawing.Imaging.ImageFormat.Jpeg);
                    img.Dispose();
                }
                context.Response.Buffer = true;
                context.Response.BinaryWrite(data);
                memoryStream.Dispose();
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
