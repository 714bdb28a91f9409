#!/usr/bin/env python3
"""Stand-in for the Vimeo and YouTube APIs and their sign-in, which can't be reached here.

Run it as `python3 stubs/api_stand_in.py PORT`; it serves on 127.0.0.1 until stopped, and keeps
everything in memory. Point the clients at it with VIMEO_API_ROOT and YOUTUBE_API_ROOT set to
http://127.0.0.1:PORT. Sign-in is a plain stand-in: an authorize page answers with a new code
instead of asking anybody.
"""
import hashlib
import itertools
import json
import re
import sys
import uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qsl, unquote, urlsplit

USER = {"uri": "/users/1", "name": "Stand-in User"}
codes, tokens, refresh_tokens = set(), set(), set()
tickets, sessions, videos = {}, {}, {}
ids = itertools.count(1001)


def new_video():
    return {"name": "Untitled", "description": "", "privacy": {"view": "anybody", "embed": "public"}, "license": "",
            "tags": [], "albums": [], "data": b"", "snippet": {}, "status": {}}


def vimeo_view(vid):
    v = videos[vid]
    return {"uri": "/videos/%s" % vid, "name": v["name"], "description": v["description"], "privacy": v["privacy"],
            "license": v["license"], "tags": [{"name": t} for t in v["tags"]], "albums": v["albums"],
            "size": len(v["data"]), "md5": hashlib.md5(v["data"]).hexdigest()}


def youtube_view(vid):
    v = videos[vid]
    return {"kind": "youtube#video", "id": vid, "snippet": v["snippet"], "status": v["status"],
            "size": len(v["data"]), "md5": hashlib.md5(v["data"]).hexdigest()}


def store(buffer, content_range, body):
    """Writes body at the offset that "bytes FIRST-LAST/TOTAL" gives; returns TOTAL."""
    first, total = re.match(r"bytes (\d+)-\d+/(\d+)", content_range).group(1, 2)
    first = int(first)
    buffer[first:first + len(body)] = body
    return int(total)


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def answer(self, status, body=None, headers=()):
        data = b"" if body is None else body.encode() if isinstance(body, str) else json.dumps(body).encode()
        self.send_response(status)
        for name, value in headers:
            self.send_header(name, value)
        self.send_header("Content-Type", "application/json" if isinstance(body, dict) else "text/plain")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def range_answer(self, held):
        """308 with the Range that the server holds, as both APIs answer a partial upload."""
        self.answer(308, None, [("Range", "bytes=0-%d" % (held - 1))] if held else [])

    def params(self):
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        self.raw = body
        if (self.headers.get("Content-Type") or "").startswith("application/json"):
            return json.loads(body or b"{}")
        return dict(parse_qsl(body.decode("utf-8", "replace")))

    def handle_any(self):
        url = urlsplit(self.path)
        path, query = unquote(url.path), dict(parse_qsl(url.query))
        self.base = "http://" + self.headers["Host"]
        form = self.params()
        key = (self.command, path)

        if key == ("GET", "/oauth/authorize") or key == ("GET", "/o/oauth2/auth"):
            code = uuid.uuid4().hex
            codes.add(code)
            return self.answer(200, code)
        if key == ("POST", "/oauth/access_token"):
            if form.get("code") not in codes:
                return self.answer(400, {"error": "invalid_grant"})
            codes.discard(form["code"])
            token = uuid.uuid4().hex
            tokens.add(token)
            return self.answer(200, {"access_token": token, "token_type": "bearer", "scope": "public private upload", "user": USER})
        if key == ("POST", "/o/oauth2/token"):
            grant = form.get("grant_type")
            if grant == "authorization_code" and form.get("code") in codes:
                codes.discard(form["code"])
                refresh = uuid.uuid4().hex
                refresh_tokens.add(refresh)
            elif grant == "refresh_token" and form.get("refresh_token") in refresh_tokens:
                refresh = None
            else:
                return self.answer(400, {"error": "invalid_grant"})
            token = uuid.uuid4().hex
            tokens.add(token)
            answer = {"access_token": token, "token_type": "Bearer", "expires_in": 3600}
            if refresh:
                answer["refresh_token"] = refresh
            return self.answer(200, answer)

        # Upload links carry their own ticket or session, as the real ones do.
        if key == ("PUT", "/upload") and query.get("ticket_id") in tickets:
            ticket = tickets[query["ticket_id"]]
            if self.headers["Content-Range"] == "bytes */*":
                return self.range_answer(len(ticket["data"]))
            store(ticket["data"], self.headers["Content-Range"], self.raw)
            return self.answer(200, "")
        if key == ("PUT", "/upload/youtube/v3/videos") and query.get("upload_id") in sessions:
            session = sessions[query["upload_id"]]
            content_range = self.headers["Content-Range"]
            if not content_range.startswith("bytes */"):
                store(session["data"], content_range, self.raw)
            if len(session["data"]) < session["total"]:
                return self.range_answer(len(session["data"]))
            if "id" not in session:
                session["id"] = "yt%d" % next(ids)
                videos[session["id"]] = new_video()
                videos[session["id"]].update(data=bytes(session["data"]), snippet=session["snippet"], status={"privacyStatus": "private"})
            return self.answer(200, youtube_view(session["id"]))

        auth = self.headers.get("Authorization") or ""
        if not auth.lower().startswith("bearer ") or auth[7:] not in tokens:
            return self.answer(401, {"error": "Unauthorized"})

        if key == ("GET", "/me"):
            return self.answer(200, USER)
        if key == ("GET", "/me/videos"):
            data = [vimeo_view(v) for v in videos if not v.startswith("yt")]
            return self.answer(200, {"total": len(data), "data": data})
        m = re.fullmatch(r"/me/videos|/videos/(\d+)/files", path)
        if self.command == "POST" and m:
            ticket_id = uuid.uuid4().hex
            tickets[ticket_id] = {"data": bytearray(), "video": m.group(1)}
            return self.answer(201, {"uri": "/users/1/tickets/" + ticket_id, "ticket_id": ticket_id,
                                     "upload_link_secure": self.base + "/upload?ticket_id=" + ticket_id,
                                     "complete_uri": "/users/1/uploads/" + ticket_id})
        m = re.fullmatch(r"/users/1/uploads/(\w+)", path)
        if self.command == "DELETE" and m and m.group(1) in tickets:
            ticket = tickets.pop(m.group(1))
            vid = ticket["video"] or str(next(ids))
            videos.setdefault(vid, new_video())["data"] = bytes(ticket["data"])
            return self.answer(201, "", [("Location", "/videos/" + vid)])
        m = re.fullmatch(r"/videos/(\d+)(?:/tags/(.+))?|/me/albums/(\w+)/videos/(\d+)", path)
        vid = m and (m.group(1) or m.group(4))
        if vid in videos:
            video = videos[vid]
            if self.command == "GET" and not m.group(2):
                return self.answer(200, vimeo_view(vid))
            if self.command == "PATCH" and not m.group(2):
                for name, value in form.items():
                    if name.startswith("privacy."):
                        video["privacy"][name[8:]] = value
                    elif name in ("name", "description", "license", "password"):
                        video[name] = value
                return self.answer(200, vimeo_view(vid))
            if self.command == "PUT" and m.group(2):
                video["tags"].append(m.group(2))
                return self.answer(204)
            if self.command == "PUT" and m.group(3):
                video["albums"].append(m.group(3))
                return self.answer(204)

        if key == ("GET", "/youtube/v3/channels") and query.get("mine") == "true":
            return self.answer(200, {"items": [{"id": "UC1", "snippet": {"title": USER["name"]}}]})
        if key == ("GET", "/youtube/v3/videoCategories"):
            names = ["Film & Animation", "Music", "People & Blogs", "Education"]
            return self.answer(200, {"items": [{"id": i, "snippet": {"title": n, "assignable": True}}
                                               for i, n in zip(["1", "10", "22", "27"], names)]})
        if key == ("POST", "/upload/youtube/v3/videos") and query.get("uploadType") == "resumable":
            upload_id = uuid.uuid4().hex
            sessions[upload_id] = {"data": bytearray(), "total": int(self.headers["X-Upload-Content-Length"]),
                                   "snippet": form.get("snippet", {})}
            return self.answer(200, "", [("Location", self.base + "/upload/youtube/v3/videos?uploadType=resumable&upload_id=" + upload_id)])
        if key == ("PUT", "/youtube/v3/videos") and form.get("id") in videos:
            videos[form["id"]].update(snippet=form.get("snippet", {}), status=form.get("status", {}))
            return self.answer(200, youtube_view(form["id"]))
        if key == ("GET", "/youtube/v3/videos"):
            return self.answer(200, {"items": [youtube_view(v) for v in query.get("id", "").split(",") if v in videos]})

        return self.answer(404, {"error": "Not found: %s %s" % (self.command, path)})

    do_GET = do_POST = do_PUT = do_PATCH = do_DELETE = handle_any

    def log_message(self, format, *args):
        pass


if __name__ == "__main__":
    server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
    print("listening on http://127.0.0.1:%d" % server.server_address[1], flush=True)
    server.serve_forever()
