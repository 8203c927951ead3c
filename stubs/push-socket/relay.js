// Stand-in for the status/push socket server (ws://localhost:9700/) that the workflow server's
// wsCallback connects to: it relays every message a client sends to every other connected
// client, so the server's task updates reach the web clients and a client's
// "<guid>ADD_USER" / "<guid>DEL_USER" reaches the server. Listens on 127.0.0.1 only.
const { WebSocketServer, WebSocket } = require('ws');
const port = Number(process.env.PUSH_SOCKET_PORT || 9700);
const server = new WebSocketServer({ host: '127.0.0.1', port });
server.on('connection', (socket) => {
  socket.on('message', (data, isBinary) => {
    for (const other of server.clients) {
      if (other !== socket && other.readyState === WebSocket.OPEN) other.send(data, { binary: isBinary });
    }
  });
});
console.log('push socket stand-in on ws://127.0.0.1:' + port + '/');
