# Stand-in for the mail server of uploadLog: aiosmtpd (Debian's) printing each mail it takes.
# It asks for STARTTLS before the login and the mail, and takes only the login of the stand-in
# mailbox in stubs/Server/classroom.json. Mono's SmtpClient offers no TLS above 1.0: the context allows it.
# Usage: smtpsink.py <certificate> <key> <port>
import json
import ssl
import sys
import threading
from aiosmtpd.controller import Controller
from aiosmtpd.handlers import Debugging
from aiosmtpd.smtp import AuthResult

certificate, key, port = sys.argv[1:4]
with open("stubs/Server/classroom.json", encoding="utf-8") as classroom:
    mailbox = json.load(classroom)["mailbox"]
context = ssl.create_default_context(ssl.Purpose.CLIENT_AUTH)
context.minimum_version = ssl.TLSVersion.TLSv1
context.set_ciphers("DEFAULT:@SECLEVEL=0")
context.load_cert_chain(certificate, key)


def login(server, session, envelope, mechanism, auth_data):
    return AuthResult(success=(auth_data.login.decode(), auth_data.password.decode()) == (mailbox["send"], mailbox["password"]))


Controller(Debugging(sys.stdout), hostname="127.0.0.1", port=int(port), tls_context=context, require_starttls=True, authenticator=login).start()
threading.Event().wait()
