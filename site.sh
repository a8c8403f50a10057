#!/bin/bash
# Starts the site: MariaDB with db/schema.sql, the Enterprise Library stand-in built into src/bin,
# fastcgi-mono-server4 and nginx on 127.0.0.1:8080. "bash site.sh stop" stops them.
cd "$(dirname "$0")"
if [ "$1" = stop ]; then
    kill $(cat /tmp/pg-nginx.pid /tmp/pg-fastcgi.pid) && rm /tmp/pg-fastcgi.pid
    service mariadb stop
    exit
fi
set -e
service mariadb start > /dev/null
mariadb < db/schema.sql
dotnet build -c Release stubs
fastcgi-mono-server4 /applications=/:$PWD/src/ /socket=tcp:127.0.0.1:9000 > /tmp/pg-fastcgi.log 2>&1 &
echo $! > /tmp/pg-fastcgi.pid
cat > /tmp/pg-nginx.conf <<CONF
pid /tmp/pg-nginx.pid;
events {}
http {
    server {
        listen 127.0.0.1:8080;
        root $PWD/src;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
CONF
nginx -c /tmp/pg-nginx.conf
curl -sf -o /dev/null --retry 60 --retry-connrefused --retry-delay 1 http://127.0.0.1:8080/PaymentGateway/ResponsePayu.aspx
