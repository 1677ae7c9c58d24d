<%@ Page Language="C#" Inherits="_Default" %>
<html>
<head id="Head1" runat="server"></head>
<body>
<form runat="server">
<asp:Login ID="Login1" runat="server" OnAuthenticate="ValidateUser" />
</form>
</body>
</html>
