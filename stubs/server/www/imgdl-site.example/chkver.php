<!-- Stand-in for the version site's check page: it always refuses (it has no CheckString). -->
<html>
<body>
<a href="download/">DownloadURL</a>
<a href="bbs/">BBSURL</a>
</body>
</html>
