<%@ WebHandler Language="C#" CodeBehind="Handlerprincipal.ashx.cs" Class="principalHandler" %>
