#!/bin/bash
# Pruebas:  bash test.sh          Ejemplo:  bash test.sh example
# Arranca PostgreSQL si no corre, crea de nuevo las bases desde db/, compila, arranca los sustitutos y corre.
set -e
cd "$(dirname "$0")"
pg_lsclusters -h | grep -q online || pg_ctlcluster "$(pg_lsclusters -h | awk 'NR==1{print $1}')" main start
psql_su() { su postgres -c "psql -q -v ON_ERROR_STOP=1 $*"; }
psql_su "-c \"do \\\$\\\$ begin if not exists (select from pg_roles where rolname = 'puntoventa') then create role puntoventa login createdb password 'puntoventa'; end if; end \\\$\\\$\"" >/dev/null
# Los mismos que tests/App.config y example/App.config
BASE=puntoventa; PUERTO=8089; SMTP_PUERTO=2525; IMAP_PUERTO=1143
for base in $BASE ${BASE}_nube; do
  psql_su "-c 'drop database if exists $base' -c 'create database $base owner puntoventa'" 2>/dev/null
  for f in db/*.sql; do PGPASSWORD=puntoventa psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U puntoventa -d $base -f "$f" >/dev/null; done
done
# El sustituto de Hacienda y GoMeta (usuario y contraseña ATV con que lo conoce el emisor de las pruebas y del ejemplo)
dotnet build stubs/HaciendaServidor/HaciendaServidor.csproj -v q -nologo >/dev/null
mono stubs/HaciendaServidor/bin/Debug/net48/HaciendaServidor.exe $PUERTO usuario-atv clave-atv stubs/HaciendaServidor/datos.json > hacienda.log 2>&1 &
hacienda=$!
# Correo (paquetes de Debian): SMTP de aiosmtpd, que guarda cada mensaje en el Maildir tests/bin/correo, e IMAP de
# dovecot con un solo usuario; las pruebas los leen de tests/App.config (CarpetaCorreo, SmtpPuerto, ImapPuerto)
tmp=$(mktemp -d); chmod 755 $tmp; mkdir -p tests/bin; rm -rf tests/bin/correo
/usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:$SMTP_PUERTO -c aiosmtpd.handlers.Mailbox tests/bin/correo > tests/bin/smtp.log 2>&1 &
smtp=$!
echo 'comprobantes@localhost:{PLAIN}clave-imap' > $tmp/usuarios
cat > $tmp/dovecot.conf <<FIN
protocols = imap
listen = 127.0.0.1
base_dir = $tmp/run
state_dir = $tmp/estado
log_path = /dev/stderr
ssl = no
disable_plaintext_auth = no
mail_location = maildir:$tmp/buzon/%u
passdb {
  driver = passwd-file
  args = $tmp/usuarios
}
userdb {
  driver = static
  args = uid=nobody gid=nogroup
}
service imap-login {
  inet_listener imap {
    port = $IMAP_PUERTO
  }
}
FIN
mkdir -m 777 $tmp/buzon
dovecot -F -c $tmp/dovecot.conf > tests/bin/imap.log 2>&1 &
imap=$!
trap 'kill $hacienda $smtp $imap 2>/dev/null; wait; rm -rf $tmp' EXIT
if [ "$1" = "example" ]; then
  dotnet build example -c Release -v q -nologo -clp:ErrorsOnly
  mono example/bin/Release/net48/Ejemplo.exe; exit $?
fi
dotnet test tests -v q -nologo
