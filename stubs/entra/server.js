// Stand-in for Microsoft Entra ID and Microsoft Graph, the sign-in service EntraIDHandler calls:
// an HTTPS server on 127.0.0.1:9443 that answers, from entra.json, an app's client-credentials
// token request (tenant, client id and secret must match) and, with a token it issued, the Graph
// reads the code makes: /v1.0/users, /users/{id}, /users/{id}/memberOf, /groups and
// /groups/{id}/members/microsoft.graph.user. Lists come in pages of two, each with the
// @odata.nextLink of the next, as Graph pages its lists.
// Start: node server.js <folder holding key.pem and cert.pem>; stubs/start.sh makes the
// certificate for localhost and adds it to Mono's trust store.
const https = require('https'), fs = require('fs'), path = require('path'), crypto = require('crypto');

const data = JSON.parse(fs.readFileSync(path.join(__dirname, 'entra.json'), 'utf8'));
const tls = process.argv[2];
const tokens = new Set();

function send(res, status, body) {
  res.writeHead(status, { 'Content-Type': 'application/json' });
  res.end(JSON.stringify(body));
}

// A directory object with the properties $select asks for (all when it is absent).
function pick(item, select, type) {
  const out = { '@odata.type': '#microsoft.graph.' + type };
  for (const key of Object.keys(item)) if (key !== 'members' && (!select || select.includes(key))) out[key] = item[key];
  return out;
}

https.createServer({ key: fs.readFileSync(path.join(tls, 'key.pem')), cert: fs.readFileSync(path.join(tls, 'cert.pem')) }, (req, res) => {
  let body = '';
  req.on('data', d => { body += d; });
  req.on('end', () => {
    const url = new URL(req.url, 'https://localhost:9443');
    const token = url.pathname.match(/^\/([^/]+)\/oauth2\/v2\.0\/token$/);
    if (req.method === 'POST' && token) {
      const form = new URLSearchParams(body);
      const app = data.apps.find(a => a.clientId === form.get('client_id'));
      if (token[1] !== data.tenant) return send(res, 400, { error: 'invalid_request', error_description: `AADSTS90002: Tenant '${token[1]}' not found.` });
      if (!app || app.secret !== form.get('client_secret') || form.get('grant_type') !== 'client_credentials') {
        return send(res, 401, { error: 'invalid_client', error_description: 'AADSTS7000215: Invalid client secret provided.' });
      }
      const issued = crypto.randomBytes(24).toString('hex');
      tokens.add(issued);
      return send(res, 200, { token_type: 'Bearer', expires_in: 3599, ext_expires_in: 3599, access_token: issued });
    }
    if (!tokens.has((req.headers.authorization || '').replace(/^Bearer /, ''))) {
      return send(res, 401, { error: { code: 'InvalidAuthenticationToken', message: 'Access token is empty or invalid.' } });
    }
    const select = url.searchParams.has('$select') ? url.searchParams.get('$select').split(',') : null;
    const parts = url.pathname.replace(/^\/v1\.0\//, '').split('/');
    const user = id => data.users.find(u => u.id === id || u.userPrincipalName === id);
    const group = id => data.groups.find(g => g.id === id);
    const list = (items, type) => {
      const skip = Number(url.searchParams.get('$skiptoken') || 0), next = new URL(url);
      const page = { value: items.slice(skip, skip + 2).map(i => pick(i, select, type)) };
      next.searchParams.set('$skiptoken', skip + 2);
      if (skip + 2 < items.length) page['@odata.nextLink'] = next.href;
      send(res, 200, page);
    };
    if (req.method === 'GET' && parts[0] === 'users' && parts.length === 1) return list(data.users, 'user');
    if (req.method === 'GET' && parts[0] === 'users' && user(parts[1])) {
      const u = user(parts[1]);
      if (parts.length === 2) return send(res, 200, pick(u, select, 'user'));
      if (parts[2] === 'memberOf') return list(data.groups.filter(g => g.members.includes(u.id)), 'group');
    }
    if (req.method === 'GET' && parts[0] === 'groups' && parts.length === 1) return list(data.groups, 'group');
    if (req.method === 'GET' && parts[0] === 'groups' && group(parts[1]) && parts[2] === 'members') {
      return list(group(parts[1]).members.map(user), 'user');
    }
    send(res, 404, { error: { code: 'Request_ResourceNotFound', message: `Resource '${url.pathname}' does not exist.` } });
  });
}).listen(9443, '127.0.0.1');
