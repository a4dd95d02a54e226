// The connector's local web UI: shows the state, the settings and the diagnostics through the
// routes the connector serves beside this page (api/state, api/settings, api/diagnostics).
(function () {
  var strings = {};

  function text(key, fallback) {
    return strings[key] || fallback;
  }

  function message(value) {
    document.getElementById('message').textContent = value || '';
  }

  function request(method, url, body) {
    var options = { method: method, headers: { 'Accept': 'application/json' } };
    if (body !== undefined) {
      options.headers['Content-Type'] = 'application/json';
      options.body = JSON.stringify(body);
    }
    return fetch(url, options).then(function (response) {
      if (!response.ok) {
        throw new Error(response.status + ' ' + response.statusText);
      }
      return response.json();
    });
  }

  function loadStrings() {
    return request('GET', 'api/strings').then(function (result) {
      strings = result || {};
      Array.prototype.forEach.call(document.querySelectorAll('[data-s]'), function (element) {
        var value = strings[element.getAttribute('data-s')];
        if (value) {
          element.textContent = value;
        }
      });
    }, function () { });
  }

  function loadState() {
    return request('GET', 'api/state').then(function (state) {
      document.getElementById('stateStatus').textContent = state.status;
      document.getElementById('stateVersion').textContent = state.version;
    });
  }

  function showSettings(settings) {
    var form = document.getElementById('settings');
    ['registrationKey', 'notes', 'proxyHost', 'proxyPort', 'proxyUserName', 'proxyPassword'].forEach(function (name) {
      var value = settings[name];
      form.elements[name].value = value === null || value === undefined ? '' : value;
    });
    form.elements.useProxy.checked = !!settings.useProxy;
    form.elements.useProxyCredentials.checked = !!settings.useProxyCredentials;
    document.getElementById('connectorGuid').textContent = settings.connectorGuid || '';
    document.getElementById('connectorId').textContent = settings.connectorId || '';
  }

  function loadSettings() {
    return request('GET', 'api/settings').then(showSettings);
  }

  function saveSettings(event) {
    event.preventDefault();
    var form = event.target;
    var port = parseInt(form.elements.proxyPort.value, 10);
    var settings = {
      registrationKey: form.elements.registrationKey.value,
      notes: form.elements.notes.value,
      useProxy: form.elements.useProxy.checked,
      proxyHost: form.elements.proxyHost.value,
      proxyPort: isNaN(port) ? null : port,
      useProxyCredentials: form.elements.useProxyCredentials.checked,
      proxyUserName: form.elements.proxyUserName.value,
      proxyPassword: form.elements.proxyPassword.value
    };
    request('POST', 'api/settings', settings).then(function (result) {
      showSettings(result);
      message(text('saved', 'Saved.'));
      return loadState();
    }, function (error) {
      message(text('saveFailed', 'The settings could not be saved.') + ' ' + error.message);
    });
  }

  function loadDiagnostics() {
    return request('GET', 'api/diagnostics').then(function (result) {
      var table = document.getElementById('diagnostics');
      table.innerHTML = '';
      result.tests.forEach(function (name) {
        var row = table.insertRow();
        row.insertCell().textContent = name;
        var outcome = row.insertCell();
        var action = row.insertCell();
        var button = document.createElement('button');
        button.textContent = text('runTest', 'Run');
        button.onclick = function () {
          outcome.textContent = '...';
          request('GET', 'api/diagnostics/' + encodeURIComponent(name)).then(function (test) {
            outcome.textContent = test.result;
            action.textContent = test.action || '';
          }, function (error) {
            outcome.textContent = error.message;
          });
        };
        row.insertCell().appendChild(button);
      });
    });
  }

  document.getElementById('settings').addEventListener('submit', saveSettings);
  loadStrings().then(function () {
    return Promise.all([loadState(), loadSettings(), loadDiagnostics()]);
  }).catch(function (error) {
    message(text('loadFailed', 'The connector did not answer.') + ' ' + error.message);
  });
})();
