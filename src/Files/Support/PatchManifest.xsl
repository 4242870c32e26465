<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="/Patch">
    <html>
      <head><title><xsl:value-of select="@Name"/></title></head>
      <body>
        <h1><xsl:value-of select="@Name"/></h1>
        <table border="1">
          <xsl:for-each select="@*">
            <tr><th><xsl:value-of select="name()"/></th><td><xsl:value-of select="."/></td></tr>
          </xsl:for-each>
        </table>
        <xsl:for-each select="Products/Product">
          <h2><xsl:value-of select="@Name"/> (<xsl:value-of select="@Version"/>)</h2>
          <table border="1">
            <tr><th>Source</th><th>Target</th><th>Source Version</th><th>Target Version</th></tr>
            <xsl:for-each select="Files/File">
              <tr>
                <td><xsl:value-of select="@SourceFolder"/>/<xsl:value-of select="@SourceFile"/></td>
                <td><xsl:value-of select="@TargetFolder"/>/<xsl:value-of select="@TargetFile"/></td>
                <td><xsl:value-of select="@SourceVersion"/></td>
                <td><xsl:value-of select="@TargetVersion"/></td>
              </tr>
            </xsl:for-each>
          </table>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
