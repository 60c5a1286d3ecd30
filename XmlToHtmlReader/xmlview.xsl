<?xml version="1.0" encoding="utf-8"?>
<!-- Default stylesheet: an html document with an empty body, which XmlToHtmlParser fills with the
     list of the input's leaf elements. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="/">
    <html>
      <body></body>
    </html>
  </xsl:template>
</xsl:stylesheet>
