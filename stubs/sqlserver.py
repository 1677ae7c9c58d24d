# SQL Server stand-in: the TDS that Mono's SqlClient needs for the login page,
# on SQLite tables made from the .sql files given.
import re, socketserver, sqlite3, struct, sys

db = sqlite3.connect(':memory:', check_same_thread=False)
for name in sys.argv[1:]:
    for batch in re.split(r'(?m)^GO\s*$', open(name).read()):
        if 'PROCEDURE' not in batch:
            db.executescript(batch)
COLLATION = bytes.fromhex('0904D00034')

def text(s, size='<H', unit=1):
    return struct.pack(size, len(s) * unit) + s.encode('utf-16-le')

def token(kind, body):
    return struct.pack('<BH', kind, len(body)) + body

def done(status, count=0):
    return struct.pack('<BHHQ', 0xFD, status, 0, count)

def rpc(data):
    i = struct.unpack_from('<I', data)[0]
    proc = struct.unpack_from('<H', data, i)[0]
    i += 6 if proc == 0xFFFF else 2 * proc + 4
    params = []
    while i < len(data):
        name = data[i + 3:i + 1 + 2 * data[i]].decode('utf-16-le')
        i += 2 * data[i] + 12
        n = struct.unpack_from('<H', data, i - 2)[0]
        params.append((name, None if n == 0xFFFF else data[i:i + n].decode('utf-16-le')))
        i += n % 0xFFFF
    if proc == 0xFFFF:
        cursor = db.execute(params[0][1], dict(params[2:]))
        return [c[0] for c in cursor.description], cursor.fetchall()
    shop = db.execute('select shopid, activated from Shop where username = ? and password = ?',
                      [value for _, value in params]).fetchone()
    if shop and not shop[1]:
        raise sqlite3.Error('Account has not been activated.')
    return [''], [(shop[0] if shop else -1,)]

def reply(kind, data):
    if kind == 0x12:
        return bytes.fromhex('00000B00060100110001FF10000000000002')
    if kind == 0x10:
        return (token(0xAD, b'\1\x74\0\0\4' + text('stub', '<B') + bytes(4))
                + token(0xE3, b'\7\5' + COLLATION + b'\0') + done(0))
    try:
        columns, rows = rpc(data)
    except sqlite3.Error as error:
        return token(0xAA, struct.pack('<IBB', 50000, 1, 16) + text(str(error)) + bytes(6)) + done(2)
    out = b'\x81' + struct.pack('<H', len(columns))
    for column in columns:
        out += struct.pack('<IHBH', 0, 1, 0xE7, 8000) + COLLATION + text(column, '<B')
    for row in rows:
        out += b'\xD1' + b''.join(text(str(v), '<H', 2) for v in row)
    return out + done(0x10, len(rows))

class Handler(socketserver.StreamRequestHandler):
    def handle(self):
        data = b''
        while header := self.rfile.read(8):
            kind, status, length = struct.unpack('>BBH', header[:4])
            data += self.rfile.read(length - 8)
            if status & 1:
                out = reply(kind, data)
                self.wfile.write(struct.pack('>BBHI', 4, 1, len(out) + 8, 1 << 8) + out)
                data = b''

socketserver.ThreadingTCPServer.allow_reuse_address = True
socketserver.ThreadingTCPServer(('localhost', 1433), Handler).serve_forever()
