#!/usr/bin/env bash
# A private CUPS scheduler for the print-spooler stand-in (libwinspool.so beside PrintHtml.exe), so that
# printing needs no system print service.
#   private-cupsd.sh start DIR   starts cupsd with its files in DIR, adds the queue PDF (cups-pdf, which
#                                writes each job to ~/PDF of the job's user), makes it the default and
#                                prints the CUPS_SERVER to use (DIR/cups.sock)
#   private-cupsd.sh stop DIR    stops that cupsd
# Needs Debian's cups and printer-driver-cups-pdf; cups-pdf's backend runs only under a root cupsd. The
# filters run as CUPS's own user (lp), so DIR's parent folders must let others pass.
set -eu
command=$1
dir=$(mkdir -p "$2" && cd "$2" && pwd)
case $command in
start)
  mkdir -p "$dir/spool" "$dir/cache" "$dir/state" "$dir/log" "$dir/tmp"
  chmod 755 "$dir"
  chmod 1777 "$dir/tmp"
  cat > "$dir/cupsd.conf" <<EOF
Listen $dir/cups.sock
LogLevel warn
DefaultAuthType None
<Policy default>
  <Limit All>
    Order deny,allow
  </Limit>
</Policy>
EOF
  cat > "$dir/cups-files.conf" <<EOF
ServerRoot $dir
RequestRoot $dir/spool
CacheDir $dir/cache
StateDir $dir/state
TempDir $dir/tmp
ErrorLog $dir/log/error_log
AccessLog $dir/log/access_log
PageLog $dir/log/page_log
SystemGroup root
EOF
  cupsd -f -c "$dir/cupsd.conf" -s "$dir/cups-files.conf" </dev/null >/dev/null 2>&1 &
  echo $! > "$dir/cupsd.pid"
  export CUPS_SERVER=$dir/cups.sock
  for _ in $(seq 100); do
    [ "$(LC_ALL=C lpstat -r 2>/dev/null)" = "scheduler is running" ] && break
    sleep 0.1
  done
  lpadmin -p PDF -E -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd 2>/dev/null
  lpadmin -d PDF
  echo "$CUPS_SERVER"
  ;;
stop)
  pid=$(cat "$dir/cupsd.pid")
  kill "$pid" 2>/dev/null || true
  while kill -0 "$pid" 2>/dev/null; do sleep 0.1; done
  ;;
esac
