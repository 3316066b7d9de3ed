<%@ WebHandler Language="C#" CodeBehind="Hmotherphoto.ashx.cs" Class="Hmotherphoto" %>
