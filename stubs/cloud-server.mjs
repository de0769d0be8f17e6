// Stand-in for the Munin cloud server. The real one connects accounts through each provider's
// sign-in, a service that cannot be had here; this one serves a fixed list of providers and keeps
// which keys are connected in memory. Node, no packages. Listens on 127.0.0.1:$PORT (default 3000).
//   GET  /providers                -> [{"key","display","connected"}]
//   POST /providers/{key}/connect  -> {"connected":true}, or 404 for an unknown key
import http from "node:http";

const providers = [
  { key: "dropbox", display: "Dropbox" },
  { key: "gdrive", display: "Google Drive" },
  { key: "onedrive", display: "OneDrive" },
];
const connected = new Set();

function send(res, status, body) {
  res.writeHead(status, { "Content-Type": "application/json" });
  res.end(JSON.stringify(body));
}

http.createServer((req, res) => {
  const connect = req.url.match(/^\/providers\/([^/]+)\/connect$/);
  if (req.method === "GET" && req.url === "/providers") {
    send(res, 200, providers.map((p) => ({ ...p, connected: connected.has(p.key) })));
  } else if (req.method === "POST" && connect) {
    if (!providers.some((p) => p.key === connect[1])) return send(res, 404, { error: "unknown provider" });
    connected.add(connect[1]);
    send(res, 200, { connected: true });
  } else {
    send(res, 404, { error: "not found" });
  }
}).listen(Number(process.env.PORT ?? 3000), "127.0.0.1");
