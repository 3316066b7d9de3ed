<%@ WebHandler Language="C#" CodeBehind="Veh_Other2_Photo.ashx.cs" Class="Veh_Other2_Photo" %>
