#!/usr/bin/env bash
# Starts LMSBankApi on http://127.0.0.1:8080: PostgreSQL (with db/ loaded), the bank gateway
# stand-in on 127.0.0.1:8090 (reached through nginx as 127.0.0.1:8080/gateway, /crypto, /mivivo,
# /limits), sshd for SFTP on 127.0.0.1:22, the app under fastcgi-mono-server4, and nginx in front
# of them. Stop it with host/stop.sh.
set -euo pipefail
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
RUN="$ROOT/run"
mkdir -p "$RUN/nginx" "$ROOT/App_Data/logs" "$ROOT/App_Data/files/archived" "$ROOT/App_Data/files/error" "$ROOT/App_Data/files/officeorder" "$ROOT/App_Data/reports" "$ROOT/App_Data/sftp/LMS/DSCEnrollmentData/ToMIVIVO" "$ROOT/App_Data/sftp/LMS/DSCEnrollmentData/ToCPSMS" "$ROOT/App_Data/mivivo/LMS/DSCEnrollmentData/ToMIVIVO" "$ROOT/LMS/DSCEnrollmentData/ToCPSMS" "$ROOT/ImportFiles"

bash "$ROOT/db/load.sh"

GATEWAY="$ROOT/stubs/BankGateway/bin/Debug/net48/BankGateway.exe"
[ -f "$ROOT/bin/LMSBankApi.dll" ] && [ -f "$GATEWAY" ] || dotnet build "$ROOT/LMSBankApi.csproj" -nologo -v q
bash "$ROOT/host/stop.sh" >/dev/null 2>&1 || true

# The bank's outside services (stubs/BankGateway): state and SMS outbox in run/gateway.
nohup mono "$GATEWAY" "$ROOT/stubs/BankGateway/bank.json" "$RUN/gateway" http://127.0.0.1:8090/ \
    > "$RUN/gateway.log" 2>&1 &
echo $! > "$RUN/gateway.pid"

# SFTP (settings BulkTtumFtp*): Debian's sshd on 127.0.0.1:22, internal-sftp only, for the user
# and password that Web.config names, chrooted to run/sftp, so files land in run/sftp/<BulkTtumFtpPath>.
setting() { sed -n "s/.*key=\"$1\" value=\"\([^\"]*\)\".*/\1/p" "$ROOT/Web.config"; }
SFTP_USER=$(setting BulkTtumFtpServerUname)
id "$SFTP_USER" >/dev/null 2>&1 || useradd -M -d / -s /usr/sbin/nologin "$SFTP_USER"
echo "$SFTP_USER:$(setting BulkTtumFtpServerPass)" | chpasswd
mkdir -p "$RUN/sftp/$(setting BulkTtumFtpPath)" /run/sshd
chmod 755 "$RUN" "$RUN/sftp"
chown "$SFTP_USER" "$RUN/sftp/$(setting BulkTtumFtpPath)"
[ -f "$RUN/ssh_host_ed25519_key" ] || ssh-keygen -q -t ed25519 -N "" -f "$RUN/ssh_host_ed25519_key"
cat > "$RUN/sshd_config" <<CONF
ListenAddress 127.0.0.1
Port 22
HostKey $RUN/ssh_host_ed25519_key
PidFile $RUN/sshd.pid
PasswordAuthentication yes
KbdInteractiveAuthentication no
PubkeyAuthentication no
UsePAM no
AllowUsers $SFTP_USER
Subsystem sftp internal-sftp
Match User $SFTP_USER
    ChrootDirectory $RUN/sftp
    ForceCommand internal-sftp
    AllowTcpForwarding no
    X11Forwarding no
CONF
/usr/sbin/sshd -f "$RUN/sshd_config" -E "$RUN/sshd.log"

cd "$ROOT"
MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$ROOT" /socket=tcp:127.0.0.1:9000 \
    > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"

cat > "$RUN/nginx.conf" <<CONF
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 64; }
http {
    access_log $RUN/nginx-access.log;
    client_body_temp_path $RUN/nginx/body;
    fastcgi_temp_path $RUN/nginx/fastcgi;
    proxy_temp_path $RUN/nginx/proxy;
    uwsgi_temp_path $RUN/nginx/uwsgi;
    scgi_temp_path $RUN/nginx/scgi;
    client_max_body_size 50m;
    server {
        listen 127.0.0.1:8080;
        root $ROOT;
        # The bank's outside services (stubs/BankGateway), as the settings name them.
        location ~ ^/(gateway|crypto|mivivo|limits)/ {
            proxy_pass http://127.0.0.1:8090;
        }
        location / {
            fastcgi_pass 127.0.0.1:9000;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
nginx -c "$RUN/nginx.conf"

for i in $(seq 1 30); do
    curl -s -o /dev/null http://127.0.0.1:8090/ && break
    sleep 1
done
for i in $(seq 1 90); do
    code=$(curl -s -o /dev/null -w '%{http_code}' http://127.0.0.1:8080/api/UserLoginAPi/GetTodayDate || true)
    if [ "$code" != "000" ] && [ "$code" != "502" ] && [ "$code" != "504" ]; then
        echo "LMSBankApi is up on http://127.0.0.1:8080"
        exit 0
    fi
    sleep 1
done
echo "LMSBankApi did not start; see $RUN/fastcgi.log" >&2
exit 1
