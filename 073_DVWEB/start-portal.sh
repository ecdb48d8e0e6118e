#!/usr/bin/env bash
# Starts the portal (073) on http://127.0.0.1:8073/ : fastcgi-mono-server4 on 127.0.0.1:9073 behind nginx.
# Needs the Driver service (130) running for sign-in. Build first: dotnet build 073_DVWEB/DVWEB.csproj
set -eu
site="$(cd "$(dirname "$0")" && pwd)"
run="${TMPDIR:-/tmp}/dvweb-nginx"; mkdir -p "$run"
cat > "$run/nginx.conf" <<CONF
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
  access_log $run/access.log;
  server {
    listen 127.0.0.1:8073;
    root $site;
    index Default.aspx;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_index Default.aspx;
      fastcgi_pass 127.0.0.1:9073;
    }
  }
}
CONF
cd "$site"   # (web.config names the Driver service's database from here)
MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:9073 &
echo $! > "$run/fastcgi.pid"
nginx -c "$run/nginx.conf"
echo "portal: http://127.0.0.1:8073/Login.aspx"
