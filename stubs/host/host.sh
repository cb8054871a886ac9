#!/usr/bin/env bash
# Stand-in for the SharePoint farm's hosting: lays out the site from the build as a solution deployment
# would, serves it with nginx and fastcgi-mono-server4, with the UKPMC stand-in beside it; and runs the
# admin stand-in command against the same content file.
# Usage: host.sh start | stop | admin <command> [arguments]
# Settings (environment): PORT (8080), FCGI_PORT (9000), UKPMC_PORT (8091), HOST_DIR (.host),
# SP_CONTENT_FILE ($HOST_DIR/content.xml), NO_BUILD (set: use the existing build).
set -e
ROOT=$(cd "$(dirname "$0")/../.." && pwd)
HOST_DIR=$(mkdir -p "${HOST_DIR:-$ROOT/.host}" && cd "${HOST_DIR:-$ROOT/.host}" && pwd)
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-9000}
UKPMC_PORT=${UKPMC_PORT:-8091}
SITE=$HOST_DIR/site
export SP_CONTENT_FILE=${SP_CONTENT_FILE:-$HOST_DIR/content.xml}
export BING_PAGES_FILE=$ROOT/stubs/data/bing-pages.xml
export UKPMC_ARTICLES_FILE=$ROOT/stubs/data/ukpmc-articles.xml

put() { mkdir -p "$(dirname "$SITE/$2")"; cp "$ROOT/$1" "$SITE/$2"; }

deploy() {
    rm -rf "$SITE"
    mkdir -p "$SITE/bin" "$HOST_DIR/tmp"
    for f in "$ROOT"/0*/bin/Debug/net48/* "$ROOT"/stubs/*/bin/Debug/net48/*; do
        case $f in *.dll|*.exe) cp "$f" "$SITE/bin/" ;; esac
    done
    for f in "$ROOT"/stubs/host/*.aspx; do put "stubs/host/${f##*/}" "${f##*/}"; done
    sed "s/@UKPMC_PORT@/$UKPMC_PORT/" "$ROOT/stubs/host/web.config" > "$SITE/web.config"
    put 001_MetaSearchSearchLiterature/src/Search-LiteratureUserControl.ascx "_CONTROLTEMPLATES/MetaSearch/Search-Literature/Search-LiteratureUserControl.ascx"
    put 003_SELinks/src/SE_Links/SE_LinksUserControl.ascx "_CONTROLTEMPLATES/SELinks/SE Links/SE LinksUserControl.ascx"
    put 004_SummonSearchSummonSearch/src/Summon_SearchUserControl.ascx "_CONTROLTEMPLATES/SummonSearch/Summon Search/Summon SearchUserControl.ascx"
    put 005_Disclaimer/src/Disclaimer/DisclaimerUserControl.ascx "_CONTROLTEMPLATES/Disclaimer/Disclaimer/DisclaimerUserControl.ascx"
    put 006_RDSResearchDataStore/src/ResearchDataStoreUserControl.ascx "_CONTROLTEMPLATES/RDS/ResearchDataStore/ResearchDataStoreUserControl.ascx"
    put 007_CreatePersonalSiteCreatePersonal/src/Create_Personal_SiteUserControl.ascx "_CONTROLTEMPLATES/CreatePersonalSite/Create Personal Site/Create Personal SiteUserControl.ascx"
    put 007_CreatePersonalSiteCreatePersonal/src/Layouts/CreatePersonalSite/LorreTraMyContentV8.wsp "_layouts/CreatePersonalSite/LorreTraMyContentV8.wsp"
    put 008_SiteProjectsInfo/src/ProjectsInfo.svc "_vti_bin/SiteProjectsInfo/ProjectsInfo.svc"
}

stop() {
    for name in fastcgi ukpmc; do
        [ -f "$HOST_DIR/$name.pid" ] && kill "$(cat "$HOST_DIR/$name.pid")" 2>/dev/null || true
        rm -f "$HOST_DIR/$name.pid"
    done
    [ -f "$HOST_DIR/nginx.pid" ] && nginx -c "$HOST_DIR/nginx.conf" -p "$HOST_DIR" -s stop 2>/dev/null || true
}

case "$1" in
start)
    stop
    [ -n "$NO_BUILD" ] || dotnet build "$ROOT/Backend.slnx" -nologo -v q
    deploy
    [ -f "$SP_CONTENT_FILE" ] || sed "s/@PORT@/$PORT/" "$ROOT/stubs/host/content.xml" > "$SP_CONTENT_FILE"
    cat > "$HOST_DIR/nginx.conf" <<NGINX
user root;
worker_processes 1;
pid $HOST_DIR/nginx.pid;
error_log $HOST_DIR/nginx.log;
events { worker_connections 64; }
http {
    access_log off;
    client_body_temp_path $HOST_DIR/tmp;
    fastcgi_temp_path $HOST_DIR/tmp;
    server {
        listen 127.0.0.1:$PORT;
        root $SITE;
        index default.aspx;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_split_path_info ^(.+?\.svc)(/.*)\$;
            fastcgi_param PATH_INFO \$fastcgi_path_info;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
        }
    }
}
NGINX
    nohup mono "$SITE/bin/Ukpmc.exe" "$UKPMC_PORT" > "$HOST_DIR/ukpmc.log" 2>&1 &
    echo $! > "$HOST_DIR/ukpmc.pid"
    nohup fastcgi-mono-server4 --applications=/:"$SITE" --socket=tcp:127.0.0.1:"$FCGI_PORT" > "$HOST_DIR/fastcgi.log" 2>&1 &
    echo $! > "$HOST_DIR/fastcgi.pid"
    nginx -c "$HOST_DIR/nginx.conf" -p "$HOST_DIR" 2>/dev/null
    for i in $(seq 120); do
        curl -sf -o /dev/null -u 'warm.up:' "http://127.0.0.1:$PORT/default.aspx" && break
        sleep 1
    done
    echo "Started; sign in with any user name, e.g. 0#.w|corp\\jo.smith, any password:"
    for site in "" /projects/alpha; do
        for f in "$ROOT"/stubs/host/*.aspx; do echo "  http://127.0.0.1:$PORT$site/${f##*/}"; done
    done
    echo "  http://127.0.0.1:$PORT/_vti_bin/SiteProjectsInfo/ProjectsInfo.svc/ProjectsInfo"
    ;;
stop) stop ;;
admin) shift; exec mono "$SITE/bin/Admin.exe" "$@" ;;
*) echo "usage: $0 start | stop | admin <command> [arguments]" >&2; exit 2 ;;
esac
