#!/usr/bin/env python3
"""Stand-in for an OpenAI-style AI chat service (a local AI server on 127.0.0.1:11434), which
cannot be had here.

It answers POST /v1/chat/completions with an answer computed from the request: the model's name,
how many user messages the conversation holds, then the last user message's words counted and
reversed. A request it cannot read gets 400, another path 404.

    python3 stubs/ai.py [--port 11434]
"""
import argparse
import json
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer


def answer(request):
    """The assistant's text for one chat request."""
    said = [m['content'] for m in request['messages'] if m['role'] == 'user']
    words = said[-1].split()
    return f"{request['model']} turn {len(said)}, {len(words)} words: {' '.join(reversed(words))}"


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        if self.path.rstrip('/') != '/v1/chat/completions':
            self.reply(404, {'error': {'message': f'no such path: {self.path}'}})
            return
        try:
            request = json.loads(self.rfile.read(int(self.headers.get('Content-Length', 0))))
            text = answer(request)
        except (ValueError, KeyError, IndexError, TypeError) as e:
            self.reply(400, {'error': {'message': f'bad request: {e!r}'}})
            return
        self.reply(200, {
            'object': 'chat.completion',
            'model': request['model'],
            'choices': [{'index': 0, 'message': {'role': 'assistant', 'content': text},
                         'finish_reason': 'stop'}],
        })

    def reply(self, status, body):
        data = json.dumps(body).encode()
        self.send_response(status)
        self.send_header('Content-Type', 'application/json')
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, *args):
        pass


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument('--port', type=int, default=11434)
    args = parser.parse_args()
    server = ThreadingHTTPServer(('127.0.0.1', args.port), Handler)
    print(f'listening on 127.0.0.1:{server.server_address[1]}', flush=True)
    server.serve_forever()


if __name__ == '__main__':
    main()
