<%@ Application Codebehind="Global.asax.cs" Inherits="LMSBankApi.WebApiApplication" Language="C#" %>
