<?xml version="1.0" encoding="UTF-8"?>
<!-- Turns a configuration server's hierarchy (xmlconfsrv/subscribers/subscriber: id, path/node...)
     into the first nodes under its ULA node (galbezo/node). Subscribers sharing a first path node
     (e.g. "Agents") share one node; the last node of each path carries the subscriber id, under which
     the snap-in attaches the nodes of that subscriber's own configuration. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" encoding="UTF-8"/>
  <xsl:key name="first" match="subscriber/path/node" use="@displayname"/>
  <xsl:template match="/">
    <galbezo>
      <xsl:for-each select="xmlconfsrv/subscribers/subscriber/path/node[generate-id() = generate-id(key('first', @displayname)[1])]">
        <node>
          <xsl:copy-of select="@*"/>
          <xsl:choose>
            <xsl:when test="node">
              <xsl:for-each select="key('first', @displayname)/node">
                <xsl:apply-templates select="."/>
              </xsl:for-each>
            </xsl:when>
            <xsl:otherwise>
              <xsl:attribute name="id"><xsl:value-of select="../../id"/></xsl:attribute>
              <xsl:copy-of select="key"/>
            </xsl:otherwise>
          </xsl:choose>
        </node>
      </xsl:for-each>
    </galbezo>
  </xsl:template>
  <!-- a deeper path node: the last one of a path is the subscriber's -->
  <xsl:template match="node">
    <node>
      <xsl:copy-of select="@*"/>
      <xsl:choose>
        <xsl:when test="node"><xsl:apply-templates select="node"/></xsl:when>
        <xsl:otherwise>
          <xsl:attribute name="id"><xsl:value-of select="ancestor::subscriber/id"/></xsl:attribute>
          <xsl:copy-of select="key"/>
        </xsl:otherwise>
      </xsl:choose>
    </node>
  </xsl:template>
</xsl:stylesheet>
