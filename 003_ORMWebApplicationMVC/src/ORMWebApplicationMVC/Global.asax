<%@ Application Codebehind="Global.asax.cs" Inherits="ORMWebApplicationMVC.MvcApplication" Language="C#" %>
