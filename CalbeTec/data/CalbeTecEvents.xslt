<?xml version="1.0" encoding="utf-8"?>
<!-- One POSEventMessage becomes one TransactionBlock holding its content; the plug-in routes it by .//till. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="/POSEventMessage">
    <TransactionBlock>
      <xsl:copy-of select="@*|node()"/>
    </TransactionBlock>
  </xsl:template>
</xsl:stylesheet>
