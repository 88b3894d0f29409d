#!/usr/bin/env python3
"""Stand-in for the BBS software that starts a door (BBS software cannot be had here).

It listens on a loopback port. For each telnet connection it writes a DOOR32.SYS (comm type 2,
the connection's descriptor, a user's names, an access level, minutes left, ANSI) and starts the
door command it was given with -D<that file>. The door inherits the connection under that
descriptor, and gets it also as its standard input and output, as Linux BBS software runs a
native door.

    python3 stubs/bbs.py [--port 2323] [--access 100] [--minutes 60] [--once] -- <door command...>
"""
import argparse
import os
import socket
import subprocess
import tempfile
import threading


def drop_file(folder, node, handle, args):
    """Writes the DOOR32.SYS for one caller and returns its path."""
    lines = [
        '2',                   # comm type: telnet
        str(handle),           # socket descriptor
        '38400',               # baud
        'Stand-in BBS',        # BBS name
        '1',                   # user record
        args.name,             # real name
        args.alias,            # alias
        str(args.access),      # access level
        str(args.minutes),     # minutes left
        '1',                   # emulation: ANSI
        str(node),             # node
    ]
    path = os.path.join(folder, f'node{node}', 'DOOR32.SYS')
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, 'w', newline='\r\n') as f:
        f.write('\n'.join(lines) + '\n')
    return path


def run_door(conn, node, folder, args):
    """Starts the door on one connection and waits for it to end."""
    handle = conn.fileno()
    path = drop_file(folder, node, handle, args)
    try:
        door = subprocess.Popen(args.door + [f'-D{path}'], pass_fds=(handle,),
                                stdin=handle, stdout=handle)
        conn.close()
        door.wait()
    finally:
        conn.close()


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument('--port', type=int, default=2323)
    parser.add_argument('--access', type=int, default=100)
    parser.add_argument('--minutes', type=int, default=60)
    parser.add_argument('--name', default='Test Caller')
    parser.add_argument('--alias', default='Caller')
    parser.add_argument('--dir')
    parser.add_argument('--once', action='store_true', help='serve one caller, then stop')
    parser.add_argument('door', nargs=argparse.REMAINDER)
    args = parser.parse_args()
    args.dir = args.dir or tempfile.mkdtemp(prefix='bbs-')
    if args.door and args.door[0] == '--':
        args.door = args.door[1:]
    if not args.door:
        parser.error('give the door command after --')

    server = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
    server.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    server.bind(('127.0.0.1', args.port))
    server.listen()
    print(f'listening on 127.0.0.1:{server.getsockname()[1]}', flush=True)
    node = 0
    while True:
        conn, _ = server.accept()
        node += 1
        if args.once:
            server.close()
            run_door(conn, node, args.dir, args)
            return
        threading.Thread(target=run_door, args=(conn, node, args.dir, args), daemon=True).start()


if __name__ == '__main__':
    main()
