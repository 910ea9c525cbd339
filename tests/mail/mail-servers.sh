#!/bin/bash
# Starts or stops the local mail servers that the mail jobs use (Company_Setup's seeded settings):
# Debian's aiosmtpd (SMTP, 127.0.0.1:2525, no AUTH, no TLS) writing every mail into DIR/Maildir, and
# dovecot-pop3d (POP3, 127.0.0.1:1110, no SSL) serving that Maildir to admin@localhost / secret.
# Usage: mail-servers.sh start|stop|start-pop3|stop-pop3 DIR
#   DIR: a folder for the Maildir, the dovecot config, logs and pid file (made when missing).
#   start/stop: both servers; start-pop3/stop-pop3: only dovecot (after a start).
set -e
action=$1
[ -n "$2" ] || { echo "usage: $0 start|stop|start-pop3|stop-pop3 DIR" >&2; exit 2; }
dir=$(mkdir -p "$2" && cd "$2" && pwd)
smtp_port=2525
pop3_port=1110

listening() { (exec 3<>/dev/tcp/127.0.0.1/$1) 2>/dev/null; }

wait_ports() { # wait_ports up|down PORT...
    local want=$1; shift
    for i in $(seq 100); do
        local ok=1
        for port in "$@"; do
            if listening $port; then [ $want = up ] || ok=0; else [ $want = down ] || ok=0; fi
        done
        [ $ok = 1 ] && return 0
        sleep 0.1
    done
    echo "ports $* not $want; see $dir/*.log" >&2
    cat "$dir/smtpd.log" "$dir/dovecot.out" "$dir/dovecot.log" >&2 2>/dev/null || true
    return 1
}

write_config() {
    mkdir -p "$dir/Maildir/cur" "$dir/Maildir/new" "$dir/Maildir/tmp" "$dir/run" "$dir/state"
    # Dovecot refuses mail access as root: as root, the Maildir belongs to nobody, and aiosmtpd drops to nobody.
    nosetuid=-n
    local mail_uid=$(id -u) mail_gid=$(id -g)
    if [ "$(id -u)" = 0 ]; then
        nosetuid=
        mail_uid=$(id -u nobody) mail_gid=$(id -g nobody)
        chown -R "$mail_uid:$mail_gid" "$dir/Maildir"
        chmod go+x "$dir"  # aiosmtpd keeps group root after its setuid
    fi
    echo 'admin@localhost:{PLAIN}secret' > "$dir/passwd"
    cat > "$dir/dovecot.conf" <<EOF
protocols = pop3
listen = 127.0.0.1
base_dir = $dir/run
state_dir = $dir/state
log_path = $dir/dovecot.log
ssl = no
disable_plaintext_auth = no
auth_mechanisms = plain
mail_location = maildir:$dir/Maildir
pop3_uidl_format = %08Xu%08Xv
passdb {
  driver = passwd-file
  args = scheme=PLAIN $dir/passwd
}
userdb {
  driver = static
  args = uid=$mail_uid gid=$mail_gid home=$dir/Maildir
}
service pop3-login {
  inet_listener pop3 {
    port = $pop3_port
  }
}
EOF
    if [ "$(id -u)" != 0 ]; then
        # Without root, every dovecot process runs as the calling user, unchrooted.
        cat >> "$dir/dovecot.conf" <<EOF
default_internal_user = $(id -un)
default_internal_group = $(id -gn)
default_login_user = $(id -un)
service pop3-login {
  chroot =
}
service anvil {
  chroot =
}
EOF
    fi
}

start_pop3() {
    dovecot -c "$dir/dovecot.conf" < /dev/null > "$dir/dovecot.out" 2>&1
}

stop_pop3() {
    [ -f "$dir/dovecot.conf" ] && dovecot -c "$dir/dovecot.conf" stop > /dev/null 2>&1 || true
}

case $action in
start)
    for port in $smtp_port $pop3_port; do
        if listening $port; then echo "port $port is already in use" >&2; exit 1; fi
    done
    write_config
    setsid /usr/bin/python3 -m aiosmtpd $nosetuid -l 127.0.0.1:$smtp_port -c aiosmtpd.handlers.Mailbox "$dir/Maildir" \
        < /dev/null > "$dir/smtpd.log" 2>&1 &
    echo $! > "$dir/smtpd.pid"
    start_pop3
    wait_ports up $smtp_port $pop3_port
    ;;
stop)
    stop_pop3
    [ -f "$dir/smtpd.pid" ] && kill "$(cat "$dir/smtpd.pid")" 2>/dev/null || true
    rm -f "$dir/smtpd.pid"
    wait_ports down $smtp_port $pop3_port
    ;;
start-pop3)
    start_pop3
    wait_ports up $pop3_port
    ;;
stop-pop3)
    stop_pop3
    wait_ports down $pop3_port
    ;;
*)
    echo "usage: $0 start|stop|start-pop3|stop-pop3 DIR" >&2
    exit 2
    ;;
esac
