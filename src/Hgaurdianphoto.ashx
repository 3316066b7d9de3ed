<%@ WebHandler Language="C#" CodeBehind="Hgaurdianphoto.ashx.cs" Class="Hgaurdianphoto" %>
