<%@ WebHandler Language="C#" CodeBehind="Principalsign.ashx.cs" Class="Principalsign" %>
