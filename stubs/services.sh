# Sourced by tests/run.sh and start.sh: installs what is missing, starts PostgreSQL (the IBM i
# stand-in) with stubs/xa.sql loaded, and a display (Xvfb) where none is set.
if ! command -v mono >/dev/null || ! command -v Xvfb >/dev/null || ! command -v pg_ctlcluster >/dev/null; then
    apt-get update -q && DEBIAN_FRONTEND=noninteractive apt-get install -y -q mono-complete xvfb postgresql
fi
service postgresql start >/dev/null
su postgres -c "psql -q -v ON_ERROR_STOP=1 -f -" < "$ROOT/stubs/xa.sql" 2>&1 | grep -v NOTICE || true
if [ -z "$DISPLAY" ]; then
    export DISPLAY=:97
    pgrep -f "Xvfb $DISPLAY" >/dev/null || { Xvfb $DISPLAY -screen 0 1024x768x24 >/dev/null 2>&1 & sleep 1; }
fi
export MONO_IOMAP=all
