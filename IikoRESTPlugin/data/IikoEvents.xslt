<?xml version="1.0" encoding="utf-8"?>
<!-- IikoREST: the events list of one poll to one TransactionBlock per event, named by the event
     type (FunctionMap.txt gives its function number), with the event's attributes as elements
     named by their ids; the attribute "terminal" keys the block. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes" omit-xml-declaration="yes"/>

  <xsl:template match="/">
    <Events>
      <xsl:apply-templates select="//event"/>
    </Events>
  </xsl:template>

  <xsl:template match="event">
    <TransactionBlock>
      <FunctionName><xsl:value-of select="type"/></FunctionName>
      <EventId><xsl:value-of select="id"/></EventId>
      <TransactionTimestamp><xsl:value-of select="date"/></TransactionTimestamp>
      <xsl:for-each select="attribute">
        <xsl:element name="{normalize-space(name)}"><xsl:value-of select="value"/></xsl:element>
      </xsl:for-each>
    </TransactionBlock>
  </xsl:template>
</xsl:stylesheet>
