<%@ WebHandler Language="C#" CodeBehind="VisitorPhoto.ashx.cs" Class="VisitorPhoto" %>
