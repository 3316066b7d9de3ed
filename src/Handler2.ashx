<%@ WebHandler Language="C#" CodeBehind="Handler2.ashx.cs" Class="Handler2" %>
