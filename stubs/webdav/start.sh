#!/bin/bash
# Starts Debian's apache2 with mod_dav as the WebDAV storage node, from a config generated in DIR.
#   start.sh [DIR] [PORT] [USER] [PASSWORD]   serves DIR/storage at http://127.0.0.1:PORT/dav/
#   start.sh stop [DIR]                       stops the server started on DIR
set -e
if [ "$1" = stop ]; then STOP=1; shift; fi
DIR=$(realpath -m "${1:-/tmp/zendebex-webdav}")
PORT=${2:-18081}
DAVUSER=${3:-user}
DAVPASS=${4:-password}
MOD=/usr/lib/apache2/modules

# Stops a server already running on DIR, so a second start replaces it; a stale pid file whose
# process is not apache2 is only removed.
if [ -f "$DIR/apache2.pid" ]; then
	PID=$(cat "$DIR/apache2.pid")
	if grep -qa apache2 "/proc/$PID/cmdline" 2>/dev/null; then
		kill "$PID"
		while kill -0 "$PID" 2>/dev/null; do sleep 0.1; done
	fi
	rm -f "$DIR/apache2.pid"
fi
[ -n "$STOP" ] && exit 0

mkdir -p "$DIR/storage" "$DIR/lock" "$DIR/logs"
htpasswd -cbB "$DIR/htpasswd" "$DAVUSER" "$DAVPASS" 2>/dev/null
chmod 644 "$DIR/htpasswd"
# As root the workers run as www-data, which must write the storage and the lock database.
[ "$(id -u)" = 0 ] && chown -R www-data:www-data "$DIR/storage" "$DIR/lock"

cat > "$DIR/apache2.conf" <<CONF
ServerRoot "$DIR"
ServerName 127.0.0.1
Listen 127.0.0.1:$PORT
PidFile "$DIR/apache2.pid"
ErrorLog "$DIR/logs/error.log"
LogFormat "%h %u %t \"%r\" %>s %b" common
CustomLog "$DIR/logs/access.log" common
LoadModule mpm_event_module $MOD/mod_mpm_event.so
LoadModule authn_core_module $MOD/mod_authn_core.so
LoadModule authn_file_module $MOD/mod_authn_file.so
LoadModule authz_core_module $MOD/mod_authz_core.so
LoadModule authz_user_module $MOD/mod_authz_user.so
LoadModule auth_basic_module $MOD/mod_auth_basic.so
LoadModule alias_module $MOD/mod_alias.so
LoadModule mime_module $MOD/mod_mime.so
LoadModule dav_module $MOD/mod_dav.so
LoadModule dav_fs_module $MOD/mod_dav_fs.so
User www-data
Group www-data
TypesConfig /etc/mime.types
DavLockDB "$DIR/lock/DavLock"
<Directory />
	Require all denied
</Directory>
Alias /dav "$DIR/storage"
<Directory "$DIR/storage">
	Dav On
	AuthType Basic
	AuthName "WebDAV storage"
	AuthUserFile "$DIR/htpasswd"
	Require valid-user
</Directory>
CONF

/usr/sbin/apache2 -f "$DIR/apache2.conf" -k start
for i in $(seq 50); do
	(exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null && { echo "http://127.0.0.1:$PORT/dav"; exit 0; }
	sleep 0.1
done
echo "apache2 did not answer on port $PORT; see $DIR/logs/error.log" >&2
exit 1
