<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:param name="heading" select="'Books'" />
  <xsl:template match="/">
    <html>
      <body>
        <h1><xsl:value-of select="$heading" /></h1>
        <ul>
          <xsl:for-each select="catalog/book">
            <li><xsl:value-of select="title" /></li>
          </xsl:for-each>
        </ul>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
