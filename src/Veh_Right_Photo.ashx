<%@ WebHandler Language="C#" CodeBehind="Veh_Right_Photo.ashx.cs" Class="Veh_Right_Photo" %>
