#!/usr/bin/env bash
# Starts the OData feed site (037) on http://127.0.0.1:8037/ : fastcgi-mono-server4 on 127.0.0.1:9037 behind nginx.
# Build first: dotnet build 037_BelmeZa/BelmeZa.csproj
set -eu
site="$(cd "$(dirname "$0")" && pwd)"
run="${TMPDIR:-/tmp}/belmeza-nginx"; mkdir -p "$run"
# the security database of the security-server stand-in (web.config: CnDBAIEntities)
mkdir -p "$site/App_Data"
[ -s "$site/App_Data/CnDBAI.db" ] || sqlite3 "$site/App_Data/CnDBAI.db" < "$site/../077_ZalviRoDriverWCF/src/CnDBAI.sql"
cat > "$run/nginx.conf" <<CONF
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
  access_log $run/access.log;
  server {
    listen 127.0.0.1:8037;
    root $site;
    index Default.aspx;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_index Default.aspx;
      fastcgi_pass 127.0.0.1:9037;
    }
  }
}
CONF
MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:9037 &
echo $! > "$run/fastcgi.pid"
nginx -c "$run/nginx.conf"
echo "OData site: http://127.0.0.1:8037/odata/[Menu]/[SharedFolderMenuItem]/[Project].wfv/1/\$metadata"
