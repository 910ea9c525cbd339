<%@ Page Language="C#" EnableSessionState="True" %>

<!DOCTYPE html>
<html xmlns="http://www.w3.org/1999/xhtml">
<head><title>Print</title></head>
<body onload="window.print();">
    <%= Session["PrintMe"] %>
</body>
</html>
