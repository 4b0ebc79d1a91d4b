# Stand-in for the game's high-score server, which can't be had here. It keeps the scores in
# memory and answers every POST with the ten best, highest first, in the markup that
# Game1.GetResponseCallback reads. A POST whose form has Score stores Name and Score first.
# Usage: python3 stubs/highscores.py PORT (it listens on 127.0.0.1).
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs

scores = []


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        length = int(self.headers.get("Content-Length", 0))
        form = parse_qs(self.rfile.read(length).decode("utf-8"), keep_blank_values=True)
        if "Score" in form:
            scores.append((form.get("Name", [""])[0], int(form["Score"][0])))
            scores.sort(key=lambda row: -row[1])
        rows = "".join('<a name="Name">%s</a> <a name="Score">%d</a> ' % row for row in scores[:10])
        body = (rows + '<a name="end"/>').encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "text/html; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
