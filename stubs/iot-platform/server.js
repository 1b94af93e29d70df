// Stand-in (替身) for the cloud IoT platform, which can't be had here: its OpenAPI (RamAuth, Pub)
// over plain HTTP on API_PORT, and its HTTP/2 message server over TLS on TLS_PORT. Node built-in
// modules only; accounts come from accounts.json. It prints one line for each event.
'use strict';
const crypto = require('crypto');
const fs = require('fs');
const http = require('http');
const http2 = require('http2');
const path = require('path');
const tls = require('tls');

const accounts = JSON.parse(fs.readFileSync(path.join(__dirname, 'accounts.json'), 'utf8'));
const apiPort = Number(process.env.API_PORT || 8080);
const tlsPort = Number(process.env.TLS_PORT || 8443);
const certDir = process.env.CERT_DIR || path.join(__dirname, '.cert');

const log = (...parts) => console.log(parts.join(' '));
const tokens = new Map();      // IotToken -> access key id
const sessions = new Set();    // every HTTP/2 session, for GOAWAY on SIGTERM
const signedIn = new Map();    // session -> { kind, who, filters, stream }
let lastMessageId = 0;

// RFC 3986: all but A-Za-z0-9-_.~ encoded, as the RPC signature wants
const percentEncode = value => encodeURIComponent(value)
  .replace(/[!'()*]/g, c => '%' + c.charCodeAt(0).toString(16).toUpperCase());
const hmacMd5 = (secret, content) => crypto.createHmac('md5', secret).update(content).digest('hex');

function checkSignature(params) {
  const key = accounts.accessKeys.find(k => k.accessKeyId === params.AccessKeyId);
  if (!key) return [404, 'InvalidAccessKeyId.NotFound', 'Specified access key is not found.'];
  const canonical = Object.keys(params).filter(name => name !== 'Signature').sort()
    .map(name => percentEncode(name) + '=' + percentEncode(params[name])).join('&');
  const stringToSign = 'GET&' + percentEncode('/') + '&' + percentEncode(canonical);
  const expected = crypto.createHmac('sha1', key.accessKeySecret + '&').update(stringToSign).digest('base64');
  return expected === params.Signature ? null
    : [400, 'SignatureDoesNotMatch', 'Specified signature is not matched with our calculation.'];
}

// MQTT-style filter: '+' is one level, a last '#' is any number of levels
function matches(filter, topic) {
  const f = filter.split('/');
  const t = topic.split('/');
  for (let i = 0; i < f.length; i++) {
    if (f[i] === '#') return true;
    if (i >= t.length || (f[i] !== '+' && f[i] !== t[i])) return false;
  }
  return f.length === t.length;
}

// To every session with a matching filter, and to every access-key or app-key session
function deliver(topic, payload, qos) {
  const messageId = String(++lastMessageId);
  for (const state of signedIn.values()) {
    const wanted = state.kind !== 'devicename' || [...state.filters].some(f => matches(f, topic));
    if (!wanted || state.stream.destroyed) continue;
    state.stream.pushStream({ ':path': '/message/push' + topic }, (err, push) => {
      if (err) return log('push failed', state.who, err.message);
      push.respond({ ':status': 200, 'x-topic': topic, 'x-message-id': messageId, 'x-qos': String(qos) });
      push.end(payload);
    });
    log('deliver', topic, 'to', state.kind, state.who);
  }
  return messageId;
}

const required = { Pub: ['ProductKey', 'TopicFullName', 'MessageContent'] };

const api = http.createServer((req, res) => {
  const params = Object.fromEntries(new URL(req.url, 'http://localhost').searchParams);
  const answer = (status, body) => {
    res.writeHead(status, { 'Content-Type': 'application/json' });
    res.end(JSON.stringify(Object.assign({ RequestId: crypto.randomUUID() }, body)));
    log('api', params.Action, status, body.Code || 'ok');
  };
  const missing = ['Action', 'AccessKeyId', 'Signature'].concat(required[params.Action] || []).find(n => !params[n]);
  if (missing) return answer(400, { Code: 'MissingParameter', Message: missing + ' is mandatory for this action.' });
  const refused = checkSignature(params);
  if (refused) return answer(refused[0], { Code: refused[1], Message: refused[2] });
  if (params.Action === 'RamAuth') {
    const token = crypto.randomBytes(16).toString('hex');
    tokens.set(token, params.AccessKeyId);
    return answer(200, { Success: true, IotToken: token, IotId: 'iot-' + params.AccessKeyId, ValidDuration: 3600000 });
  }
  if (params.Action === 'Pub') {
    const payload = Buffer.from(params.MessageContent, 'base64');
    log('pub', params.TopicFullName, payload.toString());
    return answer(200, { Success: true, MessageId: deliver(params.TopicFullName, payload, Number(params.Qos || 0)) });
  }
  answer(404, { Code: 'InvalidAction.NotFound', Message: 'Specified api is not found.' });
});

// The sign-in of the x-auth-* headers: { kind, who } when allowed, else the reason
function authorise(h) {
  switch (h['x-auth-name']) {
    case 'aliyunak': {
      const accessKeyId = tokens.get(h['x-auth-param-token']);
      return accessKeyId && h['x-auth-param-iot-id'] === 'iot-' + accessKeyId
        ? { kind: 'aliyunak', who: accessKeyId } : 'invalid iot token';
    }
    case 'appkey': {
      const app = accounts.appKeys.find(a => a.appKey === h['x-auth-param-app-key']);
      if (!app) return 'unknown app key';
      return hmacMd5(app.appSecret, 'random=' + h['x-auth-param-random']) === h['x-auth-param-sign']
        ? { kind: 'appkey', who: app.appKey } : 'invalid app key sign';
    }
    case 'devicename': {
      const d = accounts.devices.find(x => x.productKey === h['x-auth-param-product-key']
        && x.deviceName === h['x-auth-param-device-name']);
      if (!d) return 'unknown device';
      const content = 'clientId' + h['x-auth-param-client-id'] + 'deviceName' + d.deviceName
        + 'productKey' + d.productKey + 'timestamp' + h['x-auth-param-timestamp'];
      return hmacMd5(d.deviceSecret, content) === h['x-auth-param-sign']
        ? { kind: 'devicename', who: d.productKey + '/' + d.deviceName } : 'invalid device sign';
    }
  }
  return 'unsupported auth type';
}

function signIn(stream, headers) {
  const session = stream.session;
  const result = authorise(headers);
  if (typeof result === 'string') {
    log('signin refused', headers['x-auth-name'], result);
    stream.respond({ ':status': 401 });
    stream.end(JSON.stringify({ code: 401, message: result }));
    stream.on('close', () => {
      session.goaway(http2.constants.NGHTTP2_NO_ERROR, 0, Buffer.from(result));
      session.close();
    });
    return;
  }
  signedIn.set(session, Object.assign(result, { filters: new Set(), stream }));
  log('signin allowed', result.kind, result.who);
  stream.respond({ ':status': 200 });   // the stream stays open: messages are pushed on it
}

const h2 = http2.createServer({ settings: { customSettings: { 99: 2 } } });
h2.on('session', session => {
  sessions.add(session);
  session.on('close', () => { sessions.delete(session); signedIn.delete(session); });
  session.on('error', () => {});
});
h2.on('stream', (stream, headers) => {
  stream.on('error', () => {});
  const route = /^\/message\/(echo\/success|sub|unsub|pub|ack)(.*)$/.exec(headers[':path']);
  const state = signedIn.get(stream.session);
  if (route && route[1] === 'echo/success') return signIn(stream, headers);
  if (!route || !state) {
    stream.respond({ ':status': route ? 401 : 404 });
    return stream.end(JSON.stringify({ code: route ? 401 : 404 }));
  }
  const [, action, topic] = route;
  const chunks = [];
  stream.on('data', chunk => chunks.push(chunk));
  stream.on('end', () => {
    const reply = { ':status': 200 };
    const body = Buffer.concat(chunks);
    if (action === 'sub') state.filters.add(topic);
    if (action === 'unsub') state.filters.delete(topic);
    log(action, topic, action === 'pub' ? body.toString() : action === 'ack' ? headers['x-message-id'] : state.who);
    if (action === 'pub') {
      reply['x-message-id'] = deliver(topic, body, Number(headers['x-qos'] || 0));
      reply['x-qos'] = headers['x-qos'] || '0';
    }
    stream.respond(reply);
    stream.end(JSON.stringify({ code: 200, topic }));
  });
});

// Mono's SslStream sends no ALPN: hand each TLS socket to the HTTP/2 server as h2
const server = tls.createServer({
  key: fs.readFileSync(path.join(certDir, 'key.pem')),
  cert: fs.readFileSync(path.join(certDir, 'cert.pem')),
}, socket => {
  socket.alpnProtocol = 'h2';
  h2.emit('connection', socket);
});

process.on('SIGTERM', () => {
  log('shutdown');
  for (const session of sessions) session.goaway(http2.constants.NGHTTP2_NO_ERROR, 0, Buffer.from('server shutting down'));
  setTimeout(() => process.exit(0), 300);
});

api.listen(apiPort, () => log('listening api', apiPort));
server.listen(tlsPort, () => log('listening http2', tlsPort));
