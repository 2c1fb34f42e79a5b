function () {
    // The page-side API over window.external. client.invoke(function (external) { return
    // external.Config.InvokeGetOwnerId(); }, function (error, result) { ... }) calls an Invoke*
    // method and keeps its token; the callback script resolves it later.
    var pending = {};
    window.client = {
        external: window.external,
        invoke: function (call, callback) {
            var token = call(window.external);
            pending[token] = callback;
            return token;
        },
        resolve: function (token, code, detail, result) {
            var callback = pending[token];
            delete pending[token];
            if (!callback) return;
            if (code === null) {
                callback(null, result === null ? null : JSON.parse(result));
            } else {
                callback({ code: code, detail: detail, message: result }, null);
            }
        }
    };
}
