<%@ WebHandler Language="C#" CodeBehind="Veh_Reg_Photo.ashx.cs" Class="Veh_Reg_Photo" %>
