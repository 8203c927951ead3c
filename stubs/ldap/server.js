// Stand-in for Active Directory: an LDAP server (ldapjs) on 127.0.0.1 holding the OUs, users and
// groups of directory.json, with the AD behaviour the workflow code relies on: objectGUID (binary,
// in .NET byte order), base searches on "<GUID=...>", sAMAccountName, member and computed
// memberOf, userAccountControl 514 = disabled (such a user cannot bind), and binds by DN, by bare
// account name and by DOMAIN\name. Anonymous binds may read.
const ldap = require('ldapjs');
const { DN } = require('@ldapjs/dn');
const { parseString } = require('@ldapjs/filter');

const port = Number(process.env.LDAP_PORT || 3890);
const data = require(process.env.LDAP_DATA || './directory.json');

// Names that are no DN (a bare account, DOMAIN\name, <GUID=...>) reach the handlers as "cn=<name>".
const fromString = DN.fromString;
DN.fromString = (text) => {
  try { return fromString.call(DN, text); } catch (e) { return new DN({ rdns: [{ cn: text }] }); }
};

const norm = (dn) => String(dn).toLowerCase().replace(/\s*([,=])\s*/g, '$1');
const list = (v) => (v === undefined ? [] : Array.isArray(v) ? v : [v]);
const entries = data.entries.map((e) => ({ ...e, key: norm(e.dn) }));
for (const e of entries) {
  const groups = entries.filter((g) => list(g.member).some((m) => norm(m) === e.key));
  if (groups.length) e.memberOf = groups.map((g) => g.dn);
}

function guidBytes(guid) {
  const hex = guid.replace(/-/g, '');
  const b = Buffer.from(hex, 'hex');
  return Buffer.concat([Buffer.from(b.subarray(0, 4)).reverse(), Buffer.from(b.subarray(4, 6)).reverse(),
    Buffer.from(b.subarray(6, 8)).reverse(), b.subarray(8)]);
}

// The entry a request names: a DN, "<GUID=...>", or an account name (bare, DOMAIN\name, name@domain).
function find(name) {
  const dn = typeof name === 'string' ? DN.fromString(name) : name;
  const text = dn.length === 1 && dn.rdnAt(0).has('cn') && !entries.some((e) => e.key === norm(dn.toString()))
    ? dn.rdnAt(0).getValue('cn') : null;
  if (text === null) return entries.find((e) => e.key === norm(dn.toString()));
  const guid = /^<GUID=(.*)>$/i.exec(text);
  if (guid) return entries.find((e) => e.objectGUID && e.objectGUID.toLowerCase() === guid[1].toLowerCase());
  const account = text.replace(/^.*\\/, '').replace(/@.*$/, '').toLowerCase();
  return entries.find((e) => e.sAMAccountName && e.sAMAccountName.toLowerCase() === account);
}

function attributes(e) {
  const out = {};
  for (const [k, v] of Object.entries(e)) {
    if (k === 'dn' || k === 'key' || k === 'userPassword') continue;
    out[k] = k === 'objectGUID' ? guidBytes(v) : v;
  }
  return out;
}

function lowered(e) {
  const out = {};
  for (const [k, v] of Object.entries(e)) {
    if (k !== 'userPassword') out[k.toLowerCase()] = list(v).map((x) => String(x).toLowerCase());
  }
  return out;
}

const server = ldap.createServer();

server.bind('', (req, res, next) => {
  const e = find(req.dn);
  if (!e || e.userPassword === undefined || e.userPassword !== req.credentials || e.userAccountControl === '514') {
    return next(new ldap.InvalidCredentialsError());
  }
  res.end();
  return next();
});

server.search('', (req, res, next) => {
  if (req.dn.toString() === '') {
    res.send({ dn: '', attributes: { namingContexts: data.base, defaultNamingContext: data.base } });
    res.end();
    return next();
  }
  const base = find(req.dn);
  if (!base) return next(new ldap.NoSuchObjectError(req.dn.toString()));
  const filter = parseString(req.filter.toString().toLowerCase());
  const inScope = (e) => (req.scopeName === 'base' ? e === base
    : req.scopeName === 'single' ? e.key.endsWith(',' + base.key) && e.key.split(',').length === base.key.split(',').length + 1
      : e === base || e.key.endsWith(',' + base.key));
  for (const e of entries.filter(inScope)) {
    if (filter.matches(lowered(e), false)) res.send({ dn: e.dn, attributes: attributes(e) });
  }
  res.end();
  return next();
});

server.listen(port, '127.0.0.1', () => console.log('LDAP stand-in on ldap://127.0.0.1:' + port + '/' + data.base));
