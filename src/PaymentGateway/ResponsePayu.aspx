<%@ Page Language="C#" Src="ResponsePayu.aspx.cs" Inherits="PaymentGateway_ResponsePayu" %>
<form id="form1" runat="server"></form>
