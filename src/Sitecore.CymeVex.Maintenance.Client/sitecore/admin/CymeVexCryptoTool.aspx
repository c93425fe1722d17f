<%@ Page Language="C#" AutoEventWireup="true" Inherits="Sitecore.CymeVex.Maintenance.Client.Admin.CymeVexCryptoTool" %>
<!DOCTYPE html>
<html>
<head>
  <title>CymeVex Crypto Tool</title>
</head>
<body>
  <form id="mainForm" runat="server">
    <h1>CymeVex Crypto Tool</h1>
    <p>Re-encrypts the credentials of every Komfo client with the keys of the connection string
      "<asp:Literal ID="CryptoKeysConnectionStringName" runat="server" />", reading them with the keys of
      "<asp:Literal ID="CryptoKeysExpiredConnectionStringName" runat="server" />" where needed, and empties the CymeVex database.</p>
    <asp:Button ID="RunButton" runat="server" Text="Run" OnClick="RunButtonClick" />
    <div id="progressContainer" runat="server">
      <p id="progress">Starting...</p>
    </div>
  </form>
  <script>
    function poll() {
      var request = new XMLHttpRequest();
      request.open("POST", "CymeVexCryptoTool.aspx/GetProgress");
      request.setRequestHeader("Content-Type", "application/json; charset=utf-8");
      request.onload = function () {
        var progress = request.status == 200 ? JSON.parse(request.responseText).d : null;
        if (progress) {
          document.getElementById("progress").innerText = progress.Description + " " + progress.Current + " / " + progress.Total + (progress.JobFailed ? " Failed." : "");
          if (progress.JobFailed || (progress.Current >= progress.Total && progress.Description.indexOf("Cleaning") == 0)) {
            return;
          }
        }
        setTimeout(poll, 2000);
      };
      request.send("{}");
    }
    if (<%= TrackProgress ? "true" : "false" %>) {
      poll();
    }
  </script>
</body>
</html>
