<%@ WebHandler Language="C#" CodeBehind="Handler8.ashx.cs" Class="Handler8" %>
