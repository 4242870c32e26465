<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="/PatchLog">
    <html>
      <head><title><xsl:value-of select="@PatchName"/></title></head>
      <body>
        <h1><xsl:value-of select="@PatchName"/></h1>
        <table border="1">
          <tr><th>Version</th><td><xsl:value-of select="@PatchVersion"/></td></tr>
          <tr><th>Started</th><td><xsl:value-of select="@StartTime"/></td></tr>
          <tr><th>Ended</th><td><xsl:value-of select="@EndTime"/></td></tr>
        </table>
        <table border="1">
          <tr><th>Time</th><th>Type</th><th>Message</th></tr>
          <xsl:for-each select="LogEntries/LogEntry">
            <tr>
              <td><xsl:value-of select="EntryTime"/></td>
              <td><xsl:value-of select="EntryType"/></td>
              <td><xsl:value-of select="Message"/></td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
